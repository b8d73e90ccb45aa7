/*
 * Level condition events; numbering starts at 1, so Complete is 2 and CancelComplete is 3.
 */
namespace Belmera.Game.Level
{
    public enum LevelConditionEventType
    {
        Update=1,
        Complete,
        CancelComplete
    }
}
