namespace Belmera.Game.Level
{
	/// <summary>
	/// A concrete Level with nothing added, because Unity cannot add an abstract component.
	/// </summary>
	public class SimpleLevel : Level
	{
	}
}
