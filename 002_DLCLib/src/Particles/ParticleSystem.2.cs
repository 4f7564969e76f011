using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

#region
using ParticleDataTypes;
using System.IO;
using SpriteSheetRuntime;
using DLCLib;
using Core.Render;
#endregion

namespace Particles
{
    /// <summary>
    /// Pooled sprite sheet particles. Particles are never allocated after construction; when the
    /// free queue is empty, new emits are dropped.
    /// </summary>
    public class ParticleSystem
    {
        // Shared configuration settings. 
        public static string SettingsDirectory = Path.Combine("data", "particle");
        public static string TextureDirectory = Path.Combine("texture", "particle");

        // These offsets control the order in which particle systems are
        // drawn by the ParticleSystemManager. Particles with a higher
        // DrawOrder value will be drawn on top of ones that have a lower value.
        // Within each DrawOrder group, particles will be drawn in whatever
        // order the particle systems happen to have been added to the manager.
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;


        // List holding all the particle objects.
        List<Particle> particles;

        // Queue of the particles that are currently not active.
        Queue<Particle> freeParticles;

        // The sprite batch used for drawing the particles.
        SpriteBatch spriteBatch;

        // The sprites used when drawing the particles
        SpriteSheet spriteSheet;
        /// <summary>
        /// The first name sets the origin and the size scale for every frame, so the frames should
        /// share its size.
        /// </summary>
        List<string> spriteSheetIndexNames;

        //this is in pixels. All particle sizes are inferred relative to the size of the first spriteSheet index
        Vector2 origin;

        // The custom class which contains all the details about how this particle system should act and work
        public ParticleSystemSettings settings;

        public float AdjustedMinSize;
        public float AdjustedMaxSize;

        string settingsAssetName;
        BlendState blendState;

        public int FreeParticleCount
        {
            get
            {
                return freeParticles.Count;
            }
        }

        public ParticleSystem(string settingsAssetName)
            : this(settingsAssetName, 50)
        {
        }

        public bool DrawForeground = true;

        public ParticleSystem(string settingsAssetName, int initialParticleCount)
        {
            // We need to know which name in the GameObjects file the settins are defined in
            this.settingsAssetName = settingsAssetName;

            // Build our global lists of particles and free particles
            particles = new List<Particle>(initialParticleCount);
            // Every particle starts free. Particles and free slots only ever cover the
            // constructor's count.
            freeParticles = new Queue<Particle>(initialParticleCount);
            for (int i = 0; i < initialParticleCount; i++)
            {
                particles.Add(new Particle());
                freeParticles.Enqueue(particles[i]);
            }
        }
        public void LoadContent(SpriteSheet spriteSheet)
        {
            // Load our settings file from our data folder.
            settings = (Core.Singleton<DLCContentManager>.Instance).Load<ParticleSystemSettings>(Path.Combine(SettingsDirectory, settingsAssetName));

            // Load our indices for our sprite sheet.
            spriteSheetIndexNames = settings.TextureFilenames;

            this.spriteSheet = spriteSheet;

            // Get our origin coordinates
            Rectangle firstRect = spriteSheet.SourceRectangle(spriteSheetIndexNames[0]);
            // Integer division: an odd width rounds the origin down by half a pixel.
            origin.X = firstRect.Width / 2;
            origin.Y = firstRect.Height / 2;

            // Create our sprite batch
            this.spriteBatch = new SpriteBatch((Core.Singleton<RenderManager>.Instance).GraphicsDevice);


            // Create our proper blend states
            this.blendState = new BlendState();
            this.blendState.AlphaSourceBlend = settings.SourceBlend;
            this.blendState.ColorSourceBlend = settings.SourceBlend;
            this.blendState.AlphaDestinationBlend = settings.DestinationBlend;
            this.blendState.ColorDestinationBlend = settings.DestinationBlend;


            // Create fancy pants adjusted size stuff for scaling
            AdjustedMinSize = ((float)settings.MinSize / firstRect.Width);
            AdjustedMaxSize = ((float)settings.MaxSize / firstRect.Width);
        }

