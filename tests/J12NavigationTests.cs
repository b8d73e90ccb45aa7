/*
 * Checks navigation-graph paths and agents. GetPath measures the way from an agent or a point to a
 * target point's edges, an obstacle point reroutes or cuts that way, and a NavGraphAgent moves
 * toward its Destination each frame. NavGraphAgentTrigger waits while routes are blocked. The
 * expected lengths stop 0.5 short of each point at a path end, so a point-to-point path is 1
 * shorter than the straight gap.
 */
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.NavGraph;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J12NavigationTests : SceneTest
    {
        [Fact]
        public void J12_shortest_path_an_obstacle_cutting_it_and_an_agent_moving_along_at_its_speed()
        {
            // There are two routes from (0,0) to (20,0): straight along y=0 through node 1, or the
            // detour over (10,10), whose two legs are each sqrt(200) long.
            NavGraph graph = NewNavGraph(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 0), new Vector2(10, 10) },
                (0, 1), (1, 2), (0, 3), (3, 2));
            NavGraphPoint target = NewPoint("Target", new Vector2(19, 0));
            var agentObject = new GameObject("Agent");
            // The agent starts 0.4 above the edge, and the first assertion shows it is placed on
            // the graph at (1,0) once the component is added.
            agentObject.transform.position = new Vector3(1, 0.4f);
            NavGraphAgent agent = agentObject.AddComponent<NavGraphAgent>();
            agent.Speed = 5f;
            agent.SpeedBonus = 1f;

            Assert.Equal(new Vector3(1, 0).ToString(), agentObject.transform.position.ToString());
            // 17.5 is the 18 units from x=1 to the target at x=19, less 0.5.
            Assert.Equal(17.5f, graph.GetPath(agent, target.AffectedEdges), 2);

            // The obstacle at x=15 sits on the straight edge, so the path becomes 1 back to node
            // 0, then the two sqrt(200) legs, then 0.5 from node 2 to the target's end.
            NavGraphPoint obstacle = NewPoint("Rock", new Vector2(15, 0), 0.5f, obstacle: true);
            Assert.Equal(1f + 2 * Mathf.Sqrt(200f) + 0.5f, graph.GetPath(agent, target.AffectedEdges), 2);

            // Deactivating the obstacle restores the straight route before the agent is sent.
            obstacle.gameObject.SetActive(false);
            agent.Destination = target.AffectedEdges;
            // Ten 0.2 s frames make 2 s, and at Speed 5 with a SpeedBonus of 1 the agent covers 10
            // units, from x=1 to x=11.
            Frames(10, 0.2f);
            Assert.Equal(new Vector3(11, 0).ToString(), agentObject.transform.position.ToString());
            // Another 2 s would carry it to x=21, but it halts at x=18.5, the end of the 17.5-long
            // path, and has no next point after arriving.
            Frames(10, 0.2f);
            Assert.Equal(new Vector3(18.5f, 0).ToString(), agentObject.transform.position.ToString());
            Assert.Null(agent.NextPoint);
        }

        [Fact]
        public void Points_at_the_ends_of_a_vertical_edge_are_joined_along_it_until_an_obstacle_on_it_blocks_the_way()
        {
            NavGraph graph = NewNavGraph(new[] { Vector2.zero, new Vector2(0, 10) }, (0, 1));
            NavGraphPoint bottom = NewPoint("Bottom", Vector2.zero), top = NewPoint("Top", new Vector2(0, 10));
            // With ends at y=0 and y=10 and 0.5 taken off at each point, the path is 9.
            Assert.Equal(9f, graph.GetPath(bottom.AffectedEdges, top.AffectedEdges), 3);

            NewPoint("Rock", new Vector2(0, 5), obstacle: true);
            // float.MaxValue is what GetPath gives when no route remains.
            Assert.Equal(float.MaxValue, graph.GetPath(bottom.AffectedEdges, top.AffectedEdges));
        }

        [Fact]
        public void NavGraphAgentTrigger_waits_while_obstacles_block_both_routes_and_completes_once_one_is_removed()
        {
            NewNavGraph(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 0), new Vector2(10, 10) }, (0, 1), (1, 2), (0, 3), (3, 2));
            NewPoint("Exit", new Vector2(19, 0), tag: "Exit");
            NewPoint("Rock", new Vector2(15, 0), obstacle: true);
            // The rock at (15,0) blocks the straight edge, and the slide at (15,5) lies on the leg
            // from (10,10) to (20,0), so neither route is open.
            NavGraphPoint slide = NewPoint("Slide", new Vector2(15, 5), obstacle: true);
            // The owner's trigger listens for BlockersUpdated on its own agent toward the point
            // tagged Exit, and moves the object to Free.
            var trapped = NewLevelObject("Trapped", "Stuck", new[]
            {
                State("Stuck", null, Transition(Trigger<NavGraphAgentTrigger>(NavGraphEventType.BlockersUpdated, 1,
                    ("_targetType", TriggerWithLevelObjectType.TriggerOwner), ("_targetPointTag", "Exit")), "Free")),
                State("Free")
            });
            trapped.transform.position = new Vector3(1, 0);
            trapped.gameObject.AddComponent<NavGraphAgent>();
            trapped.gameObject.SetActive(true);

            // A second handler with only the Exit tag is started directly, outside any state.
            Trigger<NavGraphAgentTrigger>(NavGraphEventType.BlockersUpdated, 1, ("_targetPointTag", "Exit")).GetHandler().Start();
            Frames(3);
            // Three frames with both routes blocked leave the object Stuck.
            Assert.Equal("Stuck", trapped.CurrentStateName);
            slide.gameObject.SetActive(false);
            // No frame passes here, so the transition happens within the SetActive call that frees
            // the detour.
            Assert.Equal("Free", trapped.CurrentStateName);
        }
    }
}
