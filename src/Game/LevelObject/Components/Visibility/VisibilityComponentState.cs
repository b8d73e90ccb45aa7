/*
 * Serializable visibility state; it adds no fields of its own.
 */
namespace Belmera.Game.LevelObject.Components.Visibility {
    [System.Serializable]
    public class VisibilityComponentState : BaseComponentState<VisibilityComponentStateType> { }
}
