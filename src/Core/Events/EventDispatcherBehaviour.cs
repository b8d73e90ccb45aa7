/*
 * Gives each dispatcher type its own static event. Instances raise it with themselves as sender,
 * and each listener is removed when the handler that registered it is destroyed.
 */
using System;

namespace Belmera.Core.Events
{
    public abstract class EventDispatcherBehaviour<TType, TDispatcher> : EventHandlerBehaviour
    where TType : struct, IConvertible
    where TDispatcher : EventDispatcherBehaviour<TType, TDispatcher>
    {
        private static event Action<TType, TDispatcher> Action = delegate { };

        public static void AddListener(EventHandlerBehaviour handler, Action<TType, TDispatcher> listener)
        {
            Action += listener;
            // The captured listener is removed when the handler's ClearListeners fires on destroy.
            handler.ClearListeners += () => RemoveListener(listener);
        }

        public static void RemoveListener(Action<TType, TDispatcher> listener)
        {
            UnityEngine.Debug.Log("Remove listener");
            Action -= listener;
        }

        protected void Dispatch(TType type)
        {
            Action(type, (TDispatcher) this);
        }
    }
}
