/*
 * Shows an item-get effect. Behind the item sprite, two coloured light rays turn in world space,
 * and a fading caption rises above it in screen space. Play starts the effect only when none is
 * running. It chains two scene interpolators: the first turns the rays, raises the text and
 * brightens it, and the second keeps the rays turning for a fixed 2-second hold before it clears
 * isActive. Both draw methods render only while isActive is set. WorldSpacePosition, set from
 * outside, places both the sprite and the caption.
 */
using System.Collections.Generic;
using System.IO;
using Core;
using DLCLib.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using HUD;

namespace DLCLib
{
	public class ZeldaItem
	{
		/// <summary>
		/// Draw settings for one ray. Rotation grows by RotationSpeed on every interpolator step,
		/// not per second.
		/// </summary>
		protected class LightRay{
			public float Scale;
			public float Rotation;
			public float RotationSpeed;
			public Color Color;
		}

		protected List<LightRay> lightRays;

		protected Texture2D lightRayTexture;
		protected Rectangle lightRaySourceRectangle;

		protected Texture2D itemTexture;
		protected Rectangle itemSourceRectangle;

		protected string message;
		protected Color fontColor = ColorUtil.TextColor;
		protected Color textDropShadowColor = ColorUtil.TextDropShadowColor;
		protected SpriteFont font;
		protected Vector2 messageSize;
		/// <summary>
		/// Pixel offset of the caption from the item's screen position. It moves from (0,-50) to
		/// (0,-90) during the first stage.
		/// </summary>
		protected Vector2 messageOffset;

		protected float alpha;
		protected bool isActive;
		protected Interpolator interpolator;

		public Vector2 WorldSpacePosition;
		/// <summary>
		/// Extra scale multiplied into the item sprite's MetersPerPixel scale. Play sets it.
		/// </summary>
		protected float itemScale;

		/// <summary>
		/// Needs a current scene with its asset manager loaded, because the ray texture and the
		/// font are fetched here.
		/// </summary>
		public ZeldaItem ()
		{
			this.lightRayTexture = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet.Texture;
			this.lightRaySourceRectangle = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet.SourceRectangle("lightray");

			this.lightRays = new List<LightRay>();
			// The two rays turn in opposite directions at different speeds, and the second is
			// drawn at 80% size.
			this.lightRays.Add(new LightRay(){ Color=Color.DarkSlateBlue * 0.75f, Rotation=0, RotationSpeed=1/30f, Scale=Units.MetersPerPixel});
			this.lightRays.Add(new LightRay(){ Color=Color.Orange * 0.75f, Rotation=0, RotationSpeed=-1/60f, Scale=Units.MetersPerPixel*0.8f});

            this.font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "itemFont"));
		}

		public void Play(SpriteSheet spriteSheet, string textureName, string message, float duration, float scale)
		{
            this.itemScale = scale;
            // Length in seconds of the final hold. The first stage gets the rest of the duration,
            // so a duration of 5 gives a 3-second rise and a 2-second hold.
            float delayTime = 2;
			// A call while the effect is running is ignored except for itemScale, which is
			// assigned above and so changes the item being shown.
			if(!this.isActive)
			{
				this.itemTexture = spriteSheet.Texture;
				this.itemSourceRectangle = spriteSheet.SourceRectangle(textureName);

				this.message = message;
				this.messageSize = this.font.MeasureString(this.message);

				this.isActive = true;
				this.interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0, 1, duration - delayTime,
					(step)=>
					{
						for(int ii=0; ii<this.lightRays.Count; ii++)
						{
							this.lightRays[ii].Rotation += this.lightRays[ii].RotationSpeed;
						}
						this.messageOffset = new Vector2(0, -50) + new Vector2(0, -40) * step.Value;
						// At step value 0.25 the alpha is 0.75. It reaches the full value of 1
						// halfway through the first stage and stays there.
						this.alpha = MathHelper.Clamp(0.5f + step.Value,0.5f,1);
					},
					(startDelay)=>
					{
						this.interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0, 1, delayTime,
							(delayStep)=>
							{
								for(int ii=0; ii<this.lightRays.Count; ii++)
								{
									this.lightRays[ii].Rotation += this.lightRays[ii].RotationSpeed;
								}
							},
							(complete)=>
							{
								// Clearing the flag here is the only way the effect ends, which
								// lets the next Play call start.
								this.interpolator = null;
								this.isActive = false;
							}
						);
					}
				);
			}

		}

		public void DrawWorldSpace(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (this.isActive)
			{
				foreach (LightRay ray in this.lightRays)
				{
					// Rays and item are drawn centred on their source rectangles at
					// WorldSpacePosition. This assumes a sprite batch that uses the scene's world
					// transform.
					spriteBatch.Draw(this.lightRayTexture,
						this.WorldSpacePosition,
			            this.lightRaySourceRectangle,
						ray.Color,
						ray.Rotation,
						new Vector2((this.lightRaySourceRectangle.Width/2), (this.lightRaySourceRectangle.Height/2)),
						ray.Scale,
						SpriteEffects.None,
						0);
				}

				spriteBatch.Draw(this.itemTexture,
					this.WorldSpacePosition,
		            this.itemSourceRectangle,
					Color.White,
					0,
					new Vector2((this.itemSourceRectangle.Width/2), (this.itemSourceRectangle.Height/2)),
					Units.MetersPerPixel * this.itemScale,
					SpriteEffects.None,
					0);
			}
		}

		public void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (this.isActive)
			{
				// Converts the world position through the camera, then centres the measured
				// message and applies the rising offset.
				Vector2 spritePosition = Singleton<SceneManager>.Instance.CurrentScene.Camera.WorldSpaceToScreenSpace(this.WorldSpacePosition);
                Vector2 drawPosition = spritePosition - (this.messageSize/2) + this.messageOffset;
                // The shadow copy is drawn 3 pixels down and to the right, first, so the main text
                // is drawn over it.
                spriteBatch.DrawString(this.font, this.message, drawPosition + new Vector2(3), this.textDropShadowColor * this.alpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
				spriteBatch.DrawString(this.font, this.message, drawPosition, this.fontColor * this.alpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
			}
		}
	}
}
