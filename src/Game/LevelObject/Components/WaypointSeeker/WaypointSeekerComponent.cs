/*
 * While its state is active, checks every frame for an object that carries one of the state's
 * target tags, has a NavGraphPoint, and lies within SeekingRadius of a point offset from this
 * object. On the first match it stops seeking and dispatches WaypointFound, so the event fires
 * once per activation.
 */
using Belmera.Common.Events;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    public class WaypointSeekerComponent : BaseComponent<WaypointSeekerComponentState, WaypointSeekerComponentStateType>
    {
        private bool _seeking;
                
        protected override void ActivateCurrentState()
        {
            _seeking = true;
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            _seeking = false;
        }

        private void Update()
        {
            if (!_seeking)
            {
                return;
            }

            // The local offset is rotated by this object's rotation and then moved to its
            // position. For example, offset (0,0,2) with no rotation at (5,0,0) gives (5,0,2).
            Vector3 seekingPoint = transform.rotation * CurrentState.SeekingPoint + transform.position;
            foreach (string targetTag in CurrentState.TargetTags)
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag(targetTag))
                {
                    // The distance test is strict, so an object exactly at the radius does not
                    // count.
                    if (go.GetComponent<NavGraphPoint>() == null || Vector3.Distance(go.transform.position, seekingPoint) >= CurrentState.SeekingRadius)
                    {
                        continue;
                    }

                    // Seeking stays off until the state is activated again.
                    _seeking = false;
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new WaypointSeekerComponentEvent(WaypointSeekerComponentEventType.WaypointFound, this));
                    return;
                }
            }
        }
    }
}
