/*
 * Event for the stated game objects component. Unlike the sibling events, it is filled through
 * Init instead of a constructor.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    public class StatedGameObjectsComponentEvent : BaseEvent<StatedGameObjectsComponentEventType, StatedGameObjectsComponent>
    {
        public void Init(StatedGameObjectsComponentEventType eventSubtype, StatedGameObjectsComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