        #region Random numbers and directions


        /// <summary>
        /// PickRandomDirection is used by the AddParticles method
        /// for deciding which direction particles will move off in.
        /// </summary>
        Vector2 PickRandomDirection()
        {
            float angle = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);
            angle = MathHelper.ToRadians(angle);

            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }




        #endregion


        #region Public Interface methods


        /// <summary>
        /// Adds particles to the system.
        /// </summary>
        public void AddParticles(Vector2 where, Vector2 velocity)
        {
            AddParticles(where, velocity, 1, Color.White);
        }

        /// <summary>
        /// Adds lots of new particles to the system, based on the local
        /// properties of the emitter, and the system-wide settings.
        /// </summary>
        public void AddParticles(Vector2 where, Vector2 velocity, float scaleModifier, Color tint)
        {
            // Work out how many particles to create.
            int numParticles = ParticleHelpers.Random.Next(settings.MinNumParticles, settings.MaxNumParticles);

            // Emit the particles relative to the entire system direction
            // Used when settings.EqualDirectionAngle = true
            float angle = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);

            for (int i = 0; i < numParticles; i++)
            {
                // Stops early once the pool runs out; the remaining particles for this call are
                // dropped.
                if (freeParticles.Count == 0)
                    return;

                // Pull a particle from our free queue. This will just be the next one off every time.
                Particle p = freeParticles.Dequeue();

                Vector2 direction;

                float rotation = 0f;
                if (settings.EqualDirectionAngle)
                {
                    // Work out at what angle through the cone this
                    // particular particle was emitted, by comparing its index
                    // to the total number of particles that will be created.
                    float particleAngle = angle + i * ((settings.MaxDirectionAngle - settings.MinDirectionAngle) / numParticles);
                    particleAngle = MathHelper.ToRadians(particleAngle);

                    direction = new Vector2((float)Math.Cos(particleAngle), (float)Math.Sin(particleAngle));
                    rotation = particleAngle;
                }
                else
                {
                    // allow our angle to be independent per-particle
                    direction = PickRandomDirection();
                    rotation = ParticleHelpers.RandomBetween(0f, MathHelper.TwoPi);
                }

                // The last thing we do is to activate the particle, passing in
                // the values we have calculated for its various properties.
                InitializeParticle(p, where, direction, velocity, scaleModifier, rotation, tint);
            }
        }




        void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity)
        {
            InitializeParticle(p, where, direction, velocity, 1.0f, 0, Color.White);
        }


        void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity, float scaleModifier, float rotation, Color tint)
        {
            // Work out the initial velocity of the particle
            velocity *= settings.EmitterVelocitySensitivity; // what percent the parent emitter's speed affects the child particle's speed
            float horizontalVelocity = ParticleHelpers.RandomBetween(settings.MinInitialSpeed, settings.MaxInitialSpeed);
            velocity += direction * horizontalVelocity;

            // Work out the life time of the particle
            float lifetime = ParticleHelpers.RandomBetween(settings.MinLifetime, settings.MaxLifetime);


            // Work out the particle's size
            float scale = ParticleHelpers.RandomBetween(AdjustedMinSize, AdjustedMaxSize) * scaleModifier;
            float rotationSpeed = ParticleHelpers.RandomBetween(settings.MinRotationSpeed, settings.MaxRotationSpeed);
            rotationSpeed = MathHelper.ToRadians(rotationSpeed);


            // Work out the particle's acceleration
            Vector2 acceleration = Vector2.Zero;
            switch (settings.AccelerationMode)
            {
                case AccelerationMode.FixedScale:
                    float minAcceleration = ParticleHelpers.RandomBetween(settings.MinAccelerationScale, settings.MaxAccelerationScale);
                    acceleration = direction * minAcceleration;
                    break;
                case AccelerationMode.EndVelocity:
                    // This choice makes the velocity reach EndVelocity times its start value at
                    // the end of the lifetime. It divides by lifetime, so a zero lifetime gives a
                    // non-finite value.
                    acceleration = (velocity * (settings.EndVelocity - 1.0f)) / lifetime;
                    break;
                case AccelerationMode.Vector:
                    acceleration = new Vector2(
                        ParticleHelpers.RandomBetween(settings.MinAccelerationVector.X, settings.MaxAccelerationVector.X),
                        ParticleHelpers.RandomBetween(settings.MinAccelerationVector.Y, settings.MaxAccelerationVector.Y));
                    break;
                default:
                    break;
            }

            // Work out which sprite image frame from the sprite sheet to use
            int pickedIndex = ParticleHelpers.Random.Next(0, spriteSheetIndexNames.Count);


            // Activate the particle.
            p.Initialize(where, velocity, acceleration, lifetime, scale, rotationSpeed, rotation, tint, settings.FadeInFadeOut, spriteSheet.SourceRectangle(spriteSheetIndexNames[pickedIndex]));
        }


        /// <summary>
        /// Updates the Particles. This should be called by the code that calls Update for an entire
        /// Particle Effect.
        /// </summary>
        public void Update(float dt)
        {
            // Update our particle physics, lifetime, color, scale, etc
            foreach (Particle p in particles)
            {
                if (p.active)
                {
                    // Gravity is added to acceleration, not velocity, so its effect compounds on
                    // every update.
                    p.Acceleration += settings.Gravity * dt;
                    p.Update(dt);
                    // A particle that dies during this update goes back to the free queue once.
                    // Inactive particles are skipped, so none is queued twice.
                    if (!p.active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
        }

        /// <summary>
        /// Main Draw
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState)
        {
            // This overload expects the caller to have begun the batch already; the depth state
            // isn't used.
            SpriteBatch sb = spriteBatch;
            DrawParticles(sb);
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            SpriteBatch sb = spriteBatch;
            sb.Begin(SpriteSortMode.Deferred, blendState);
            DrawParticles(sb);
            sb.End();
        }


        /// <summary>
        /// Helper for drawing the particles in the given spritebatch
        /// </summary>
        /// 
        public void DrawParticles(SpriteBatch spriteToUse)
        {
            Color color = Color.White;
            bool drawSilhouette = false;
            if (Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.IsSilhouetteMode && DLCScreenManager.Instance.IsGameplayScreenOnTop())
            {
                drawSilhouette = true;
                float silhouetteAmount = 1 - Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
                color = new Color(silhouetteAmount, silhouetteAmount, silhouetteAmount);
            }

            // Draw the particles
            foreach (Particle p in particles)
            {
                if (p.active)
                {
                    // Get the particle's current age amount, then double it until it gets to .5, then take it from .5 to 0 again. this makes the
                    // particle fade in as it starts and out as it approaches time of death.
                    float ageAmount = (p.TimeSinceStart / p.Lifetime);
                    float fadeAmount = 1f;
                    if (p.FadeInFadeOut)
                    {
                        // A parabola that is 0 at both ends and peaks at 1 halfway: at 0.25 it
                        // gives 0.75.
                        fadeAmount = 4 * ageAmount * (1f - ageAmount);
                    }
                    else
                    {
                        fadeAmount = 1f - ageAmount;
                    }

                    Color curColor = p.tint * fadeAmount;

                    if (drawSilhouette)
                    {
                        // In silhouette mode the particle's tint is replaced by grey, which still
                        // fades with age.
                        curColor = color * fadeAmount;
                    }

                    // Particles grow from 75% to 100% of their scale over their lifetime.
                    float curScale = p.Scale * (.75f + .25f * ageAmount);

                    spriteToUse.Draw(spriteSheet.Texture, p.Position, p.SpriteRect,
                             curColor, p.Rotation, origin, curScale, SpriteEffects.None, 0);
                }
            }
        }


        #endregion
    }
}
