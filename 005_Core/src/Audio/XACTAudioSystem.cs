/*
 * Implements the audio contract with an XACT engine, sound bank and wave bank. The three filename
 * properties must be set first; LoadContent then builds the engine, banks and two volume
 * categories that every other method relies on. Sound effects are fire-and-forget cues, while
 * music is tracked as one current cue that PlayMusic replaces, StopMusic clears, and pause, resume
 * and the stopped query read. Update must be called each frame to drive the engine.
 */
namespace Core.Audio
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;

    public class XACTAudioSystem : IAudioSystem
    {
        // Members...
        #region XACTAudioSystem Members

        protected AudioEngine           audioEngine;
        protected WaveBank              waveBank;
        protected SoundBank             soundBank;
        /// <summary>
        /// Listener used by the 3D PlaySound overload; stays null until SetListener is called.
        /// </summary>
        protected AudioListener         audioListener;

        /// <summary>
        /// Both categories are looked up by name in LoadContent and then used by the two volume
        /// setters.
        /// </summary>
        protected AudioCategory         musicCategory;
        protected AudioCategory         sfxCategory;
        #endregion

        // Properties...
        #region Properties

        public string AudioEngineSettingsFilename { get; set; }
        /// <summary>
        /// These filenames are read only by LoadContent, so changing them afterwards has no effect
        /// until it runs again.
        /// </summary>
        public string SoundBankFilename { get; set; }
        public string WaveBankFilename { get; set; }
        /// <summary>
        /// Set by PlayMusic to the cue it starts, and reset to null by StopMusic.
        /// </summary>
        public Cue CurrentSongCue { get; protected set; }
        #endregion

        // Methods...
        #region Public Methods
        public void SetListener(AudioListener listener)
        {
            this.audioListener = listener;
        }

        public bool HasCurrentSongStopped()
        {
            if (this.CurrentSongCue != null)
            {
                return this.CurrentSongCue.IsStopped;
            }

            // With no current song, whether none was started yet or StopMusic cleared it, the
            // answer is false, so a caller waiting for a track to end sees nothing finish.
            return false;
        }

        #region LoadContent( ContentManager content )
        /// <summary>
        /// Must run before any play, volume or Update call, since those use the engine, banks and
        /// categories created here. The engine comes first because both bank constructors take it.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            this.audioEngine = new AudioEngine(this.AudioEngineSettingsFilename);
            this.soundBank   = new SoundBank(this.audioEngine, this.SoundBankFilename);
            this.waveBank    = new WaveBank(this.audioEngine, this.WaveBankFilename);

            // The category names must match those in the XACT project settings file.
            this.musicCategory = this.audioEngine.GetCategory("Music");
            this.sfxCategory = this.audioEngine.GetCategory("Default");
        }
        #endregion
        #region ResumeMusic()
        public void ResumeMusic()
        {
            if (this.CurrentSongCue != null)
            {
                this.CurrentSongCue.Resume();
            }
        }
        #endregion
        #region PauseMusic()
        public void PauseMusic()
        {
            if (this.CurrentSongCue != null)
            {
                this.CurrentSongCue.Pause();
            }
        }
        #endregion
        #region PlaySound( string cueName )
        public void PlaySound(string name)
        {
            // Null or empty names are ignored without error.
            if (string.IsNullOrEmpty(name)) return;

            Cue cue = this.soundBank.GetCue(name);
            // The cue is not kept, so it cannot be paused or stopped later.
            cue.Play();
        }
        #endregion
        #region PlaySound( string cueName, Vector2 position )
        public void PlaySound(string name, Vector2 position)
        {
            // The 2D point becomes a 3D emitter with z fixed at 10; for example (3, 4) becomes (3,
            // 4, 10).
            this.PlaySound(name, new AudioEmitter() { Position = new Vector3(position, 10) });
        }
        #endregion
        #region PlaySound(string cueName, AudioEmitter emitter)
        public void PlaySound(string name, AudioEmitter emitter)
        {
            if (string.IsNullOrEmpty(name)) return;
            if (emitter == null) return;

            Cue cue = this.soundBank.GetCue(name);

            if (cue != null)
            {
                // Apply3D is called before Play, which XACT requires for a positioned cue.
                cue.Apply3D(this.audioListener, emitter);
                cue.Play();
            }
        }
        #endregion
        #region PlayMusic(string name, bool restart)
        public void PlayMusic(string name, bool restart)
        {
            if (string.IsNullOrEmpty(name)) return;

            Cue cue = this.soundBank.GetCue(name);

            // A new cue is fetched even when nothing is played. The same song name keeps playing
            // unless restart is true. Restarting stops the old cue before the new one starts.
            if( restart || this.CurrentSongCue == null || !this.CurrentSongCue.Name.Equals(name))
            {
                // Stopping as authored lets any stop behaviour defined in the XACT project, such
                // as a release, take effect.
                if (this.CurrentSongCue != null)
                {
                    this.CurrentSongCue.Stop(AudioStopOptions.AsAuthored);
                }
                cue.Play();
                this.CurrentSongCue = cue;
            }
        }
        #endregion
        #region StopMusic()
        public void StopMusic()
        {
            if (this.CurrentSongCue != null)
            {
                this.CurrentSongCue.Stop(AudioStopOptions.AsAuthored);
                // With the cue cleared, Pause and Resume do nothing and HasCurrentSongStopped
                // returns false until PlayMusic starts another song.
                this.CurrentSongCue = null;
            }
        }
        #endregion
        #region SetMusicVolume(float vol)
        public void SetMusicVolume(float vol)
        {
            // The clamp keeps the volume in a tiny positive floor to 1: 0 or -1 becomes 0.000001,
            // 2 becomes 1, and 0.5 passes unchanged.
            this.musicCategory.SetVolume(MathHelper.Clamp(vol, 0.000001f, 1f));
        }
        #endregion
        #region SetSFXVolume(float vol)
        public void SetSFXVolume(float vol)
        {
            this.sfxCategory.SetVolume(MathHelper.Clamp(vol, 0.000001f, 1f));
        }
        #endregion

        #region Update( float dt )
        public void Update( float dt )
        {
            // The engine update is what advances cue playback and 3D settings; dt is not used.
            this.audioEngine.Update();
        }
        #endregion
        #endregion

    }
}
