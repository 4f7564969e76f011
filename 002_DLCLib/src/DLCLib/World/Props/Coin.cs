/*
 * A coin pickup: LoadContent plays a two-frame animation from the base object sprite sheet, and
 * OnPickup adds one coin to the player's inventory and plays a sound before the Collectible base
 * records the pickup and removes the coin.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Audio;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A gold coin of the map; touching it adds one coin to the player's inventory.
	/// </summary>
	public class Coin : Collectible
	{
		protected static Vector2 SIZE = new Vector2(0.5f);

		public Coin(Vector2 position) : base(position, SIZE)
		{
		}

		public override void LoadContent()
		{
			SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;
			idleAnim = new Animation(spriteSheet.Texture, new List<Rectangle>()
			{
				spriteSheet.SourceRectangle("coin_0"),
				spriteSheet.SourceRectangle("coin_1")
			}, 1f);
			animPlayer.Play(idleAnim);
		}

		public override void OnPickup(Player player)
		{
			player.Inventory.AddCoin();
			DLCAudioManager.Instance.PlaySound("coin_pickup");
			// The base call sets the collected flag, so later contacts in the same step do not
			// count this coin again.
			base.OnPickup(player);
		}
	}
}
