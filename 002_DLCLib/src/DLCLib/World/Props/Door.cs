/*
 * Switches a door sprite between closed and open frames and uses that state to decide whether
 * contacts are blocked. A new door is locked, so it stops everything until IsLocked is cleared.
 * After that, the first player contact calls Open, and an open door lets every body through until
 * Close is called.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A door that blocks while closed. The player opens an unlocked door by walking into it.
	/// Doors start closed and locked.
	/// </summary>
	public class Door : Prop
	{
		protected static Vector2 SIZE = new Vector2(1f, 2f);

		protected Animation closedAnim;
		protected Animation openAnim;
		protected bool isOpen;

		public bool IsLocked { get; set; }

		public Door(Vector2 position) : base(position, SIZE)
		{
			IsLocked = true;
		}

		public override void LoadContent()
		{
			FacingRight = true;

			SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
			closedAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("door_closed") }, 1f);
			openAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("door_open") }, 1f);
			animPlayer.Play(closedAnim);
		}

		public void Open()
		{
			isOpen = true;
			animPlayer.Play(openAnim);
		}

		public void Close()
		{
			isOpen = false;
			animPlayer.Play(closedAnim);
		}

		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			if (!isOpen && !IsLocked && objB.Entity is Player)
			{
				Open();
			}
			// True blocks the contact. The contact that opens the door already returns false, so
			// the player is not held back by the touch that opened it.
			return !isOpen;
		}
	}
}
