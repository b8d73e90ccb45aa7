/*
 * Checks that a task-cost area adds its extra costs to a task only for tagged objects inside its
 * radius, and only while the area's owning state is current. Two farms sit at x=1 and x=5, and the
 * tax object is left at its default position. With a radius of 2, only the inner farm gets the
 * extra 5 gold and 2 wood on top of the task's own 10 gold. Queuing the task for that farm takes
 * all of these from the level's resources.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.TaskCostModifier;
using Belmera.Game.LevelObject.Components.TaskCostModifierArea;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J20TaskCostAreaTests : SceneTest
    {
        [Fact]
        public void J20_task_costs_for_a_target_in_the_area_include_its_costs_until_the_area_state_ends()
        {
            Resource gold = NewResource("Gold"), wood = NewResource("Wood");
            SimpleLevel level = NewLevel(Config(LimitedValue(gold, 20, 100), LimitedValue(wood, 5, 100)));
            new GameObject("TaskManager").AddComponent<TaskManager>();
            var task = Asset<Task>(("_taskCostsNew", new List<TaskCost> { new TaskCost(gold, 10) }));
            // Each farm is passed "farm" as its last argument, matching the area's affected tags.
            // It also gets a base-state cost modifier so it can take area costs, and it is
            // activated only after that component is set up.
            Game.LevelObject.LevelObject Farm(float x)
            {
                Game.LevelObject.LevelObject farm = NewLevelObject("Farm" + x, "Base", new[] { State("Base") }, "farm");
                farm.transform.position = new Vector3(x, 0);
                Component<TaskCostModifierComponent>(farm, ComponentState<TaskCostModifierComponentState>("Base", TaskCostModifierComponentStateType.Base));
                farm.gameObject.SetActive(true);
                return farm;
            }

            Game.LevelObject.LevelObject inside = Farm(1), outside = Farm(5);
            Game.LevelObject.LevelObject tax = NewLevelObject("Tax", "On", new[] { State("On"), State("Off") });
            Component<TaskCostModifierAreaComponent>(tax, ComponentState<TaskCostModifierAreaComponentState>("On", AbstractAreaComponentStateType.AllObjectsInArea,
                ("_affectedObjectsTags", Tags("farm")), ("_areas", new List<Area> { Data<Area>(("_areaRadius", 2f)) }),
                ("_additionalCosts", new List<TaskCost> { new TaskCost(gold, 5), new TaskCost(wood, 2) })));
            tax.gameObject.SetActive(true);

            // Two frames let the area pick up the objects in range before costs are read. The farm
            // at x=5 is outside the 2-unit radius, so its costs are only the task's 10 gold.
            Frames(2);
            Assert.Equal(new[] { 10 }, task.GetCurrentCosts(outside).Select(c => c.ResourceCount));
            TaskManager.Instance.AddTask(inside, task);
            // Queuing for the inner farm spends 10+5 gold and 2 wood, so gold goes from 20 to 5
            // and wood from 5 to 3.
            Assert.Equal((5f, 3f), (level.GetResourceCount(gold), level.GetResourceCount(wood)));

            // Leaving "On" ends the area state, and the extra costs drop away at once, with no
            // frame in between.
            tax.CurrentStateName = "Off";
            Assert.Equal(new[] { (gold, 10) }, task.GetCurrentCosts(inside).Select(c => (c.Resource, c.ResourceCount)));
        }
    }
}
