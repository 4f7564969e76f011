/*
 * A static one-frame sign. It draws itself and its shadow only while IsActive is set; its physics
 * and animation updates still run while it is hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Physics;
using DLCLib.Render;
using DLCLib.World;


namespace DLCLib.World.Props
{
	public class WalljumpSign : Prop
	{
		protected static Vector2 SIZE = new Vector2(0.5f, 0.75f);
		
		protected Animation idleAnim;
		protected bool flip;
		
		/// <summary>
		/// Starts false, so the sign stays invisible until something sets it.
		/// </summary>
		public bool IsActive;

		public WalljumpSign(Vector2 position, bool flip) : base(position, SIZE)
		{
			// The sign never moves, so Prop's update keeps this facing. Passing flip as true draws
			// the sign mirrored.
			this.FacingRight = !flip;
		}

		public override void LoadContent()
		{
			SpriteSheetRuntime.SpriteSheet spriteSheet =
				SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;

			idleAnim = new Animation(spriteSheet.Texture, new System.Collections.Generic.List<Rectangle>()
				{
					spriteSheet.SourceRectangle("wall_jump_sign"),
				}, 1f
			);
			
			animPlayer.Play(idleAnim);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (IsActive)
			{
				base.Draw(gameTime, spriteBatch);
			}
		}

		public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (IsActive)
			{
				base.DrawShadow(gameTime, spriteBatch);
			}
		}
	}
}
