/*
 * Adds a set of resource amounts to the level each time the base production cycle completes, and
 * then dispatches a Produced event. On activation it subscribes to bonus events and computes the
 * speed modifier as the product of every ResourceValueProducerSpeedBonus that affects this level
 * object. It recomputes that modifier when such a bonus event arrives. Produce does not stop the
 * coroutine, so cycles continue back to back unless the state is OneTimeProducing.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    [DisallowMultipleComponent]
    public class ResourceValueProducerComponent : BaseProducerComponent<ResourceValueProducerComponentState>
    {
        /// <summary>
        /// Null when no state is current.
        /// </summary>
        public List<ResourceValue> ResourceValues => CurrentState?.ResourceValues;

        protected override void ActivateCurrentState()
        {
            // The base call may already start production. The speed modifier is computed below,
            // before the coroutine's first step 0.1 seconds later.
            base.ActivateCurrentState();
            
            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            RefreshResultSpeedBonus();
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();
            
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
        }
        
        void OnBonusEvent(BonusEvent bonusEvent)
        {
            // Only resource producer speed bonuses that affect this level object cause a
            // recompute.
            if (!(bonusEvent.Target is ResourceValueProducerSpeedBonus))
                return;
            
            ResourceValueProducerSpeedBonus bonus = (ResourceValueProducerSpeedBonus)bonusEvent.Target;
            
            if (bonus == null || !bonus.IsLevelObjectAffected(LevelObject))
                return;
            
            RefreshResultSpeedBonus();
        }
        
        protected override void RefreshResultSpeedBonus()
        {
            // Resets to 1 and then multiplies in every matching bonus, so bonuses of 1.2 and 1.5
            // give 1.8. With no Level it stays 1 and the animator parameter is not updated.
            SpeedModifier = 1.0f;
            
            if(SceneSingleton<Level.Level>.Instance == null)
                return;
            
            var bonuses = SceneSingleton<Level.Level>.Instance.GetBonuses<ResourceValueProducerSpeedBonus>();

            foreach (var bonus in bonuses)
            {
                if(bonus.IsLevelObjectAffected(LevelObject))
                    SpeedModifier *= bonus.SpeedModifier;
            }
            
            base.RefreshResultSpeedBonus();
        }
        
        /// <summary>
        /// Unlike the object producer, no per-step progress event is sent.
        /// </summary>
        protected override void DispatchUpdateEvent()
        {
            // nothing to dispatch
        }

        protected override void Produce()
        {
            // Each entry is passed in list order to the level's ModifyResourceCount.
            foreach (var resourceValue in CurrentState.ResourceValues)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(resourceValue);
            }
            
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType.Produced, this));
        }
    }
}
