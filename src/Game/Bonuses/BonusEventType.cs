/*
 * Bonus lifecycle events, raised when a bonus is activated or deactivated.
 */
namespace Belmera.Game.Bonuses
{
    public enum BonusEventType
    {
        Activated,
        Deactivated
    }
}
