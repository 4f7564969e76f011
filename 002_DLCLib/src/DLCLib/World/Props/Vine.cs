/*
 * A destructible prop with a one-frame vine sprite that spawns leaves and plays a sound where it
 * stood when destroyed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DLCLib.Render;
using DLCLib.World;

namespace DLCLib.World.Props
{
	public class Vine : DestructibleProp
	{
		/// <summary>
		/// Shared by every vine and not readonly, so changing it affects only vines built
		/// afterwards.
		/// </summary>
		public static Vector2 SIZE = new Vector2(0.5f, 1f);
		
		protected Animation idleAnim;


		public Vine(Vector2 position) : base(position, SIZE)
		{
		}

		/// <summary>
		/// Destroy calls this once, before the vine is removed from the scene.
		/// </summary>
		protected override void OnDestruction()
		{
			SceneManager.Instance.CurrentScene.EffectsManager.AddLeaves(
				physicsObject.Position, Vector2.Zero, Units.MetersPerPixel);

			Audio.DLCAudioManager.Instance.PlaySound("bush_die", physicsObject.Position);
		}

		public override void LoadContent()
		{
			SpriteSheetRuntime.SpriteSheet spriteSheet =
				SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;

			idleAnim = new Animation(spriteSheet.Texture, new System.Collections.Generic.List<Rectangle>()
				{
					spriteSheet.SourceRectangle("vine_0"),
				}, 1f
			);
			
			animPlayer.Play(idleAnim);
		}


		/// <summary>
		/// Returns true for every collision, unlike Prop's default, which depends on whether the
		/// other body is static.
		/// </summary>
		public override bool OnCollision(Physics.PhysicsObject objA, Physics.PhysicsObject objB)
		{
			return true;
		}
	}
}
