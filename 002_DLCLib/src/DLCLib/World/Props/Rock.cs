using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A rock that blocks the way until the player breaks it with the mattock; other hits do
	/// nothing.
	/// </summary>
	public class Rock : DestructibleProp
	{
		protected static Vector2 SIZE = new Vector2(0.5f);

		protected Animation idleAnim;

		public Rock(Vector2 position) : base(position, SIZE)
		{
		}

		public override void LoadContent()
		{
			SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
			idleAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("rock_0") }, 1f);
			animPlayer.Play(idleAnim);
		}

		public override void Damage()
		{
			if (SceneManager.Instance.CurrentScene.Player.Inventory.HasMattock)
			{
				Destroy();
			}
		}

		protected override void OnDestruction()
		{
			SceneManager.Instance.CurrentScene.EffectsManager.AddRocks(physicsObject.Position, Vector2.Zero, Units.MetersPerPixel);
			Audio.DLCAudioManager.Instance.PlaySound("bush_die", physicsObject.Position);
		}

		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			// Like bushes and vines, a rock stops everything that touches it.
			return true;
		}
	}
}
