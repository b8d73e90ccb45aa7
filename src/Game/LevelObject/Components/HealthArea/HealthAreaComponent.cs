/*
 * Applies a fixed health change to every HealthComponent inside the area, repeating at the state's
 * interval while the state is active. Each tick first increments ModifyTimesCounter and then
 * dispatches a Modified event, which area triggers compare against the counter.
 */
using System.Collections;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Health;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    public class HealthAreaComponent : AbstractAreaComponent<
        HealthAreaComponentState,
        HealthComponent
    >
    {
        private Coroutine _coroutine;

        public int ModifyTimesCounter { get; private set; }

        protected override void ActivateCurrentState()
        {
            base.ActivateCurrentState();
            // The counter restarts with each activation but keeps its value on deactivation.
            ModifyTimesCounter = 0;
            _coroutine = StartCoroutine(ModifyHealth());
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        private IEnumerator ModifyHealth()
        {
            // The interval is read once, at activation. The first change lands one interval later,
            // not at once. Example: interval 2 with modifier -5 removes 5 health at 2 s, 4 s and
            // so on, with the counter at 1, 2 and onward.
            var wait = new WaitForSeconds(CurrentState.TimeInterval);

            while (true)
            {
                yield return wait;
                // Incremented before dispatch, so the first Modified event reports 1.
                ModifyTimesCounter++;

                foreach (HealthComponent affectedObject in AffectedComponents)
                {
                    // A negative modifier damages and a positive one heals; Modify clamps the
                    // result.
                    affectedObject.Modify(CurrentState.HealthModifier);
                }

                SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(
                    new HealthAreaComponentEvent(HealthAreaComponentEventType.Modified, this)
                );
            }
        }
    }
}
