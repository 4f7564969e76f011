using Microsoft.Xna.Framework;
using Core.Input;

namespace Core
{
	/// <summary>
	/// The player's settings, saved as XML by SaveManager. A new object holds the defaults.
	/// </summary>
	public class UserSettings
	{
		public float MusicVolume;
		public float SfxVolume;
		public bool FullScreen;
		public Point Resolution;
		public ControlsModeEnum ControlsMode;

		public UserSettings()
		{
			MusicVolume = 1.0f;
			SfxVolume = 1.0f;
			FullScreen = false;
			Resolution = new Point(1280, 720);
			ControlsMode = ControlsModeEnum.USEKEYBOARD;
		}
	}
}
