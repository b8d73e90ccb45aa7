/*
 * Event carrying a tween subtype, such as start or complete, and its component.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Tween
{
    public class TweenComponentEvent : BaseEvent<TweenComponentEventType, TweenComponent>
    {
        public TweenComponentEvent(TweenComponentEventType eventSubtype, TweenComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
