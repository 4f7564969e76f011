namespace Core.Input
{
	/// <summary>
	/// A hook on the game window's input events, passing them to one receiver at a time.
	/// </summary>
	public abstract class AbstractWindowsHook
	{
		/// <summary>
		/// Gets the next input events; null lets them go by.
		/// </summary>
		public KeybindInputReceiver InputReceiver { get; set; }
	}
}
