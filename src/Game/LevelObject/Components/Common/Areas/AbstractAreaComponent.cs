/*
 * Sorts the scene's level objects into those inside and those outside a set of spheres placed
 * relative to this object. Only objects whose TAffectedComponent is active and whose tags
 * intersect the state's AffectedObjectsTags are counted. Listeners are added in
 * ActivateCurrentState and a full rescan runs in OnActivationComplete. After that, StateChanged
 * events recheck one object, and Moved runner events recheck the mover, or everything when this
 * object itself moved. Subclasses read AffectedComponents and react in OnAreasChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public abstract class AbstractAreaComponent<TComponentState, TAffectedComponent> : BaseComponent<TComponentState, AbstractAreaComponentStateType>
    where TComponentState : AbstractAreaComponentState
    where TAffectedComponent : IComponentAffectedByArea, IBaseComponent
    {
        /// <summary>
        /// Caches GetComponent per level object, including null results, so each object is looked
        /// up only once; entries are kept for the component's lifetime.
        /// </summary>
        private Dictionary<LevelObject, TAffectedComponent> _componentsByLevelObjects;

        /// <summary>
        /// The two sets never overlap: a tracked object sits in exactly one, and unmatched or
        /// inactive objects sit in neither.
        /// </summary>
        private HashSet<LevelObject> _affectedLevelObjectsInAreas;
        private HashSet<LevelObject> _affectedLevelObjectsOutsideAreas;

        protected override void Awake()
        {
            base.Awake();

            _componentsByLevelObjects = new Dictionary<LevelObject, TAffectedComponent>();

            _affectedLevelObjectsInAreas = new HashSet<LevelObject>();
            _affectedLevelObjectsOutsideAreas = new HashSet<LevelObject>();
        }

        protected override void ActivateCurrentState()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        protected override void DeactivateCurrentState()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        protected override void OnActivationComplete()
        {
            // Both sets are rebuilt from scratch, so results from an earlier state cannot linger.
            _affectedLevelObjectsInAreas.Clear();
            _affectedLevelObjectsOutsideAreas.Clear();

            CheckAllLevelObjects();
        }

        protected IEnumerable<TAffectedComponent> AffectedComponents
        {
            get
            {
                // AllObjectsInArea yields the inside set, AllObjectsOutsideArea the outside set
                // and AllObjects both; any other state type yields nothing. The sequence is lazy,
                // so it reflects the sets at the moment it is enumerated.
                if (CurrentState.StateType == AbstractAreaComponentStateType.AllObjectsInArea || CurrentState.StateType == AbstractAreaComponentStateType.AllObjects)
                {
                    foreach (var levelObject in _affectedLevelObjectsInAreas)
                    {
                        var affectedComponent = GetAffectedComponentOfLevelObject(levelObject);
                        if (affectedComponent != null)
                        {
                            yield return affectedComponent;
                        }
                    }
                }

                if (CurrentState.StateType == AbstractAreaComponentStateType.AllObjectsOutsideArea || CurrentState.StateType == AbstractAreaComponentStateType.AllObjects)
                {
                    foreach (var levelObject in _affectedLevelObjectsOutsideAreas)
                    {
                        var affectedComponent = GetAffectedComponentOfLevelObject(levelObject);
                        if (affectedComponent != null)
                        {
                            yield return affectedComponent;
                        }
                    }
                }
            }
        }

        protected virtual void OnAreasChanged()
        {
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateChanged)
            {
                CheckLevelObject(levelObjectEvent.Target);
            }
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            if (runnerComponentEvent.EventSubtype != RunnerComponentEventType.Moved)
            {
                return;
            }

            // The areas move with this object, so its own movement can change which side every
            // object is on.
            if (runnerComponentEvent.Target.LevelObject == LevelObject)
            {
                CheckAllLevelObjects();
            }
            else
            {
                CheckLevelObject(runnerComponentEvent.Target.LevelObject);
            }
        }

        private TAffectedComponent GetAffectedComponentOfLevelObject(LevelObject levelObject)
        {
            if (!_componentsByLevelObjects.ContainsKey(levelObject))
            {
                _componentsByLevelObjects.Add(levelObject, levelObject.GetComponent<TAffectedComponent>());
            }

            return _componentsByLevelObjects[levelObject];
        }

        private void CheckAllLevelObjects()
        {
            foreach (var levelObject in SceneSingleton<Level.Level>.Instance.LevelObjects)
            {
                // Notification is suppressed per object, so a rescan of, say, 20 objects raises
                // OnAreasChanged once instead of 20 times.
                CheckLevelObject(levelObject, false);
            }

            OnAreasChanged();
        }

        private void CheckLevelObject(LevelObject levelObject, bool notifyAreasChanged = true)
        {
            var affectedComponent = GetAffectedComponentOfLevelObject(levelObject);
            // Objects without the component, or a call with no current state, leave the sets
            // unchanged and raise no notification.
            if (affectedComponent == null || CurrentState == null)
            {
                return;
            }

            // Inactive or non-matching objects are dropped from both sets.
            if (!affectedComponent.Active || !CurrentState.AffectedObjectsTags.HasIntersection(affectedComponent.LevelObject.TagCollection))
            {
                _affectedLevelObjectsInAreas.Remove(levelObject);
                _affectedLevelObjectsOutsideAreas.Remove(levelObject);
            }
            else if (PointIsInAreas(affectedComponent.AffectedPoint))
            {
                _affectedLevelObjectsInAreas.Add(levelObject);
                _affectedLevelObjectsOutsideAreas.Remove(levelObject);
            }
            else
            {
                _affectedLevelObjectsOutsideAreas.Add(levelObject);
                _affectedLevelObjectsInAreas.Remove(levelObject);
            }

            if (notifyAreasChanged)
            {
                OnAreasChanged();
            }
        }

        private bool PointIsInAreas(Vector3 point)
        {
            // Each center is a local offset, rotated by this transform and added to its position;
            // scale is not applied. With no rotation, position (5,0,0) and center (1,0,0) give
            // (6,0,0), and a point at (8,0,0) against radius 2 is outside because the test is
            // strict. With no areas, every matched object counts as outside.
            return CurrentState.Areas.Any(area => Vector3.Distance(point, transform.rotation * area.AreaCenter + transform.position) < area.AreaRadius);
        }
    }
}
