/*
 * Owns the scene's full-screen effects (fade, swirl and snow), eleven particle systems and an
 * optional post-processing shader. Game code emits effects through its Add* calls, which spawn
 * particles at a world position, some of them with a sound. LoadContent must run before any other
 * call, because it creates every effect and particle system and loads their content from the
 * current scene's base sprite sheet. Update advances only the particle systems and the snow, while
 * separate Draw* methods render each layer. Snow and silhouette transitions run on interpolators
 * created by the current scene. A stored handle lets a new transition stop the one still running.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameStateManagement;

using Tweaker;
using Core;
using DLCLib.Audio;
using DLCLib.Campaigns;
using DLCLib.DLC;
using DLCLib.World;
using DLCLib.Character;
#endregion

namespace DLCLib.Effects
{
    public class EffectsManager
    {
        #region Fields

        protected ScreenFade screenFade;
        protected ScreenSwirl screenSwirl;
        protected SnowEffect snowEffect;
        protected List<Particles.ParticleSystem> particleSystems;
        protected Particles.ParticleSystem landingSystem;
        protected Particles.ParticleSystem walkSystem;
        protected Particles.ParticleSystem headHitSystem;
        protected Particles.ParticleSystem bushSystem;
        protected Particles.ParticleSystem woolSystem;
        protected Particles.ParticleSystem bloodSystem;
        protected Particles.ParticleSystem teleportSmokeSystem;
        protected Particles.ParticleSystem sparkSystem;
        protected Particles.ParticleSystem checkpointSystem;
        protected Particles.ParticleSystem zombieSheepGibsSystem;
        protected Particles.ParticleSystem rockSystem;
        protected Interpolator silhouetteInterpolator;
        protected Interpolator snowInterpolator;
        /// <summary>
        /// Set only by EnablePostFX and cleared by DisablePostFX. It is half of the
        /// ArePostFXEnabled check.
        /// </summary>
        protected bool arePostFXpurchased = false;
        /// <summary>
        /// Shader passed to SpriteBatch in DrawPostFX. It is null until EnablePostFX runs and again
        /// after DisablePostFX.
        /// </summary>
        protected Effect postFX;

        /// <summary>
        /// Seconds for a silhouette fade in either direction. Marked with Tweaker's TweakFloat
        /// attribute using bounds 0 and 5.
        /// </summary>
        [Tweaker.TweakFloat(0, 5)]
        protected static float SHADOW_TRANSITION_TIME = 1.5f;
        /// <summary>
        /// Seconds for the snow fade and for the white screen fade that accompanies it.
        /// </summary>
        protected static float SNOW_TRANSITION_TIME = .65f;

        /// <summary>
        /// Multiplies snow alpha when the season pass is purchased (0.05) versus when it is not
        /// (1.0), so owners see the snow at one twentieth of full strength.
        /// </summary>
        protected static float PurchasedAlphaModifier = 0.05f;
        protected static float NotPurchasedAlphaModifier = 1.0f;
        #endregion

        #region Properties

        public bool IsSilhouetteMode { get; protected set; }

        public float SilhouetteAmount { get; protected set; }

        /// <summary>
        /// True only when the post effect was enabled by purchase and the player's inventory also
        /// asks for post effects, so the player can switch a purchased effect off.
        /// </summary>
        public bool ArePostFXEnabled { get { return arePostFXpurchased && Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.ArePostFXDesired; } }

        public bool ParticlesEnabled { get; set; }
        #endregion

        #region Initialization

        public EffectsManager()
        {
            // Particles start enabled. DrawParticlesForeground and DrawParticlesBackground both
            // skip drawing while this is false.
            ParticlesEnabled = true;
        }

        public void LoadContent()
        {
            screenFade = new ScreenFade();
            screenFade.LoadContent();

            screenSwirl = new ScreenSwirl();
            screenSwirl.LoadContent();

            snowEffect = new SnowEffect();
            snowEffect.LoadContent();

            particleSystems = new List<Particles.ParticleSystem>();

            // Every system is added to particleSystems, and that list alone drives Update,
            // LoadContent and both draw passes. A system left out of the list would never be
            // loaded, updated or drawn.
            landingSystem = new Particles.ParticleSystem("LandingSettings");
            particleSystems.Add(landingSystem);

            walkSystem = new Particles.ParticleSystem("WalkSettings", 200);
            // Walk puffs are drawn in the background pass. The other systems keep the
            // ParticleSystem default for DrawForeground.
            walkSystem.DrawForeground = false;
            particleSystems.Add(walkSystem);

            headHitSystem = new Particles.ParticleSystem("HeadHitSettings");
            particleSystems.Add(headHitSystem);

            bushSystem = new Particles.ParticleSystem("BushSettings");
            particleSystems.Add(bushSystem);

            woolSystem = new Particles.ParticleSystem("WoolSettings");
            particleSystems.Add(woolSystem);

            bloodSystem = new Particles.ParticleSystem("BloodSettings");
            particleSystems.Add(bloodSystem);

            checkpointSystem = new Particles.ParticleSystem("CheckpointSettings");
            particleSystems.Add(checkpointSystem);

            teleportSmokeSystem = new Particles.ParticleSystem("TeleportSmokeSettings", 200);
            particleSystems.Add(teleportSmokeSystem);

            sparkSystem = new Particles.ParticleSystem("SparkSettings", 100);
            particleSystems.Add(sparkSystem);

            zombieSheepGibsSystem = new Particles.ParticleSystem("ZombieSheepSettings", 40);
            particleSystems.Add(zombieSheepGibsSystem);

            rockSystem = new Particles.ParticleSystem("RockSettings");
            particleSystems.Add(rockSystem);

            foreach (Particles.ParticleSystem particleSystem in particleSystems)
            {
                // All systems share the current scene's base sprite sheet, so a scene with its
                // asset manager must already exist.
                particleSystem.LoadContent(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet);
            }
        }

        #endregion

        #region Methods

        public void AddLandingPuff(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            landingSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
            // The second batch is emitted with the direction range rotated by 180 degrees. The
            // shift stays in the shared settings, so the two batches of one call always point 180
            // degrees apart.
            landingSystem.settings.MinDirectionAngle -= 180;
            landingSystem.settings.MaxDirectionAngle -= 180;
            landingSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddHeadHit(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            headHitSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddTeleportSmoke(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            AddLandingPuff(position, baseVelocity, scaleModifier);
            // Smoke is emitted three times, at x offsets +0.5, 0 and −0.5 around the position, on
            // top of a landing puff.
            teleportSmokeSystem.AddParticles(position + new Vector2(.5f, 0), baseVelocity, scaleModifier, Color.White);
            teleportSmokeSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
            teleportSmokeSystem.AddParticles(position + new Vector2(-.5f, 0), baseVelocity, scaleModifier, Color.White);
            DLCAudioManager.Instance.PlaySound("poof");
        }

        public void AddWalkPuff(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            walkSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddSparks(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            sparkSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddLeaves(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            bushSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddWool(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            woolSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void AddBlood(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            bloodSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }


        public void AddCheckpointSparks(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            checkpointSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
            DLCAudioManager.Instance.PlaySound("poof");
        }

        public void AddRocks(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            rockSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);
        }

        public void FadeScreen(Color startColor, Color targetColor, float time)
        {
            screenFade.Fade(startColor, targetColor, time);
        }

        public void SwirlScreen(float time)
        {
            // The sound is played before the swirl starts.
            DLCAudioManager.Instance.PlaySound("random_encounter");
            screenSwirl.Swirl(time);
        }

        public bool IsSwirlStarting()
        {
            return screenSwirl.JustStarted;
        }

        public bool IsSwirlActive()
        {
            return screenSwirl.Active;
        }

        public void SwirlSetup()
        {
            screenSwirl.Setup();
        }

        public void Update(float dt)
        {
            // Fade and swirl are not advanced here; only the particles and the snow are.
            foreach (Particles.ParticleSystem system in particleSystems)
            {
                system.Update(dt);
            }
            snowEffect.Update(dt);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public void DrawSnowEffect(GameTime gameTime, SpriteBatch spriteBatch)
        {
            snowEffect.Draw(gameTime, spriteBatch);
        }

        public void DrawScreenFade(GameTime gameTime, SpriteBatch spriteBatch)
        {
            screenFade.Draw(gameTime, spriteBatch);
        }

        public void DrawUpdatedSwirlToRT(GameTime gameTime, SpriteBatch spriteBatch)
        {
            screenSwirl.DrawUpdatedSwirlToRT(gameTime, spriteBatch);
        }

        public void DrawScreenSwirl(GameTime gameTime, SpriteBatch spriteBatch)
        {
            screenSwirl.DrawSwirlRT(gameTime, spriteBatch);
        }

        public void DrawParticlesForeground(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState)
        {
            // The foreground and background passes split the same list by DrawForeground, so each
            // system draws in exactly one pass.
            if (ParticlesEnabled)
            {
                foreach (Particles.ParticleSystem system in particleSystems)
                {
                    if (system.DrawForeground)
                        system.Draw(gameTime, spriteBatch, depthState);
                }
            }
        }

        public void DrawParticlesBackground(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState)
        {
            if (ParticlesEnabled)
            {
                foreach (Particles.ParticleSystem system in particleSystems)
                {
                    if (!system.DrawForeground)
                        system.Draw(gameTime, spriteBatch, depthState);
                }
            }
        }

        public void EnableSnow()
        {
            // Does nothing if snow is already active, which keeps a second call from restarting
            // the fade.
            if (!snowEffect.IsActive)
            {
                // The season pass lowers the snow's strength and skips the white screen fade.
                bool isPurchased = Singleton<DLCManager>.Instance.IsPurchased("seasonpass", false);
                var alphaModifier = isPurchased ? PurchasedAlphaModifier : NotPurchasedAlphaModifier;

                if (snowInterpolator != null)
                {
                    // A still-running snow transition is stopped so two interpolators never write
                    // MasterAlpha at once.
                    snowInterpolator.Stop();
                }
                // Snow becomes active before its alpha rises, so it draws through the whole
                // fade-in.
                snowEffect.IsActive = true;
                if (!isPurchased)
                {
                    // Without the season pass the screen also fades to 30% white over the same
                    // 0.65 seconds.
                    FadeScreen(Color.Transparent, Color.White * (0.3f), SNOW_TRANSITION_TIME);
                }
                snowInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0, 1, SNOW_TRANSITION_TIME, (step) =>
                {
                    // Alpha follows the step value scaled by the modifier. At step 0.5, alpha is
                    // 0.025 with the season pass and 0.5 without it.
                    snowEffect.MasterAlpha = step.Value * alphaModifier;
                }, (done) =>
                {
                    snowInterpolator = null;
                });
            }
        }

        public void DisableSnow()
        {
            // Only acts while snow is active. IsActive stays true until the fade-out completes, so
            // the snow keeps drawing while it fades.
            if (snowEffect.IsActive)
            {
                bool isPurchased = Singleton<DLCManager>.Instance.IsPurchased("seasonpass", false);
                var alphaModifier = isPurchased ? PurchasedAlphaModifier : NotPurchasedAlphaModifier;

                if (snowInterpolator != null)
                {
                    snowInterpolator.Stop();
                }
                if (!isPurchased)
                {
                    FadeScreen(Color.White * (0.3f), Color.Transparent, SNOW_TRANSITION_TIME);
                }
                snowInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1, 0, SNOW_TRANSITION_TIME, (step) =>
                {
                    snowEffect.MasterAlpha = step.Value * alphaModifier;
                }, (done) =>
                {
                    // Snow is deactivated only in the completion callback, after the alpha has
                    // reached 0.
                    snowEffect.IsActive = false;
                    snowInterpolator = null;
                });
            }
        }

        public void EnableSilhouetteMode()
        {
            if (silhouetteInterpolator != null)
            {
                silhouetteInterpolator.Stop();
            }
            // Silhouette mode turns on at once, and SilhouetteAmount then climbs from 0 to 1 over
            // SHADOW_TRANSITION_TIME.
            IsSilhouetteMode = true;
            silhouetteInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0, 1, SHADOW_TRANSITION_TIME, (step) =>
            {
                SilhouetteAmount = step.Value;
            }, (done) =>
            {
                silhouetteInterpolator = null;
            });
        }

        public void DisableSilhouetteMode()
        {
            if (silhouetteInterpolator != null)
            {
                silhouetteInterpolator.Stop();
            }
            // Always starts at 1, whatever SilhouetteAmount currently is, and needs no prior
            // EnableSilhouetteMode call.
            silhouetteInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1, 0, SHADOW_TRANSITION_TIME, (step) =>
            {
                SilhouetteAmount = step.Value;
            }, (done) =>
            {
                // The mode flag stays true until the amount has faded to 0, so readers keep
                // applying the silhouette during the fade.
                IsSilhouetteMode = false;
                silhouetteInterpolator = null;
            });
        }

        internal void AddZombieSheepSpawningEffect(Vector2 position)
        {
            // Uses Units.MetersPerPixel as the scale modifier for both the puff and the blood
            // burst.
            AddLandingPuff(position, Vector2.Zero, Units.MetersPerPixel);
            bloodSystem.AddParticles(position, Vector2.Zero, Units.MetersPerPixel, Color.White);
        }

        public void AddZombieSheepGibs(Vector2 position, Vector2 baseVelocity)
        {
            zombieSheepGibsSystem.AddParticles(position, baseVelocity, Units.MetersPerPixel, Color.White);
        }

        public void EnablePostFX(Effect effect)
        {
            // Stores the effect and marks it purchased. ArePostFXEnabled still depends on the
            // player's inventory setting.
            arePostFXpurchased = true;
            postFX = effect;
        }

        public void DisablePostFX()
        {
            arePostFXpurchased = false;
            postFX = null;
        }

        internal void DrawPostFX(SpriteBatch spriteBatch, RenderTarget2D postFXRT)
        {
            // With postFX null, SpriteBatch uses its default shader, so only the tint below
            // applies.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, postFX);
            // The render target is drawn at the origin, tinted by the fixed color (200, 150, 106).
            spriteBatch.Draw(postFXRT, Vector2.Zero, new Color(200, 150, 106) * 1f);
            spriteBatch.End();
        }
        #endregion
    }
}
