/*
 * Spends a bonus's resource costs, applies it through the subclass hooks, registers it with the
 * level and announces it with a BonusEvent; Deactivate undoes the hook, registration and event
 * steps. Bonuses are ScriptableObject assets, so timed ones run their expiry coroutine on the
 * level singleton, and the coroutine handle is stored on the asset itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    public abstract class Bonus : ScriptableObject
    {
        [SerializeField] private BonusType _type;
        [SerializeField] private float _duration;

        [SerializeField] private List<TaskCost> _costs;

        /// <summary>
        /// Handle of the pending expiry timer, kept so an early Deactivate can stop it.
        /// </summary>
        private Coroutine _bonusCoroutine;

        public float Duration
        {
            get => _duration;
            set => _duration = value;
        }

        public BonusType Type => _type;

        public void Activate()
        {
            // Every cost is checked before any is spent, so a failed check leaves all resources
            // untouched.
            if (!CostsAvailable())
            {
                return;
            }

            foreach (var cost in _costs)
            {
                // Worker resources count toward availability but are not deducted here.
                if (cost.Resource is WorkerResource)
                {
                    continue;
                }

                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(cost.Resource, -cost.ResourceCount);
            }

            PerformActivation();

            SceneSingleton<Level.Level>.Instance.AddBonus(this);

            SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new BonusEvent(BonusEventType.Activated, this));

            // Continuous bonuses end after Duration seconds; Endless ones stay until Deactivate is
            // called. Any other type throws only after the costs, hook, registration and event
            // have already run.
            switch (_type)
            {
                case BonusType.Continuous:
                    _bonusCoroutine = SceneSingleton<Level.Level>.Instance.StartCoroutine(DeactivationCoroutine());
                    break;
                case BonusType.Endless:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Deactivate()
        {
            PerformDeactivation();

            if (_bonusCoroutine != null)
            {
                SceneSingleton<Level.Level>.Instance.StopCoroutine(_bonusCoroutine);
            }

            SceneSingleton<Level.Level>.Instance.RemoveBonus(this);
            SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new BonusEvent(BonusEventType.Deactivated, this));
        }

        public bool CostsAvailable()
        {
            return _costs.All(cost => cost.IsAvailable());
        }

        protected virtual void PerformActivation()
        {
        }

        protected virtual void PerformDeactivation()
        {
        }

        private IEnumerator DeactivationCoroutine()
        {
            yield return new WaitForSeconds(_duration);
            Deactivate();
        }
    }
}
