namespace Core.Audio
{
    /// <summary>
    /// Plain data holder with public fields. Strings start null and Volume zero until assigned.
    /// </summary>
    public class SoundEffectMetaData
    {
        /// <summary>
        /// The cue name
        /// </summary>
        public string CueName;

        /// <summary>
        /// The file name
        /// </summary>
        public string Filename;

        /// <summary>
        /// The category that the sound effect belongs to
        /// </summary>
        public string Category;

        /// <summary>
        /// The sound's volume
        /// </summary>
        public float Volume;

        public SoundEffectMetaData()
        {
        }
    }
}
