/*
 * Serializable state for the units base; it adds no fields of its own.
 */
namespace Belmera.Game.LevelObject.Components.UnitsBase {
    [System.Serializable]
    public class UnitsBaseComponentState : BaseComponentState<UnitsBaseStateType> { }
}
