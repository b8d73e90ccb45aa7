/*
 * Trigger asset, created from the Belmera/Trigger menu, that reacts to ObjectProducerEvent and
 * takes its level object from the producing component's LevelObject.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Object producer trigger", fileName = "ObjectProducerTrigger")]
    public class ObjectProducerTrigger : TriggerWithLevelObject<ObjectProducerEvent, ObjectProducerEventType, ObjectProducerComponent>
    {
        protected override LevelObject GetEventLevelObject(ObjectProducerEvent triggerEvent) => triggerEvent.Target.LevelObject;
    }
}
