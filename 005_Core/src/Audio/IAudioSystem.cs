/*
 * Declares the audio contract the game calls into: loading content, starting, pausing, resuming
 * and stopping music, playing sound effects plain or positioned in 3D, setting the listener and
 * volumes, and a per-frame Update.
 */
namespace Core.Audio
{
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;

    public interface IAudioSystem
    {
        void LoadContent(ContentManager content);
        void ResumeMusic();
        void PauseMusic();
        void PlaySound(string name);
        void PlaySound(string name, Microsoft.Xna.Framework.Vector2 position);
        void PlaySound(string name, AudioEmitter emitter);
        bool HasCurrentSongStopped();
        void SetListener(AudioListener listener);
        void PlayMusic(string name, bool restart);
        void StopMusic();
        void SetMusicVolume(float vol);
        void SetSFXVolume(float vol);
        void Update(float dt);
    }
}
