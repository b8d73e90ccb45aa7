/*
 * Which resource changes a freeze bonus blocks: increases, decreases, or all.
 */
namespace Belmera.Game.Bonuses
{
    public enum LevelResourceFreezeBonusType
    {
        FreezeIncrease,
        FreezeDecrease,
        FreezeAll,
    }
}
