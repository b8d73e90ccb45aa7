using UnityEngine;

namespace Belmera.Common.Triggers
{
    /// <summary>
    /// A trigger asset; GetHandler gives the object that tracks progress toward the trigger.
    /// </summary>
    public abstract class BaseTrigger : ScriptableObject
    {
        public abstract ITriggerHandler GetHandler();
    }
}
