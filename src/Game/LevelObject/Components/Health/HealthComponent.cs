/*
 * Tracks a level object's health between zero and the active state's maximum, and announces every
 * change. Activating a state refills health to that maximum. For the DamagedByClick state,
 * activation also subscribes to level mouse events, so a mouse-down on this object subtracts
 * ClickDamage. Every change goes through Modify, which clamps the value and dispatches a
 * HealthChanged event that health triggers read. Area components reach the object through
 * AffectedPoint, which is the transform position.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.Level;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Health
{
    public class HealthComponent : BaseComponent<HealthComponentState, HealthComponentStateType>, IComponentAffectedByArea
    {
        [SerializeField]
        [ReadOnly]
        private float _currentHealth;

        public float CurrentHealth => _currentHealth;

        public Vector3 AffectedPoint => transform.position;

        /// <summary>
        /// Zero when no state is active, so callers need no null check.
        /// </summary>
        public float MaximumHealth => CurrentState?.MaximumHealth ?? 0;

        public float ClickDamage => CurrentState?.ClickDamage ?? 0;

        protected override void Awake()
        {
            base.Awake();
            // Health stays zero until a state is activated.
            _currentHealth = 0f;
        }

        protected override void ActivateCurrentState()
        {
            // Each activation refills health, so re-entering a state restores full health before
            // the change is announced.
            _currentHealth = CurrentState.MaximumHealth;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new HealthComponentEvent(HealthComponentEventType.HealthChanged, this));

            // Only DamagedByClick listens for clicks. DeactivateCurrentState removes the listener
            // under the same condition, so the two checks must stay in step.
            if (CurrentState.StateType == HealthComponentStateType.DamagedByClick)
            {
                SceneSingleton<EventManager>.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            }
        }

        private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent)
        {
            // Mouse events arrive for every level object, so anything other than a mouse-down on
            // this object is ignored.
            if (levelMouseEvent.Target != LevelObject || levelMouseEvent.EventSubtype != LevelMouseEventType.MouseDown)
            {
                return;
            }

            Modify(-1f * CurrentState.ClickDamage);
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            if (CurrentState.StateType == HealthComponentStateType.DamagedByClick)
            {
                SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            }
        }

        public void Modify(float value)
        {
            // With no active state there is no maximum to clamp to, so the call is dropped and no
            // event is sent.
            if (CurrentState == null)
            {
                return;
            }

            // Example: with health 3 and maximum 10, Modify(-5) gives 0 and Modify(20) gives 10.
            // HealthChanged is sent even when clamping leaves the value unchanged.
            _currentHealth = Mathf.Clamp(_currentHealth + value, 0, CurrentState.MaximumHealth);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new HealthComponentEvent(HealthComponentEventType.HealthChanged, this));
        }
    }
}
