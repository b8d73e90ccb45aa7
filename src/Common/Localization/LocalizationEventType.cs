/*
 * Kinds of localization events: strings finished loading or an image finished loading.
 */
namespace Belmera.Common.Localization
{
    public enum LocalizationEventType
    {
        StringsLoaded,
        ImageLoaded
    }
}
