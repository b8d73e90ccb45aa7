/*
 * Event that carries a NavGraph and a subtype; the graph dispatches it when obstacle points change
 * blocked edges.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    public class NavGraphEvent : BaseEvent<NavGraphEventType, NavGraph>
    {
        public NavGraphEvent(NavGraphEventType eventSubtype, NavGraph target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
