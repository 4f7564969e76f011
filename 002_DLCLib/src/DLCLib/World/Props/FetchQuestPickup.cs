/*
 * A collectible shown as a box of supplies. On pickup it plays a sound, runs the base pickup
 * handling, presents the item to the player, marks the HUD objectives complete, and adds
 * FetchNPC.FETCH_COLLECTED_STR to the scene's event list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Render;
using Core;
using DLCLib.Physics;
using DLCLib.Render;

/// <summary>
/// A GoldCoin, but for DubConPools's fetchquest.
/// </summary>
namespace DLCLib.World.Props
{
    public class FetchQuestPickup : Collectible
    {
        /// <summary>
        /// The size is a square half unit, and unlike CheckpointProp the position is passed to the
        /// base unchanged.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(0.5f);

        public FetchQuestPickup(Vector2 position)
            : base(position, SIZE)
        {

        }

        public override void LoadContent()
        {
            SpriteSheetRuntime.SpriteSheet ss = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            this.idleAnim = new Animation(ss.Texture, new List<Rectangle>()
            {
                ss.SourceRectangle("box_of_supplies")
            }, 0.1f);

            this.animPlayer.Play(idleAnim);
        }

        public override void OnPickup(Player player)
        {
            DLCLib.Audio.DLCAudioManager.Instance.PlaySound("pickup_dlc");
            base.OnPickup(player);
            player.PerformZeldaItem("box_of_supplies", "Box of Various Supplies");
            Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.ObjectiveDisplay.MarkObjectivesComplete();
            Core.Singleton<SceneManager>.Instance.CurrentScene.EventList.Add(Character.FetchNPC.FETCH_COLLECTED_STR);
        }
    }
}
