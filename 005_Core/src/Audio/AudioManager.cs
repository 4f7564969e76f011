/*
 * Wraps one IAudioSystem, chosen at construction, as an XNA game component and forwards sound,
 * music and volume calls to it. The Game property must be set before Initialize, which loads
 * content once and creates the listener. It must also be set before Update, which reads
 * Game.IsActive. While the game is active, each Update hands the listener and the frame's elapsed
 * seconds to the audio system. Focus changes pause and resume music through handlers that the Game
 * setter hooks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Threading;

namespace Core.Audio
{
	/// <summary>
	/// Manages the audio, such as sound effects, 
	/// positional audio, and music.
	/// </summary>
	public class AudioManager : IGameComponent, IUpdateable
	{

		/// <summary>
		/// Selects which IAudioSystem implementation the constructor creates.
		/// </summary>
		public enum AudioSystemEnum
		{
			XACT,
			SoundEffect
		}

		#region Events

		private EventHandler<EventArgs> enabledChanged;
		public event EventHandler<EventArgs> EnabledChanged
		{
			// Adds the handler without a lock: it combines onto the delegate last read, and stores
			// the result only if the field still holds that delegate. If another thread changed
			// the field in between, it retries with the newer value.
			add
			{
				EventHandler<EventArgs> observed = this.enabledChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enabledChanged, updated, expected);
				}
				while (observed != expected);
			}
			// Mirror of the add accessor, removing the handler with the same compare-and-swap
			// retry loop.
			remove
			{
				EventHandler<EventArgs> observed = this.enabledChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enabledChanged, updated, expected);
				}
				while (observed != expected);
			}
		}

		private EventHandler<EventArgs> updateOrderChanged;
		public event EventHandler<EventArgs> UpdateOrderChanged
		{
			add
			{
				EventHandler<EventArgs> observed = this.updateOrderChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.updateOrderChanged, updated, expected);
				}
				while (observed != expected);
			}
			remove
			{
				EventHandler<EventArgs> observed = this.updateOrderChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.updateOrderChanged, updated, expected);
				}
				while (observed != expected);
			}
		}
		#endregion
		#region Fields

        protected float globalSFXVolumeModifier = 1.0f;

		/// <summary>
		/// Backend that every playback and volume call is delegated to; it is set only in the
		/// constructor.
		/// </summary>
		protected IAudioSystem audioSystem;

		/// <summary>
		/// Created by Initialize and passed to the audio system on every active Update, so it is
		/// null until Initialize runs.
		/// </summary>
		protected AudioListener listener;

		protected bool initialized = false;


		#endregion

		#region Properties

        protected bool enabled;
        public bool Enabled
        {
            get { return enabled; }

            set
            {
                // The event fires only on an actual change, so setting the same value twice raises
                // it once.
                if (this.enabled != value)
                {
                    this.enabled = value;

                    if (this.enabledChanged != null)
                    {
                        this.enabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected int updateOrder;
        public int UpdateOrder
        {
            get { return updateOrder; }

            set
            {
                if (this.updateOrder != value)
                {
                    this.updateOrder = value;

                    if (this.updateOrderChanged != null)
                    {
                        this.updateOrderChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

		protected Game game;
		public Game Game
		{
			// Hooks focus changes on the assigned game so music pauses when the window is
			// deactivated and resumes when it is reactivated.
			set { 
				game = value;
				game.Deactivated += game_Deactivated;
				game.Activated += game_Activated;
			}
			get { return game; }
		}

        public bool SoundEnabled
        {
            get;
            set;
        }

        public bool MusicEnabled
        {
            get;
            set;
        }

		public IAudioSystem AudioSystem
		{
			get { return audioSystem; }
		}
		#endregion

		/// <summary>
		/// An enum value outside the two cases leaves audioSystem null, and every forwarding method
		/// then dereferences null.
		/// </summary>
		public AudioManager(AudioSystemEnum audioSystemType)
		{
			switch (audioSystemType)
			{
				case AudioSystemEnum.XACT:
					this.audioSystem = new XACTAudioSystem();
					break;

				case AudioSystemEnum.SoundEffect:
					this.audioSystem = new SoundEffectAudioSystem();
					break;
			}
		}

		public virtual void Initialize()
		{
			// The initialized flag turns repeated calls into no-ops, so content is loaded once.
			// Game must already be set, because its Content manager is used here.
			if (!initialized)
			{
                SoundEnabled = true;
                MusicEnabled = false;

				Enabled = true;

				// This MUST be called just once.
				LoadContent(Game.Content);
				
                listener = new AudioListener();
                initialized = true;

			}
		}

		/// <summary>
		/// Loads all sound effects.
		/// </summary>
		public virtual void LoadContent(ContentManager content)
		{
			audioSystem.LoadContent(content);
		}

		void game_Activated(object sender, EventArgs e)
		{
			audioSystem.ResumeMusic();
		}

		void game_Deactivated(object sender, EventArgs e)
		{
			audioSystem.PauseMusic();
		}

		public virtual void PlaySound(string name)
		{
			this.audioSystem.PlaySound(name);
		}

		public virtual void PlaySound(string name, Vector2 position)
		{
			this.audioSystem.PlaySound(name, position);
		}

		public virtual void PlaySound(string name, AudioEmitter emitter)
		{
			this.audioSystem.PlaySound(name, emitter);
		}

        public virtual void PlayMusic(string name, bool restart)
        {
            this.audioSystem.PlayMusic(name, restart);
        }

        public virtual void StopMusic()
        {
            this.audioSystem.StopMusic();
        }

		public virtual void SetMusicVolume(float vol)
		{
			this.audioSystem.SetMusicVolume(vol);
		}

		public virtual void SetSFXVolume(float vol)
		{
			this.audioSystem.SetSFXVolume(vol);
		}

		/// <summary>
		/// A null settings object leaves both volumes unchanged; otherwise the music volume is
		/// applied before the sound-effect volume.
		/// </summary>
		public virtual void UpdateVolume(UserSettings settings)
		{
			if (settings != null)
			{
				SetMusicVolume(settings.MusicVolume);
				SetSFXVolume(settings.SfxVolume);
			}
		}

        public virtual void Update(GameTime gameTime)
        {

            // Neither the listener nor the audio system advances while the window is inactive.
            if (Game.IsActive)
            {
                // Example: at a 60 Hz fixed step, ElapsedGameTime is about 16.7 ms and is passed
                // on as roughly 0.0167 seconds.
                float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                audioSystem.SetListener(listener);
                audioSystem.Update(elapsedSeconds);
            }
        }
	}
}
