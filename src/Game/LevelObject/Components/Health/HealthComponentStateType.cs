/*
 * Health component states: base health, or damage taken from clicks.
 */
namespace Belmera.Game.LevelObject.Components.Health
{
    public enum HealthComponentStateType
    {
        BaseHealth,
        DamagedByClick
    }
}
