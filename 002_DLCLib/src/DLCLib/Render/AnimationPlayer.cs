/*
 * Steps through the frames of an Animation over time and draws the current frame around its
 * centre, raised by half the frame height. Play sets the animation and an optional follow-up that
 * replaces it once the current one wraps back to frame 0. Update must run before Draw, because
 * Update fills sourceRect, origin and the height offset that Draw uses. While Flashing is set,
 * each 0.2 s of accumulated time is followed by 15 Draw calls that draw nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



using DLCLib;
using Core;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.World;

 
namespace DLCLib.Render
{
	public class AnimationPlayer
	{
		public SpriteEffects SpriteEffects { get; set; }

		protected Animation currentAnimation;
		protected Animation nextAnimation;

		protected float frameTime;
		protected int frameIndex;

		protected Vector2 scale;

		private Rectangle sourceRect;
		private Vector2 origin;
		private float animationHeightInMeters;

		public Animation Animation
		{
			get
			{
				return currentAnimation;
			}
		}

		public bool Playing
		{
			get;
			protected set;
		}

		public bool Flashing
		{
			get;
			set;
		}

		protected float flashTime;
		protected int frameSkipCount;

		private Vector2 shadowOffset = new Vector2(-0.05f, 0.05f);

		public float Rotation;

		public AnimationPlayer(Vector2 scale)
		{
			this.scale = scale;
		}

		public void Play(Animation animation)
		{
			Play(animation, null);
		}

		public void Play(Animation animation, Animation nextAnimation)
		{
			this.nextAnimation = nextAnimation;
			Playing = true;

			// Replaying the running animation keeps its frame position, though nextAnimation is
			// still replaced and playback resumes.
			if (currentAnimation == animation)
			{
				return;
			}

			currentAnimation = animation;

			frameTime = 0;
			frameIndex = 0;
		}

		public void ResetAndStop()
		{
			frameIndex = 0;
			frameTime = 0f;
			Playing = false;
		}

		public bool Update(float dt)
		{
			bool frameAdvanced = false;

			if (Playing)
			{
				frameTime += dt;

				// At most one frame advances per Update, and leftover time is dropped: with
				// FrameTime 0.1 and dt 0.25, one frame advances and frameTime resets to 0.
				if (frameTime > currentAnimation.FrameTime)
				{
					frameIndex = (frameIndex + 1) % currentAnimation.FrameCount;
					frameTime = 0f;

					// The follow-up takes over only on a wrap, and its frame 0 is used from then
					// on.
					if (frameIndex == 0 && nextAnimation != null)
					{
						currentAnimation = nextAnimation;
						nextAnimation = null;
					}

					frameAdvanced = true;
				}

				// Flash time only builds up while no draws are being skipped, and the skip count
				// goes down in Draw, so the hidden span counts Draw calls, not time.
				if (Flashing && frameSkipCount <= 0)
				{
					flashTime += dt;

					if (Flashing && flashTime > 0.2f)
					{
						flashTime = 0;
						frameSkipCount = 15;
					}
				}
			}

			// Not purchased -- no animation!
			if (!DLCManager.Instance.IsPurchased("animation", true) && !SceneManager.Instance.CurrentScene.NISManager.HasControl)
			{
				// Frame 0 is forced on every update, so the sprite looks frozen, except while the
				// NIS manager has control.
				frameIndex = 0;
			}

			// currentAnimation must be set even when not playing, since this line always indexes
			// it.
			sourceRect = currentAnimation.SourceRectangles[frameIndex];

			// For a frame 32 px tall, origin.Y is 16 and the sprite is raised by 16 *
			// MetersPerPixel.
			origin = new Vector2((float)sourceRect.Width / 2, (float)sourceRect.Height / 2);
			animationHeightInMeters = origin.Y * Units.MetersPerPixel;

			return frameAdvanced;
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Color tint)
		{
			// Only untinted draws turn into silhouettes, so the black shadow tint is left alone; a
			// SilhouetteAmount of 1 gives pure black.
			if (tint == Color.White && SceneManager.Instance.CurrentScene.EffectsManager.IsSilhouetteMode && DLCScreenManager.Instance.IsGameplayScreenOnTop())
			{
                float color = 1f - SceneManager.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
				tint = new Color(color, color, color);
			}
			// DrawShadow also goes through Draw, so a shadow draw and a body draw each use up one
			// skipped draw.
			if (Flashing && frameSkipCount > 0)
			{
				frameSkipCount--;
				return;
			}

			spriteBatch.Draw(currentAnimation.Texture,
							 position - new Vector2(0, animationHeightInMeters),
							 sourceRect,
							 tint,

							 Rotation,
							 origin,
							 scale,
							 SpriteEffects,
							 0);
		}

		public void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position)
		{
			// The shadow is the same frame offset by (-0.05, 0.05) and drawn in black at 60%
			// opacity.
			Draw(gameTime, spriteBatch, position + shadowOffset, Color.Black * 0.6f);
		}
	}
}
