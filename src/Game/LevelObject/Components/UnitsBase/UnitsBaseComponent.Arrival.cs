using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.UnitsBase {
    public partial class UnitsBaseComponent {
        /// <summary>
        /// An idle runner standing on one of the base's points (a runner stops on the point's circle) joins the runners on base.
        /// </summary>
        private void CheckIfRunnerIsHere(RunnerComponent runnerComponent) {
            // Runners already on base are rejected, so UnitArrived fires once per runner.
            if (runnerComponent == null || !runnerComponent.Active || runnerComponent.CurrentStateType != RunnerStateType.Idle
                || _runnersOnBase.Contains(runnerComponent)) {
                return;
            }

            // Both positions include the center offset, so runner and point are compared at the
            // same reference.
            Vector2 runnerPosition = (Vector2) runnerComponent.transform.position + runnerComponent.GetComponent<NavGraphAgent>().Center;
            foreach (NavGraphPoint basePoint in GetComponentsInChildren<NavGraphPoint>()) {
                // A 1% margin still accepts a runner stopped on the circle's edge, e.g. radius 2
                // accepts up to 2.02.
                if (Vector2.Distance(runnerPosition, (Vector2) basePoint.transform.position + basePoint.Center) > basePoint.Radius * 1.01f) {
                    continue;
                }

                _runnersOnBase.Add(runnerComponent);
                SceneSingleton<EventManager>.Instance.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitArrived, this));
                return;
            }
        }
    }
}
