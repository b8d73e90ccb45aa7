/*
 * Spawns the current state's configured prefabs when the base cycle completes, placing them at the
 * nearest tagged nav point or at fallback positions. It tracks the spawned objects so that the
 * next cycle waits until all of them are disabled, unless the state produces continuously without
 * waiting. On activation it registers for bonus and level-object events, looks up an out point and
 * a base point by tag, and recomputes the speed modifier. It announces StartProduce,
 * UpdateProgress and Produced through ObjectProducerEvent, and ProducerState keeps the latest
 * StartProduce or Produced value.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [DisallowMultipleComponent]
    public class ObjectProducerComponent : BaseProducerComponent<ObjectProducerComponentState>
    {
        /// <summary>
        /// Objects spawned in the current cycle; OnLevelObjectEvent removes each one as it is
        /// disabled.
        /// </summary>
        private HashSet<GameObject> _producedObjects;
        
        /// <summary>
        /// Set by tag on activation. When the state's tag is empty, the value from an earlier
        /// activation or from the BasePosition setter is kept.
        /// </summary>
        private NavGraphPoint _basePosition; 
        private NavGraphPoint _outPosition;

        private ObjectProducerEventType _producerState;

        public NavGraphPoint BasePosition { get => _basePosition; set => _basePosition = value; }
        public NavGraphPoint OutPosition { get => _outPosition; set => _outPosition = value; }
        public ObjectProducerEventType ProducerState { get => _producerState; private set => _producerState = value; }

        public IEnumerable<ProducedObjectDescription> ObjectsToBeProduced() => CurrentState?.Objects;

        protected override void Awake()
        {
            base.Awake();
            
            _producedObjects = new HashSet<GameObject>();
            // While null, Produce places objects at CurrentState.Positions instead of at the out
            // point.
            _outPosition = null;
        }

        protected override void ActivateCurrentState()
        {
            // Runs first, so production may already be started and StartProduce dispatched before
            // the points and speed modifier below are set. The coroutine's first step comes 0.1
            // seconds later, after they are set.
            base.ActivateCurrentState();

            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            
            // Tracking restarts empty for the new state.
            _producedObjects.Clear();

            if (!string.IsNullOrEmpty(CurrentState.NearestPointTag))
            {
                var nearestPointObjects = GameObject.FindGameObjectsWithTag(CurrentState.NearestPointTag);
                    
                // The closest tagged object wins. For example, with points at 3 and 7 units away,
                // the one at 3 is chosen. If that object has no NavGraphPoint, _outPosition
                // becomes null.
                float minDistance = float.MaxValue;

                foreach (var point in nearestPointObjects)
                {
                    float distance = Vector3.Distance(point.transform.position, transform.position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        _outPosition = point.GetComponent<NavGraphPoint>();
                    }
                }
            }

            if (!string.IsNullOrEmpty(CurrentState.BasePointTag))
            {
                var bases = GameObject.FindGameObjectsWithTag(CurrentState.BasePointTag);
                
                // Takes the first tagged object that has a NavGraphPoint; if none has one,
                // _basePosition ends null.
                foreach (var _base in bases)
                {
                    _basePosition = _base.GetComponent<NavGraphPoint>();
                    if (_basePosition != null)
                        break;
                }
            }

            RefreshResultSpeedBonus();
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();
            
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }
        
        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            // Only producer speed bonuses that affect this level object trigger a recompute.
            if (!(bonusEvent.Target is ObjectProducerSpeedBonus))
                return;
            
            ObjectProducerSpeedBonus bonus = (ObjectProducerSpeedBonus)bonusEvent.Target;
            
            if (bonus == null || !bonus.IsLevelObjectAffected(LevelObject))
                return;
            
            RefreshResultSpeedBonus();
        }

        protected override void RefreshResultSpeedBonus()
        {
            // Resets to 1 and then multiplies in every matching bonus, so bonuses of 1.5 and 2
            // give 3. With no Level it stays 1 and the animator parameter is not updated.
            SpeedModifier = 1.0f;
            
            if(SceneSingleton<Level.Level>.Instance == null)
                return;
            
            var bonuses = SceneSingleton<Level.Level>.Instance.GetBonuses<ObjectProducerSpeedBonus>();
            
            foreach (var bonus in bonuses)
            {
                if(bonus.IsLevelObjectAffected(LevelObject))
                    SpeedModifier *= bonus.SpeedModifier;
            }
            
            base.RefreshResultSpeedBonus();
        }

        protected override void StartProducing()
        {
            base.StartProducing();
            
            ProducerState = ObjectProducerEventType.StartProduce;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.StartProduce, this)); 
        }

        protected override void Produce()
        {
            int i = 0;
            // When both points are set and the nav graph's GetPath result between their edges is
            // float.MaxValue or more, nothing is spawned. Produced is still dispatched and a fresh
            // cycle starts at once.
            if (_outPosition != null && _basePosition != null && SceneSingleton<NavGraph.NavGraph>.Instance.GetPath(_outPosition.AffectedEdges, _basePosition.AffectedEdges) >= float.MaxValue)
            {
                ProducerState = ObjectProducerEventType.Produced;
                SceneSingleton<EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Produced, this));
                StopProducing();
                
                _producedObjects.Clear();
                StartProducing();
                return;
            }
            
            foreach (var objectType in CurrentState.Objects)
            {
                // Instantiated under this object's parent; the world position is set on the next
                // line.
                var producedObject = Instantiate(objectType.ProducedObject, transform.parent, false);
                
                // With an out point, every object goes to the same spot. Otherwise the objects
                // take Positions in turn, wrapping around: three objects and two positions use
                // indices 0, 1, 0.
                producedObject.transform.position = _outPosition == null ? CurrentState.Positions[i].position : _outPosition.transform.position;
                _producedObjects.Add(producedObject);

                var producedObjectComponent = producedObject.GetComponent<LevelObject>();
                if (producedObjectComponent!=null)
                {
                    // The spawned LevelObject takes the state name chosen for this entry.
                    producedObjectComponent.CurrentStateName = objectType.LevelObjectStateName;
                }
                i++;
                if (i >= CurrentState.Positions.Count)
                {
                    i = 0;
                }
            }
            
            ProducerState = ObjectProducerEventType.Produced;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Produced, this));
            // After this the cycle restarts right away only for
            // ContinuousProducingWithoutWaitGathering. Other types wait for OnLevelObjectEvent to
            // see every spawned object disabled.
            StopProducing();
            
            if(CurrentState?.StateType != BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering)
                return;
            
            _producedObjects.Clear();
            StartProducing();
        }
        
        protected override void DispatchUpdateEvent() => SceneSingleton<EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.UpdateProgress, this));
        
        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // Reacts only to Disabled events for objects this producer spawned.
            if (levelObjectEvent.EventSubtype != LevelObjectEventType.Disabled || !_producedObjects.Contains(levelObjectEvent.Target.gameObject))
                return;
                
            _producedObjects.Remove(levelObjectEvent.Target.gameObject);

            // Removing the last tracked object restarts production, unless the state is
            // OneTimeProducing. For example, with three objects spawned, the cycle restarts when
            // the third is disabled.
            if (_producedObjects.Count == 0 && CurrentState != null && CurrentState.StateType != BaseProducerComponentStateType.OneTimeProducing)
                StartProducing();
        }
        
        /// <summary>
        /// Returns null when no out point was found.
        /// </summary>
        public GameObject GetProducrionPoint()
        {
            return _outPosition?.gameObject;
        }
        
        public void FinishProducing()
        {
            // Makes the next coroutine step reach the threshold and call Produce, provided the
            // cycle coroutine is running.
            Progress = 1;
        }

    }
}
