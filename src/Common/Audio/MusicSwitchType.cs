/*
 * Chooses whether a music change cuts straight over or fades out and in.
 */
namespace Belmera.Common.Audio
{
    public enum MusicSwitchType
    {
        Immediate,
        Fade
    }
}
