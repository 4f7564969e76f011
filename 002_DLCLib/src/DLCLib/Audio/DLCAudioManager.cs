using System.Collections.Generic;
using System.IO;
using Core.Audio;
using Microsoft.Xna.Framework.Audio;

namespace DLCLib.Audio
{
    /// <summary>
    /// The game's audio manager. Sounds and music play through the SoundEffect system; the cues
    /// are listed in the content asset audio/soundList.
    /// </summary>
    public class DLCAudioManager : AudioManager
    {
        private static DLCAudioManager instance;
        public static DLCAudioManager Instance
        {
            get { return instance ?? (instance = new DLCAudioManager()); }
        }

        public DLCAudioManager()
            : base(AudioSystemEnum.SoundEffect)
        {
            this.audioSystem = new CategorySoundEffectAudioSystem() { MetaDataListFilename = Path.Combine("audio", "soundList") };
        }

        /// <summary>
        /// Stops every playing sound of the category.
        /// </summary>
        public void StopSounds(string category, AudioStopOptions options)
        {
            ((CategorySoundEffectAudioSystem)this.audioSystem).StopSounds(category, options == AudioStopOptions.Immediate);
        }

        private class CategorySoundEffectAudioSystem : SoundEffectAudioSystem
        {
            public void StopSounds(string category, bool immediate)
            {
                List<SoundEffectInstance> instances;
                if (this.currentSoundEffectInstances.TryGetValue(category, out instances))
                {
                    foreach (SoundEffectInstance soundInstance in instances)
                    {
                        soundInstance.Stop(immediate);
                    }
                }
            }
        }
    }
}
