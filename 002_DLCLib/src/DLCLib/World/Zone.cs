/*
 * Holds a named area's flags and music type, and applies them when the player enters or leaves.
 * OnEnter runs the entry effects at once when the loading pack is owned, on the first zone, or
 * during an NIS. Otherwise it shows a three-second loading screen with music paused and pausing
 * disallowed, and runs the same effects when the screen finishes. Entry effects turn on silhouette
 * mode and snow, choose music unless an NIS or the scene suppresses changes, and show the zone
 * name. OnExit turns silhouette and snow back off.
 */
using Microsoft.Xna.Framework;
using Core;
using DLCLib.Scripts.LFOD;
using DLCLib.DLC;
using DLCLib.Audio;

namespace DLCLib.World
{
    public class Zone
    {
        public string Name;
        public bool IsShadowZone;
        public bool IsSnowZone;
        public bool IsUnfinishedZone;
        public MusicPlayer.MusicTypeEnum MusicType;
        
        public void OnEnter(bool isFirstZone)
        {
            // Any one of the three conditions skips the delay.
            if (Singleton<DLCManager>.Instance.IsPurchased( "loading", true ) || isFirstZone || Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl)
            {
                PerformOnEnterActions();
            }
            else
            {
                // extend zone loading
                Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
                Singleton<MusicPlayer>.Instance.PauseMusic();
                // IsLoading and IsPauseAllowed stay in this state until the interpolator
                // completes.
                scene.IsLoading = true;
                scene.IsPauseAllowed = false;
                scene.HUDManager.LoadingDisplay.Visible = true;
                scene.HUDManager.LoadingDisplay.HandleProgressChanged( 0.0f );

                // Progress runs from 0 to 1 over 3 seconds, so the bar shows 0.5 about halfway
                // through.
                scene.Interpolators.Create( 0.0f, 1.0f, 3.0f, (step) =>
                {
                    scene.HUDManager.LoadingDisplay.HandleProgressChanged( step.Value );
                },
                (done) =>
                {
                    Singleton<MusicPlayer>.Instance.ResumeMusic();
                    scene.IsLoading = false;
                    scene.IsPauseAllowed = true;
                    scene.HUDManager.LoadingDisplay.Visible = false;
                    // The entry effects run only after the loading state has been undone.
                    PerformOnEnterActions();

                    // The loading pack is unlocked the first time a delayed load finishes. Once it
                    // is purchased, later entries take the immediate path.
                    if (!Singleton<DLCManager>.Instance.IsUnlocked( "loading" ))
                    {
                        Singleton<DLCManager>.Instance.UnlockPack( "loading" );
                    }
                } );
            }
        }

        private void PerformOnEnterActions()
        {
            Scene _scene = Singleton<SceneManager>.Instance.CurrentScene;

            if (this.IsShadowZone)
            {
                _scene.EffectsManager.EnableSilhouetteMode();
            }

            if (!Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl) // no NIS in progress?
            {
                if (!Singleton<SceneManager>.Instance.CurrentScene.SuppressMusicChanges)
                {
                    // An unfinished zone plays MusicTypeEnum.None until finishedworld is
                    // purchased. After that, the zone's own MusicType plays.
                    if (this.IsUnfinishedZone && !Singleton<DLCManager>.Instance.IsPurchased( "finishedworld", false ))
                    {
                        Singleton<MusicPlayer>.Instance.PlayNormalMusic( MusicPlayer.MusicTypeEnum.None );
                    }
                    else
                    {
                        Singleton<MusicPlayer>.Instance.PlayNormalMusic( this.MusicType );
                    }
                }
            }

            if (this.IsSnowZone)
            {
                _scene.EffectsManager.EnableSnow();
                // Entering any snow zone unlocks seasonpass if it is still locked.
                if (!Singleton<DLCManager>.Instance.IsUnlocked( "seasonpass" ))
                {
                    Singleton<DLCManager>.Instance.UnlockPack( "seasonpass" );
                }
            }

            _scene.HUDManager.ZoneDisplay.EnterZone( this.Name, this.IsSnowZone );
        }

        /// <summary>
        /// Only the silhouette and snow effects are undone; music and the zone display are left
        /// unchanged.
        /// </summary>
        public void OnExit()
        {
            if (this.IsShadowZone)
            {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.DisableSilhouetteMode();
            }

            if (this.IsSnowZone)
            {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.DisableSnow();
            }
        }
    }
}
