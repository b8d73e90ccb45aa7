/*
 * Raises ClearListeners once on destroy, then drops all subscribers; overrides must call base to
 * keep that.
 */
using System;
using UnityEngine;

namespace Belmera.Core.Events
{
    public abstract class EventHandlerBehaviour : MonoBehaviour
    {
        public event Action ClearListeners = delegate { };

        protected virtual void OnDestroy()
        {
            ClearListeners();
            ClearListeners = null;
        }
    }
}
