/*
 * Generates 200 flakes with random positions, sizes and velocities in LoadContent, then Update
 * moves them with a sideways sway and wraps them around a 1280x720 area, and Draw stamps a scaled
 * pixel at each. LoadContent must run before Update or Draw while active, because the arrays and
 * texture are made there. While IsActive is false both calls return at once, so the flakes hold
 * their places and carry on from there when it is set again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using Core.Render;

namespace DLCLib.Effects
{
    /// <summary>
    /// Flakes drifting down the 1280x720 screen, drawn over the scene at MasterAlpha while active.
    /// </summary>
    public class SnowEffect
    {
        protected static int NUM_FLAKES = 200;

        protected Texture2D blankTexture;
        protected Vector2[] positions;
        protected Vector2[] velocities;
        protected float[] sizes;
        protected float time;

        public bool IsActive { get; set; }
        public float MasterAlpha { get; set; }

        public void LoadContent()
        {
            // A single white pixel, scaled by each flake's size in Draw, gives a square that many
            // pixels wide.
            blankTexture = new Texture2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });

            Random random = new Random();
            positions = new Vector2[NUM_FLAKES];
            velocities = new Vector2[NUM_FLAKES];
            sizes = new float[NUM_FLAKES];
            for (int i = 0; i < NUM_FLAKES; i++)
            {
                positions[i] = new Vector2(random.Next(1280), random.Next(720));
                // Bigger flakes fall faster, so they look nearer.
                sizes[i] = 2f + (float)random.NextDouble() * 4f;
                // Sizes run from 2 to 6, so velocities run from (-30, 90) at size 2 to (-50, 190)
                // pixels per second at size 6: every flake drifts left and down.
                velocities[i] = new Vector2(-20f - sizes[i] * 5f, 40f + sizes[i] * 25f);
            }
        }

        public void Update(float dt)
        {
            if (!IsActive)
            {
                return;
            }

            time += dt;
            for (int i = 0; i < NUM_FLAKES; i++)
            {
                // The sway adds up to 20 pixels per second either way, and its phase is offset by
                // the index, so flakes don't sway in step.
                positions[i] += (velocities[i] + new Vector2((float)Math.Sin(time + i) * 20f, 0f)) * dt;

                // Flakes leaving the screen come back in on the opposite side.
                if (positions[i].Y > 720f) positions[i].Y -= 720f;
                if (positions[i].X < 0f) positions[i].X += 1280f;
                if (positions[i].X > 1280f) positions[i].X -= 1280f;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!IsActive)
            {
                return;
            }

            for (int i = 0; i < NUM_FLAKES; i++)
            {
                // Multiplying white by MasterAlpha fades the flakes uniformly, so 0 makes them
                // invisible and 1 draws them fully opaque.
                spriteBatch.Draw(blankTexture, positions[i], null, Color.White * MasterAlpha, 0f, Vector2.Zero, sizes[i], SpriteEffects.None, 0f);
            }
        }
    }
}
