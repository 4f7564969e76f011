using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A sign whose message is shown above it while the player stands at it.
	/// </summary>
	public class Signpost : Prop
	{
		protected static Vector2 SIZE = new Vector2(0.5f);

		protected Animation idleAnim;
		protected string message;

		public Signpost(Vector2 position, string message) : base(position, SIZE)
		{
			// As with gravestones, level data stores line breaks as a literal backslash-n.
			this.message = message.Replace("\\n", "\n");
		}

		public override void LoadContent()
		{
			FacingRight = true;

			SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;
			idleAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("sign_0") }, 1f);
			animPlayer.Play(idleAnim);
		}

		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			if (objB.Entity is Player)
			{
				SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowSignCallout(objA.Position - new Vector2(0f, 1.5f), message);
			}
			return base.OnCollision(objA, objB);
		}
	}
}
