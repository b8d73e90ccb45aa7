/*
 * Event carrying a units-base subtype and the base component that raised it.
 */
using Belmera.Common.Events;


namespace Belmera.Game.LevelObject.Components.UnitsBase {
    public class UnitsBaseComponentEvent : BaseEvent<UnitsBaseComponentEventType, UnitsBaseComponent> {
        public UnitsBaseComponentEvent(UnitsBaseComponentEventType eventSubtype, UnitsBaseComponent target) {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
