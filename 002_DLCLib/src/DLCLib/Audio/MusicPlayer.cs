using Core;
using DLCLib.DLC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace DLCLib.Audio
{
    /// <summary>
    /// Plays the music of the current music type: one looping song per type, whose cue name is the
    /// type's name. Outside the menus music needs the "audio" pack, unless the running NIS
    /// overrides it. NIS music is the sounds of the "NIS" category.
    /// </summary>
    public class MusicPlayer : DrawableGameComponent
    {
        public enum MusicTypeEnum
        {
            None,
            Title,
            MainMenu,
            Credits,
            General,
            Cave,
            Boss,
            LateGame
        }

        public const string NISMusicCategory = "NIS";

        public static MusicPlayer Instance
        {
            get { return Singleton<MusicPlayer>.Instance; }
        }

        public MusicTypeEnum CurrentMusicType { get; protected set; }

        public MusicPlayer()
            : base(null)
        {
        }

        public void PlayNormalMusic(MusicTypeEnum musicType)
        {
            CurrentMusicType = musicType;
            PlayNewSong(false);
        }

        /// <summary>
        /// Plays the current type's song; restart starts it over when it is already playing.
        /// </summary>
        public void PlayNewSong(bool restart)
        {
            if (CurrentMusicType == MusicTypeEnum.None || !IsMusicAllowed())
            {
                StopNormalMusic();
                return;
            }

            DLCAudioManager.Instance.PlayMusic(CurrentMusicType.ToString(), restart);
        }

        /// <summary>
        /// Stops the music; the music type stays, so PlayNewSong can start it again.
        /// </summary>
        public void StopNormalMusic()
        {
            DLCAudioManager.Instance.StopMusic();
        }

        public void PauseMusic()
        {
            DLCAudioManager.Instance.AudioSystem.PauseMusic();
        }

        public void ResumeMusic()
        {
            DLCAudioManager.Instance.AudioSystem.ResumeMusic();
        }

        public void StopNISMusic(AudioStopOptions options)
        {
            DLCAudioManager.Instance.StopSounds(NISMusicCategory, options);
        }

        protected bool IsMusicAllowed()
        {
            if (CurrentMusicType == MusicTypeEnum.Title || CurrentMusicType == MusicTypeEnum.MainMenu || CurrentMusicType == MusicTypeEnum.Credits)
            {
                return true;
            }
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            return Singleton<DLCManager>.Instance.IsPurchased("audio", true) || (scene != null && scene.NISManager.OverrideAudioPack);
        }

        /// <summary>
        /// A song that has played to its end starts over.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (DLCAudioManager.Instance.AudioSystem.HasCurrentSongStopped())
            {
                PlayNewSong(true);
            }
        }
    }
}
