/*
 * Bonus duration kinds: continuous or endless.
 */
namespace Belmera.Game.Bonuses
{
    public enum BonusType
    {
        Continuous,
        Endless,
    }
}
