/*
 * Trigger asset for visibility events. It adds no conditions and only maps each event to the level
 * object that owns the visibility component.
 */
using Belmera.Common.Triggers;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Visibility {
    [CreateAssetMenu(menuName = "Belmera/Trigger/Visibility trigger", fileName = "VisibilityTrigger")]
    public class VisibilityComponentTrigger : TriggerWithLevelObject<VisibilityComponentEvent, VisibilityComponentEventType, VisibilityComponent> {
        protected override LevelObject GetEventLevelObject(VisibilityComponentEvent triggerEvent) {
            return triggerEvent.Target.LevelObject;
        }
    }
}
