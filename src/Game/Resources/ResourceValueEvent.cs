/*
 * Lets a level count progress when the level's amount of a resource satisfies a comparer.
 * ResourceValue pairs a resource with an amount, and ResourceValueEvent carries one under a
 * subtype. A ResourceValueTrigger asset creates a new ResourceValueTriggerHandler on each
 * GetHandler call. The handler counts at Start if the condition already holds. Afterwards it
 * reacts to ResourceValueChanged events for its resource. For events that fit, it counts; for the
 * rest it dispatches an update.
 */
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Game.Level;

namespace Belmera.Game.Resources
{
    [System.Serializable]
    public class ResourceValue
    {
        [SerializeField]
        private Resource _resource;

        [SerializeField]
        private float _count;

        public Resource Resource
        {
            get { return _resource; }
            set { _resource = value; }
        }

        public float Count
        {
            get { return _count; }
            set { _count = value; }
        }
    }

    public class ResourceValueEvent : BaseEvent<ResourceValueEventType, ResourceValue>
    {
        public ResourceValueEvent(ResourceValueEventType eventSubtype, ResourceValue target)
        {
            this.EventSubtype = eventSubtype;
            this.Target = target;
        }
    }

    public class ResourceValueTriggerHandler : TriggerHandler<ResourceValueEvent, ResourceValueEventType, ResourceValue>
    {
        public ResourceValueTriggerHandler(int neededCount, ResourceValueEventType eventType, Trigger<ResourceValueEvent, ResourceValueEventType, ResourceValue> trigger) : base(neededCount, eventType, trigger)
        {
            this.NeededCount = neededCount;
            this.EventType = eventType;
            this.Trigger = trigger;
        }

        public override void Start()
        {
            base.Start();

            // A null event makes EventFitsConditions skip the resource match and test only the
            // level's current count.
            if (Trigger.EventFitsConditions(null, this))
            {
                IncreaseCount();
            }
        }

        protected override void OnEvent(ResourceValueEvent triggerEvent)
        {
            ResourceValueTrigger resourceValueTrigger = Trigger as ResourceValueTrigger;

            if (triggerEvent.EventSubtype == ResourceValueEventType.ResourceValueChanged &&
                triggerEvent.Target.Resource == resourceValueTrigger.Resource)
            {
                // An event reporting exactly the comparer's value counts without asking the
                // comparer.
                if (triggerEvent.Target.Count == resourceValueTrigger.ResourceCount)
                {
                    IncreaseCount();
                }
                else if (Trigger.EventFitsConditions(triggerEvent, this))
                {
                    IncreaseCount();
                }
                else
                {
                    // A change that does not fit still sends an update, so listeners such as level
                    // conditions can refresh the shown progress.
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerUpdate, this));
                }
            }
        }
    }

    [CreateAssetMenu(menuName="Belmera/Trigger/Resource value trigger", fileName="ResourceValueTrigger")]
    public class ResourceValueTrigger : Trigger<ResourceValueEvent, ResourceValueEventType, ResourceValue>
    {
        [SerializeField]
        private Resource _resource;

        [SerializeField]
        private Belmera.Utils.ValueComparer _resourceCount;

        public Resource Resource
        {
            get { return _resource; }
            set { _resource = value; }
        }

        public float ResourceCount
        {
            get { return _resourceCount.Value; }
        }

        public override ITriggerHandler GetHandler()
        {
            return new ResourceValueTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(ResourceValueEvent triggerEvent, TriggerHandler<ResourceValueEvent, ResourceValueEventType, ResourceValue> triggerHandler)
        {
            // The count comes from the Level singleton at call time.
            return (triggerEvent == null || triggerEvent.Target.Resource == _resource) &&
                _resourceCount.IsValidValue(SceneSingleton<Level.Level>.Instance.GetResourceCount(_resource));
        }
    }
}
