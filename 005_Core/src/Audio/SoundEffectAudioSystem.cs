using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Core.Audio
{
	// Represents a collection of sound effects.
	// Handles playback of these sound effects and bgm as well (not literally).
	// Make SURE you call Update once per frame or else some functionality will be wonky
	public class SoundEffectAudioSystem : IAudioSystem
	{
		protected AudioListener audioListener;

		protected InterpolatorCollection interpolators;

		/// <summary>
		/// Metadata and effects are keyed by CueName; the instance lists are keyed by Category,
		/// with one list per category.
		/// </summary>
		protected Dictionary<string, SoundEffectMetaData> soundEffectMetaData;
		protected Dictionary<string, SoundEffect> soundEffects;
		protected Dictionary<string, List<SoundEffectInstance>> currentSoundEffectInstances;
		protected Dictionary<string, SoundEffectInstance> preloadedMusicInstances;

		protected SoundEffectInstance currentMusicInstance;
		protected string currentMusicInstanceName;

		protected float musicVolume;
		protected float sfxVolume;

		public string MetaDataListFilename { get; set; }

		#region IAudioSystem Members
		public void SetListener(AudioListener listener)
		{
			this.audioListener = listener;
		}

		public bool HasCurrentSongStopped()
		{
			// False when no music has played or after StopMusic, because the instance is null
			// then.
			return currentMusicInstance != null && currentMusicInstance.State == SoundState.Stopped;
		}

		public void LoadContent(ContentManager content)
		{
			// Every collection is created here, so LoadContent must run before Update or any Play
			// call.
			interpolators = new InterpolatorCollection();

			soundEffectMetaData = new Dictionary<string, SoundEffectMetaData>();
			soundEffects = new Dictionary<string, SoundEffect>();
			currentSoundEffectInstances = new Dictionary<string, List<SoundEffectInstance>>();
			preloadedMusicInstances = new Dictionary<string, SoundEffectInstance>();

			// Load metadata from XML.
			List<SoundEffectMetaData> list = content.Load<List<SoundEffectMetaData>>(this.MetaDataListFilename);

			foreach (SoundEffectMetaData metaData in list)
			{
				// Dictionary.Add throws on a duplicate key, so cue names in the metadata list must
				// be unique.
				this.soundEffectMetaData.Add(metaData.CueName, metaData);

				// Load the sound effect itself from a precompiled XNB.
				SoundEffect loadedEffect = content.Load<SoundEffect>(metaData.Filename);
				this.soundEffects.Add(metaData.CueName, loadedEffect);

				// Initialize the list of instances.
				List<SoundEffectInstance> songCategoryInstances;
				currentSoundEffectInstances.TryGetValue(metaData.Category, out songCategoryInstances);

				if (songCategoryInstances == null)
				{
					currentSoundEffectInstances.Add(metaData.Category, new List<SoundEffectInstance>());
				}

				// Preload music into a single sound effect instance so that it can be instantaneously played
				if (metaData.Category.Equals("Music"))
				{
					// PlayMusic reads only this dictionary, so it throws KeyNotFoundException for
					// a cue outside the "Music" category.
					SoundEffectInstance preloadedMusicInstance = loadedEffect.CreateInstance();
					preloadedMusicInstances.Add(metaData.CueName, preloadedMusicInstance);
				}
			}
		}

		public void ResumeMusic()
		{
			if (currentMusicInstance != null)
			{
				currentMusicInstance.Resume();
			}
		}

		public void PauseMusic()
		{
			if (currentMusicInstance != null)
			{
				currentMusicInstance.Pause();
			}
		}

		public void PlaySound(string name)
		{
			if (name != null && name.Length > 0)
			{
				SoundEffect sound;
				this.soundEffects.TryGetValue(name, out sound);

				if (sound != null)
				{
					SoundEffectInstance newInstance = sound.CreateInstance();

					// Volume is the product of the individual clip attenuation and the global attenuation.
					float individualClipVolume = this.soundEffectMetaData[name].Volume;
					// Example: sfxVolume 0.5 and clip Volume 0.8 give 0.4.
					newInstance.Volume = this.sfxVolume * individualClipVolume;

					newInstance.Play();
					// Tracked so that Update can dispose it once it stops and SetSFXVolume can
					// reach it while it plays.
					this.currentSoundEffectInstances[this.soundEffectMetaData[name].Category].Add(newInstance);
				}
			}
		}

		/// <summary>
		/// Play a sound effect with a 2d position.
		/// </summary>
		/// <param name="name">The name of the sound effect.</param>
		/// <param name="position">The world space position of the sound.</param>
		public void PlaySound(string name, Vector2 position)
		{
			AudioEmitter emitter = new AudioEmitter() { Position = new Vector3(position, 10.0f) };
			this.PlaySound(name, emitter);
		}

		public void PlaySound(string name, AudioEmitter emitter)
		{
			if (name != null && name.Length > 0)
			{
				SoundEffect sound;
				this.soundEffects.TryGetValue(name, out sound);

				if (sound != null)
				{
					SoundEffectInstance newInstance = sound.CreateInstance();

					// Volume is the product of the individual clip attenuation and the global attenuation.
					float individualClipVolume = this.soundEffectMetaData[name].Volume;
					newInstance.Volume = this.sfxVolume * individualClipVolume;

					newInstance.Play();
					this.currentSoundEffectInstances[this.soundEffectMetaData[name].Category].Add(newInstance);
				}
			}
		}

		public void PlayMusic(string name, bool restart)
		{
			if (name != null && name.Length > 0)
			{
				const float fadeDuration = 2.0f;
				SoundEffect sound;
				this.soundEffects.TryGetValue(name, out sound);

				if (sound != null)
				{
					// The same cue without restart keeps playing untouched. When nothing is
					// playing the name is never compared, so a null name is not a problem.
					if (restart || currentMusicInstance == null || !currentMusicInstanceName.Equals(name))
					{
						if (currentMusicInstance != null && !currentMusicInstanceName.Equals(name))
						{
							// These locals keep the closure pointed at the old track after
							// currentMusicInstance is reassigned. The fade starts from the volume
							// at the moment of the switch.
							SoundEffectInstance fadingOutMusic = currentMusicInstance;
							float startVolume = this.musicVolume;
							interpolators.Create(
								fromValue: 1.0f,
								toValue: 0.0f,
								duration: fadeDuration,
								onStep: step => { if (fadingOutMusic != currentMusicInstance) fadingOutMusic.Volume = step.Value * startVolume; },
								onComplete: complete => { if (fadingOutMusic != currentMusicInstance) fadingOutMusic.Stop(); }
							);
						}

						currentMusicInstance = preloadedMusicInstances[name];
						// Stopping first rewinds the preloaded instance, so a restart begins from
						// the top instead of resuming. A restart of the same cue gets no fade-out,
						// since it is the same instance.
						currentMusicInstance.Stop();
						currentMusicInstance.Play();
						currentMusicInstanceName = name;

						if (fadeDuration > 0.0f)
						{
							// Each step reads musicVolume live. Example: halfway through the 2 s
							// fade with musicVolume 0.8, the volume is 0.5 * 0.8 = 0.4.
							currentMusicInstance.Volume = 0.0f;
							SoundEffectInstance fadingInMusic = currentMusicInstance;
							interpolators.Create(
								fromValue: 0.0f,
								toValue: 1.0f,
								duration: fadeDuration,
								onStep: step => fadingInMusic.Volume = step.Value * musicVolume,
								onComplete: complete => { }
							);
						}
						else
						{
							currentMusicInstance.Volume = this.musicVolume;
						}
					}
				}
			}
		}

		public void StopMusic()
		{
			if (currentMusicInstance != null)
			{
				currentMusicInstance.Stop();
				currentMusicInstance = null;
				currentMusicInstanceName = String.Empty;
			}
		}

		public void SetMusicVolume(float vol)
		{
			this.musicVolume = vol;

			if (currentMusicInstance != null)
			{
				currentMusicInstance.Volume = this.musicVolume;
			}
		}

		public void SetSFXVolume(float vol)
		{
			this.sfxVolume = vol;

			foreach (KeyValuePair<string, List<SoundEffectInstance>> entry in currentSoundEffectInstances)
			{
				List<SoundEffectInstance> list = entry.Value;

				// Sounds already playing get sfxVolume without their clip Volume. Sounds started
				// later by PlaySound still get the product.
				if (!entry.Key.Equals("Music"))
				{
					// Do in reverse in case one finishes and is removed in this step.
					for (int i = list.Count - 1; i >= 0; i--)
					{
						// We are overriding the indivdual clip volume by setting this, so future sounds use the uniform volume
						list[i].Volume = this.sfxVolume;
					}
				}
			}
		}

		public void Update(float dt)
		{
			// Only PlaySound instances live in these lists. Preloaded music instances are never
			// disposed here, so they can be replayed.
			interpolators.Update(dt);

			foreach (List<SoundEffectInstance> list in currentSoundEffectInstances.Values)
			{
				// Iterate in reverse so that stopped sounds can be removed immediately.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (list[i].State == SoundState.Stopped)
					{
						list[i].Dispose();
						list.RemoveAt(i);
					}
				}
			}
		}
		#endregion
	}
}
