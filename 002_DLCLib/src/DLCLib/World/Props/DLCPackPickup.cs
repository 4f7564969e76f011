using System;
using Microsoft.Xna.Framework;
using DLCLib.Character;
using DLCLib.Physics;
using Awardments;
using DLCLib.Render;
using System.Collections.Generic;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.HUD;
using Core;
using HUD;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A collectible that unlocks the named pack when touched, then raises Pickup.
	/// </summary>
	public class DLCPackPickup : Collectible
	{
		protected static Vector2 SIZE  = new Vector2(0.5f);

		protected string packName;

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="position">World Position</param>
		/// <param name="packName">the corresponding DLC pack</param>
		public DLCPackPickup(Vector2 position, string packName) : base(position, SIZE)
		{
			this.packName = packName;
		}

		#endregion

		#region Loading

		/// <summary>
		/// Load content for this entity
		/// </summary>
		/// 
		public override void LoadContent()
		{
			SpriteSheet spriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;

			//default right animation
			this.idleAnim = new Animation(spriteSheet.Texture,
			                              new List<Rectangle>(){
				spriteSheet.SourceRectangle("dlcpack_0"),
				spriteSheet.SourceRectangle("dlcpack_1"),
				spriteSheet.SourceRectangle("dlcpack_2"),
				spriteSheet.SourceRectangle("dlcpack_3"),
				spriteSheet.SourceRectangle("dlcpack_4"),
				spriteSheet.SourceRectangle("dlcpack_0"),
				spriteSheet.SourceRectangle("dlcpack_0"),
				spriteSheet.SourceRectangle("dlcpack_0"),
				spriteSheet.SourceRectangle("dlcpack_0")
			},
			0.1f);
			// Nine frames at 0.1s each: the pack animates for 0.5s, then rests on its first frame
			// for 0.4s, a 0.9s cycle.
			this.animPlayer.Play(this.idleAnim);

            this.FacingRight=true;
		}

		//override the default animation
		public void OverrideAnimation(Animation animation)
		{
			this.animPlayer.Play(animation);
		}
		#endregion

		/// <summary>
		/// An optional callback raised after the unlock. When it is null, nothing extra happens.
		/// </summary>
		public Action Pickup;

		// Called when the player touches this collectible item
		public override void OnPickup(Player player)
		{
			DLCAudioManager.Instance.PlaySound("pickup_dlc");
			
			// Unlock this DLC pack
			base.OnPickup(player);
			Singleton<DLCManager>.Instance.UnlockPack(this.packName);

            // This runs after UnlockPack, so the check already sees this pack as unlocked.
            AwardmentUtil.CheckAllDLCFoundAwardment(); //quick hack to make sure awardments track properly

            if (this.Pickup != null) this.Pickup();
		}
	}
}
