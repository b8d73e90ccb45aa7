/*
 * Event announcing that a visibility area was activated or deactivated, carrying the subtype and
 * the area component that raised it.
 */
using Belmera.Common.Events;


namespace Belmera.Game.LevelObject.Components.VisibilityArea {
    public class VisibilityAreComponentEvent : BaseEvent<VisibilityAreComponentEventType, VisibilityAreaComponent> {
        public VisibilityAreComponentEvent(VisibilityAreComponentEventType eventSubtype, VisibilityAreaComponent target) {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
