/*
 * A trigger asset for LevelObject events that uses the event's target as the level object for the
 * base trigger's checks and adds no conditions of its own.
 */
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Level object trigger", fileName = "LevelObjectTrigger")]
    public class LevelObjectTrigger : TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
