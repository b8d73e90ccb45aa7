/*
 * Localization notification that carries only its subtype; the target is never set here, so it
 * keeps its default value.
 */
using Belmera.Common.Events;

namespace Belmera.Common.Localization
{
    public class LocalizationEvent: BaseEvent<LocalizationEventType, LocalizationManager>
    {
        public LocalizationEvent(LocalizationEventType eventSubtype)
        {
            EventSubtype = eventSubtype;
        }
    }
}
