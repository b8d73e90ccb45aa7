/*
 * Event carrying the resource producer subtype, such as Produced as dispatched after each cycle,
 * together with the producer that raised it.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    public class ResourceValueProducerComponentEvent : BaseEvent<ResourceValueProducerComponentEventType, ResourceValueProducerComponent>
    {
        public ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType componentEventSubtype, ResourceValueProducerComponent target)
        {
            EventSubtype = componentEventSubtype;
            Target = target;
        }
    }
}
