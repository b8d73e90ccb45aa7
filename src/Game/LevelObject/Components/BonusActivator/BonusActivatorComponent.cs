/*
 * Activates the bonuses listed by the current state, records them in ActiveBonuses and announces
 * BonusActivated. While the state lasts, it listens for BonusEvents so that bonuses deactivated
 * elsewhere, such as by their timer, drop out of the set. On deactivation, only the
 * DeactivateWithComponent state type ends the remaining bonuses.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    public class BonusActivatorComponent : BaseComponent<BonusActivatorComponentState, BonusActivatorComponentStateType>
    {
        public HashSet<Bonus> ActiveBonuses { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            ActiveBonuses = new HashSet<Bonus>();
        }

        protected override void ActivateCurrentState()
        {
        }

        protected override void OnActivationComplete()
        {
            foreach (var bonus in CurrentState.Bonuses)
            {
                bonus.Activate();
                // The bonus is recorded whether or not Activate found its costs available.
                ActiveBonuses.Add(bonus);
            }

            SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new BonusActivatorComponentEvent(BonusActivatorComponentEventType.BonusActivated, this));

            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
        }

        protected override void DeactivateCurrentState()
        {
            // Unsubscribing first keeps the Deactivated events raised by the loop below from
            // reaching OnBonusEvent while the set is being iterated.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);

            // Other state types leave their bonuses running and the set untouched.
            if (CurrentState.StateType != BonusActivatorComponentStateType.DeactivateWithComponent)
            {
                return;
            }

            foreach (var bonus in ActiveBonuses)
            {
                bonus.Deactivate();
            }

            ActiveBonuses.Clear();

            SceneSingleton<EventManager>.Instance?.DispatchEvent(
                    new BonusActivatorComponentEvent(BonusActivatorComponentEventType.BonusDeactivated, this));
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            if (CurrentState == null)
            {
                return;
            }

            // Events about bonuses this component did not activate are ignored.
            if (!ActiveBonuses.Contains(bonusEvent.Target))
            {
                return;
            }

            if (bonusEvent.EventSubtype == BonusEventType.Deactivated)
            {
                ActiveBonuses.Remove(bonusEvent.Target);
            }
        }
    }
}
