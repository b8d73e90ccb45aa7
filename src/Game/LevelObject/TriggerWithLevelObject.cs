/*
 * A trigger base whose events are filtered by the level object they concern. Each concrete trigger
 * maps its event to a LevelObject. TargetType then accepts any object, objects sharing a tag with
 * _targetTags, or the owner stored in the handler. Owner handlers come from
 * GetHandler(LevelObject), which builds a TriggerWithLevelObjectHandler holding the owner for
 * EventFitsConditions to compare against.
 */
using System;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    /// <summary>
    /// A handler that also carries a target level object. The constructor without one leaves
    /// TargetLevelObject null.
    /// </summary>
    public class TriggerWithLevelObjectHandler<TEvent, TEventType, TEventTarget> : TriggerHandler<TEvent, TEventType, TEventTarget>
        where TEvent : BaseEvent<TEventType, TEventTarget>
        where TEventType : struct, IConvertible
    {
        public LevelObject TargetLevelObject { get; protected set; }

        public TriggerWithLevelObjectHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger) 
            : base(neededCount, eventType, trigger)
        {
        }

        public TriggerWithLevelObjectHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger, LevelObject targetLevelObject) : base(neededCount, eventType, trigger)
        {
            TargetLevelObject = targetLevelObject;
        }
    }

    public abstract class TriggerWithLevelObject<TEvent,TEventType,TEventTarget> : Trigger<TEvent,TEventType, TEventTarget>, ITriggerWithLevelObject
        where TEvent : BaseEvent<TEventType,TEventTarget>
        where TEventType : struct, IConvertible
    {
        [SerializeField] private TriggerWithLevelObjectType _targetType;

        [SerializeField, HideInInspector] private TagCollection _targetTags;
        [SerializeField, HideInInspector] private int _targetPrefabId;
        [SerializeField, HideInInspector] private int _targetInstanceId;

        public TriggerWithLevelObjectType TargetType => _targetType;

        protected abstract LevelObject GetEventLevelObject(TEvent triggerEvent);

        public override ITriggerHandler GetHandler()
        {
            // In owner mode the parameterless overload is refused, because its handler would carry
            // no owner to compare against.
            if (_targetType == TriggerWithLevelObjectType.TriggerOwner)
            {
                throw new NotImplementedException(
                    "For trigger type 'TriggerOwner' you need to call GetHandler(LevelObject levelObject) instead");
            }

            return base.GetHandler();
        }

        public virtual ITriggerHandler GetHandler(LevelObject levelObject)
        {
            // Builds a level-object handler whatever TargetType is.
            return new TriggerWithLevelObjectHandler<TEvent,TEventType,TEventTarget>(NeededCount, EventType, this, levelObject);
        }

        public override bool EventFitsConditions(TEvent triggerEvent,
            TriggerHandler<TEvent, TEventType, TEventTarget> triggerHandler)
        {
            switch (_targetType)
            {
                case TriggerWithLevelObjectType.Any:
                    return true;

                case TriggerWithLevelObjectType.TriggerOwner:
                    // Requires a handler built by GetHandler(LevelObject); any other handler type
                    // makes the cast throw InvalidCastException.
                    return GetEventLevelObject(triggerEvent) ==
                        ((TriggerWithLevelObjectHandler<TEvent, TEventType, TEventTarget>) triggerHandler)
                        .TargetLevelObject;

                case TriggerWithLevelObjectType.LevelObjectWithTags:
                    // True when the event's level object shares at least one tag with _targetTags.
                    return GetEventLevelObject(triggerEvent).TagCollection.HasIntersection(_targetTags);
            }

            // Any other TargetType value rejects every event.
            return false;
        }
    }
}
