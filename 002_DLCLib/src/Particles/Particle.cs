/*
 * A reusable particle. Initialize overwrites every per-use value and marks it active, and Update
 * advances motion and age until the lifetime runs out, then clears active. ParticleSystem pulls
 * instances from its free queue and adds gravity to Acceleration before each Update. It re-queues
 * a particle once active turns false and reads the public state to draw it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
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
        /// <summary>
        /// Picks the fade curve ParticleSystem applies when drawing: fade in then out, instead of a
        /// linear fade out.
        /// </summary>
        protected bool fadeInFadeOut;

        public bool active;

        #region Properties
        public float Lifetime
        {
            get
            {
                return lifetime;
            }
            set
            {
                lifetime = value;
            }
        }
        public float TimeSinceStart
        {
            get
            {
                return timeSinceStart;
            }
            set
            {
                timeSinceStart = value;
            }
        }
        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }
        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }
        public float RotationSpeed
        {
            get
            {
                return rotationSpeed;
            }
            set
            {
                rotationSpeed = value;
            }
        }
        public bool FadeInFadeOut
        {
            get
            {
                return fadeInFadeOut;
            }
            set
            {
                fadeInFadeOut = value;
            }
        }
        #endregion


        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed, float rotation, Color tint, bool fadeInFadeOut, Rectangle spriteRect)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            this.tint = tint;

            this.fadeInFadeOut = fadeInFadeOut;
            SpriteRect = spriteRect;
            // Resetting age lets a recycled particle restart its lifetime, fade and scale growth
            // from zero.
            TimeSinceStart = 0.0f;

            active = true;

            Rotation = rotation;
        }



        /// <summary>
        /// Updates the particle's position, rotation, and lifetime
        /// </summary>
        public void Update(float dt)
        {
            // Add velocity to position
            Velocity += Acceleration * dt;
            // Velocity is updated first, so position uses the new velocity: with velocity 0,
            // acceleration 10 and dt 0.1, velocity becomes 1 and position moves 0.1.
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
            // Because the test is >=, a lifetime of 0 deactivates the particle on its first
            // Update.
            if (TimeSinceStart >= Lifetime)
            {
                this.active = false;
            }
        }
    }
}
