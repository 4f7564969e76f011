/*
 * Runs a fixed pool of sprite particles configured by a settings asset. The constructor fills the
 * particles list and a queue of free particles with the same objects. AddParticles dequeues from
 * that queue and gives each particle a random speed, life, size, spin, acceleration and texture.
 * Update moves the active ones and re-queues each one that expires, and the draw methods fade and
 * scale them by how much of their life has passed. LoadContent must run before adding or drawing,
 * since it loads the settings, sprite names, origin and blend state they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using DLCLib;
using Core;
using Core.Render;
using DLCLib.Render;
using System.IO;

namespace Particles
{
    public class ParticleSystem
    {
        public bool DrawForeground = true;
        private SpriteBatch spriteBatch;
        private SpriteSheet spriteSheet;
        private List<string> spriteSheetIndexNames;
        private Vector2 origin;
        private List<Particle> particles;
        /// <summary>
        /// Holds exactly the inactive particles from the list; the pool never grows, so once this
        /// queue is empty new emissions are dropped.
        /// </summary>
        private Queue<Particle> freeParticles;
        public ParticleDataTypes.ParticleSystemSettings settings;

        /// <summary>
        /// Sprite scale factors: the settings sizes divided by the first sprite's width, so MinSize
        /// 32 with a 64-pixel-wide sprite gives 0.5.
        /// </summary>
        public float AdjustedMinSize;
        public float AdjustedMaxSize;

        public static string SettingsDirectory = Path.Combine("data", "particle");
        public static string TextureDirectory = Path.Combine("texture", "particle");
        private string settingsAssetName;

        private BlendState blendState;

        public int FreeParticleCount { get { return freeParticles.Count; } }

        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;

        public ParticleSystem(string settingsAssetName) : this(settingsAssetName, 50) { }

        /// <summary>
        /// New Particle objects start with active false, which is why every one can begin in the
        /// free queue.
        /// </summary>
        public ParticleSystem(string settingsAssetName, int initialParticleCount)
        {
            this.settingsAssetName = settingsAssetName;

            particles = new List<Particle>(initialParticleCount);
            freeParticles = new Queue<Particle>(initialParticleCount);
            for (int i = 0; i < initialParticleCount; ++i)
            {
                particles.Add(new Particle());
                freeParticles.Enqueue(particles[i]);
            }
        }

        public void LoadContent(SpriteSheet spriteSheet)
        {
            settings =
                DLCContentManager.Instance.Load<ParticleDataTypes.ParticleSystemSettings>(Path.Combine(ParticleSystem.SettingsDirectory, settingsAssetName));

            // The first listed sprite sets the origin and size scaling for all textures, so the
            // list must not be empty.
            spriteSheetIndexNames = settings.TextureFilenames;
            
            this.spriteSheet = spriteSheet;
            Rectangle firstSpriteRect = spriteSheet.SourceRectangle(spriteSheetIndexNames[0]);
            // Width and Height are integers, so halving truncates before the float assignment,
            // e.g. a 33-pixel width gives an origin X of 16.
            origin.X = firstSpriteRect.Width / 2;
            origin.Y = firstSpriteRect.Height / 2;

            spriteBatch = new SpriteBatch(RenderManager.Instance.GraphicsDevice);

            // Colour and alpha use the same source and destination factors from the settings.
            blendState = new BlendState()
            {
                AlphaSourceBlend = settings.SourceBlend,
                ColorSourceBlend = settings.SourceBlend,
                AlphaDestinationBlend = settings.DestinationBlend,
                ColorDestinationBlend = settings.DestinationBlend
            };

            AdjustedMinSize = (float)settings.MinSize / firstSpriteRect.Width;
            AdjustedMaxSize = (float)settings.MaxSize / firstSpriteRect.Width;
        }

        /// <summary>
        /// Angles in the settings are degrees; e.g. 90 becomes π/2 and yields roughly (0, 1).
        /// </summary>
        private Vector2 PickRandomDirection()
        {
            float angle = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);
            angle = MathHelper.ToRadians(angle);

            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public void AddParticles(Vector2 where, Vector2 velocity)
        {
            AddParticles(where, velocity, 1f, Color.White);
        }

        public void AddParticles(Vector2 where, Vector2 velocity, float scaleModifier, Color tint)
        {
            // the number of particles we want for this effect is a random number
            // between the supplied limits.
            int numParticles = ParticleHelpers.Random.Next(settings.MinNumParticles, settings.MaxNumParticles);
            // Used only in equal-spacing mode, as the random angle of the first particle; later
            // ones step from it.
            float nextDirection = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);
            // create that many particles, if you can.
            for (int i = 0; i < numParticles; ++i)
            {
                // Can we add any more particles?
                if (freeParticles.Count == 0)
                {
                    // Stops the whole emission, so fewer than numParticles may be created when the
                    // pool runs low.
                    return;
                }

                // Grab a particle from the freeParticles queue, and Initialize it.
                Particle p = freeParticles.Dequeue();
                Vector2 direction;
                float particleRotation = 0;
                if (settings.EqualDirectionAngle)
                {
                    // Spreads the particles by the width of the angle range divided by their
                    // count, starting at nextDirection: with a range of 0 to 90 and 3 particles
                    // the step is 30, so a start of 80 gives 80, 110 and 140 degrees.
                    float offsetAngle = ((settings.MaxDirectionAngle - settings.MinDirectionAngle) / numParticles);
                    float particleDirection = nextDirection + (i * offsetAngle);
                    var angle = MathHelper.ToRadians(particleDirection);
                    direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                    // The sprite is rotated to face its travel direction in this mode.
                    particleRotation = angle;
                }
                else
                {
                    direction = PickRandomDirection();
                    // Otherwise the direction and the starting rotation are chosen independently
                    // at random.
                    particleRotation = ParticleHelpers.RandomBetween(0f, 2 * (float)Math.PI);
                }
                InitializeParticle(p, where, direction, velocity, scaleModifier, particleRotation, tint);
            }
        }

        private void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity)
        {
            InitializeParticle(p, where, direction, velocity, 1f, 0, Color.White);
        }

        private void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity, float scaleModifier, float rotation, Color tint)
        {
            // The emitter's velocity is scaled first, then the random launch speed is added along
            // the direction: emitter (10, 0), sensitivity 0.5, direction (0, 1) and speed 20 give
            // (5, 20).
            velocity *= settings.EmitterVelocitySensitivity;

            // Compute the speed of the new particle.
            float speed = ParticleHelpers.RandomBetween(settings.MinInitialSpeed, settings.MaxInitialSpeed);
            velocity += direction * speed;

            // Figure out how long and how big the particle should be.
            float lifetime = ParticleHelpers.RandomBetween(settings.MinLifetime, settings.MaxLifetime);

            float scale = ParticleHelpers.RandomBetween(AdjustedMinSize, AdjustedMaxSize) * scaleModifier;

            float rotationSpeed = ParticleHelpers.RandomBetween(settings.MinRotationSpeed, settings.MaxRotationSpeed);
            rotationSpeed = MathHelper.ToRadians(rotationSpeed);

            // Figure out the particle's acceleration
            Vector2 acceleration = Vector2.Zero;
            // Proportional pushes along the launch direction, Fixed picks each axis from its own
            // range, and any other mode leaves the acceleration at zero.
            switch (settings.AccelerationMode)
            {
                case (ParticleDataTypes.AccelerationMode.Proportional):
                    float factor = ParticleHelpers.RandomBetween(settings.MinAccelerationScale, settings.MaxAccelerationScale);
                    acceleration = direction * factor;
                    break;
                case (ParticleDataTypes.AccelerationMode.Post):
                    // Leaving gravity aside, this makes the velocity reach EndVelocity times its
                    // starting value at the end of life: velocity (100, 0), EndVelocity 0.5 and
                    // lifetime 2 give (-25, 0), which leaves (50, 0) after 2 seconds.
                    acceleration = velocity * (settings.EndVelocity - 1) / lifetime;
                    break;
                case (ParticleDataTypes.AccelerationMode.Fixed):
                    acceleration = new Vector2(
                        ParticleHelpers.RandomBetween(settings.MinAccelerationVector.X, settings.MaxAccelerationVector.X),
                        ParticleHelpers.RandomBetween(settings.MinAccelerationVector.Y, settings.MaxAccelerationVector.Y)
                    );
                    break;
                default:
                    break;
            }

            // Choose a random texture.
            int textureIndex = ParticleHelpers.Random.Next(0, spriteSheetIndexNames.Count);
            // Each particle gets its own random sprite from the list, while drawing still uses the
            // origin taken from the first sprite.
            p.Initialize(where, velocity, acceleration, lifetime, scale, rotationSpeed, rotation, tint, settings.FadeInFadeOut, spriteSheet.SourceRectangle(spriteSheetIndexNames[textureIndex]));
        }

        public void Update(float dt)
        {
            // Gravity is added to each active particle's acceleration every frame rather than to
            // its velocity, so the acceleration keeps growing over the particle's life.
            foreach (Particle p in particles)
            {
                // is the particle active?
                if (p.active)
                {
                    // apply gravity
                    p.Acceleration += settings.Gravity * dt;

                    p.Update(dt);

                    // A particle that expires during this update is queued exactly once, since it
                    // is skipped as inactive from then on.
                    if (!p.active) 
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState)
        {
            // Calls DrawParticles without Begin or End, so the caller must already have begun the
            // batch.
            DrawParticles(spriteBatch);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Wraps the particles in their own batch, using the blend state built from the
            // settings.
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
            DrawParticles(spriteBatch);
            spriteBatch.End();
        }

        public void DrawParticles(SpriteBatch spriteToUse)
        {
            Color silhouetteColor = Color.White;
            bool silhouetteMode = false;
            // Silhouette tinting applies only while the effect is on and the gameplay screen is on
            // top: a SilhouetteAmount of 0.8 gives a grey of 0.2 that replaces each particle's
            // tint while keeping its alpha.
            if (SceneManager.Instance.CurrentScene.EffectsManager.IsSilhouetteMode
                && DLCScreenManager.Instance.IsGameplayScreenOnTop())
            {
                silhouetteMode = true;
                float scale = 1 - SceneManager.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
                silhouetteColor = new Color(scale, scale, scale);
            }

            foreach (Particle p in particles)
            {
                // is the particle active?
                if (p.active)
                {

                    float lifeFraction = p.TimeSinceStart / p.Lifetime;

                    float alpha = 1;
                    if (p.FadeInFadeOut)
                    {
                        // Rises from 0 at birth to 1 at half life and back to 0 at the end: at a
                        // life fraction of 0.25 it is 4 × 0.25 × 0.75 = 0.75.
                        alpha = 4 * lifeFraction * (1 - lifeFraction);
                    }
                    else
                    {
                        // Linear fade from full opacity at birth to 0 at the end of life.
                        alpha = (1 - lifeFraction);
                    }


                    Color drawTint = p.tint * alpha;

                    if (silhouetteMode)
                    {
                        drawTint = silhouetteColor * alpha;
                    }

                    // normal drawing
                    float drawScale = p.Scale * (.75f + (.25f * lifeFraction));
                    // The draw scale grows from 75% of the particle's chosen scale at birth to the
                    // full scale at the end of life.
                    spriteToUse.Draw(spriteSheet.Texture, p.Position,
                        p.SpriteRect, drawTint,
                        p.Rotation, origin, drawScale, SpriteEffects.None, 0.0f);
                }
            }

        }
    }

    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public Rectangle SpriteRect;

        private float lifetime;
        private float timeSinceStart;
        private float scale;

        public Color tint;

        private float rotation;
        private float rotationSpeed;
        protected bool fadeInFadeOut;





        public bool active;

        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }

        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        public bool FadeInFadeOut
        {
            get { return fadeInFadeOut; }
            set { fadeInFadeOut = value; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed, float rotation,
            Color tint, bool fadeInFadeOut, Rectangle spriteRect)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            this.tint = tint;
            this.fadeInFadeOut = fadeInFadeOut;
            this.SpriteRect = spriteRect;


            TimeSinceStart = 0;
            active = true;


            Rotation = rotation;
        }

        /// <summary>
        /// Velocity is updated before position, so this frame's acceleration already affects this
        /// frame's movement; the particle deactivates once its elapsed time reaches Lifetime.
        /// </summary>
        public void Update(float dt)
        {
            Velocity += Acceleration * dt;

            Position += Velocity * dt;

            Rotation += RotationSpeed * dt;

            TimeSinceStart += dt;

            if (TimeSinceStart >= Lifetime)
            {
                active = false;
            }

        }


    }
}
