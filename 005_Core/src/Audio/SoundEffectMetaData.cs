/*
 * Plain data record that describes one loadable sound effect.
 */
namespace Core.Audio
{
	public class SoundEffectMetaData
	{
		public string CueName;
		public string Filename;
		public string Category;
		public float Volume;
	}	
}
