/*
 * Static script hooks for the shopkeeper boss fight, working through the current scene from
 * SceneManager. StartBossFight puts the scene into boss mode: it locks the doors, strips the
 * player's weapons, swaps the coin display for the boss coin display, starts the boss NPC and
 * plays boss music. StopBossFight undoes this, gives back the sword and mattock, re-enables the
 * boss trigger volume and locks the three boss weapon packs again. PerformFinalAttack is guarded
 * by a static flag. It stops the stopwatch, drives the time scale with an interpolator, fades to
 * white, shows the end game screen and then calls StopBossFight.
 */
using Microsoft.Xna.Framework;
using Core;
using DLCLib.Character;
using DLCLib.Audio;
using GameStateManagement;
using DLCLib.Screens;
using DLCLib.World;
using DLCLib.DLC;

namespace DLCLib.Scripts.LFOD
{
    public class BossFight
    {
        public static int NUM_COINS_REQUIRED = 200;
        /// <summary>
        /// Set to true by StartBossFight. It is static, so it lasts beyond one scene.
        /// </summary>
        public static bool StartedBossFightOnce = false;

        /// <summary>
        /// Blocks re-entry while the final attack sequence runs. The last timer callback clears it,
        /// so a later fight can trigger the sequence again.
        /// </summary>
        private static bool finalAttackTriggered;

        public static void StartBossFight()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

            scene.SetBossCamPosition(scene.LocatorManager.GetPosition("loc_bf_camera"));
            scene.IsBossMode = true;
            scene.CloseAllDoors();
            scene.SetAllDoorLocks(true);
            // Boss coins restart at zero on every start, and HandleCoinChanged below makes the
            // boss display show that 0.
            scene.Player.Inventory.BossCoins = 0;
            scene.Player.Inventory.HasSword = false;
            scene.Player.Inventory.HasMattock = false;
            scene.Player.Inventory.HasBossSword1 = false;
            scene.Player.Inventory.HasBossSword2 = false;
            scene.Player.Inventory.HasBossSword3 = false;
            // Called after the inventory changes so the player's animations match the weapons
            // removed above.
            scene.Player.RefreshAnimations();
            scene.HUDManager.CoinDisplay.Visible = false;
            scene.HUDManager.BossCoinDisplay.Visible = true;
            scene.HUDManager.BossCoinDisplay.HandleCoinChanged(scene.Player.Inventory.BossCoins);

            // The explicit cast throws InvalidCastException if the NPC with this name is not a
            // ShopkeepBossNPC.
            ShopkeepBossNPC shopkeepBoss = (ShopkeepBossNPC)scene.NPCManager.GetNPCByName("shopkeepboss");
            shopkeepBoss.StartFight();



            StartedBossFightOnce = true;


            Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Boss);
        }

        public static void StopBossFight()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

            scene.IsBossMode = false;
            scene.CloseAllDoors();
            // Stopping the fight closes and locks the doors too, the same as starting it.
            scene.SetAllDoorLocks(true);
            scene.ResetCamera();

            ShopkeepBossNPC shopkeepBoss = (ShopkeepBossNPC)scene.NPCManager.GetNPCByName("shopkeepboss");
            shopkeepBoss.StopFight();





            scene.HUDManager.CoinDisplay.Visible = true;
            scene.HUDManager.CoinDisplay.HandleCoinChanged(scene.Player.Inventory.Coins);

            scene.HUDManager.BossCoinDisplay.Visible = false;
            scene.Player.Inventory.HasSword = true;
            scene.Player.Inventory.HasMattock = true;
            scene.Player.Inventory.HasBossSword1 = false;
            scene.Player.Inventory.HasBossSword2 = false;
            scene.Player.Inventory.HasBossSword3 = false;
            scene.Player.AttachedWeapon = null;
            // Runs after the attached weapon is cleared, and RefreshAnimations comes after it so
            // the animations reflect the final inventory.
            GrooveNPC.GiveMattock(false);
            scene.Player.RefreshAnimations();


            // The trigger volume is re-enabled only if one is registered.
            if (TriggerUtil.BossTriggerVolume != null)
            {
                TriggerUtil.BossTriggerVolume.Enabled = true;
            }


            Singleton<DLCManager>.Instance.SetPackState("bossweapon1", DLCPackStateEnum.Locked);
            Singleton<DLCManager>.Instance.SetPackState("bossweapon2", DLCPackStateEnum.Locked);
            Singleton<DLCManager>.Instance.SetPackState("bossweapon3", DLCPackStateEnum.Locked);

        }

        public static void OpenBossDLCStore()
        {
            DLCScreenManager.Instance.AddScreen(new StoreScreen(true));
        }



        /// <summary>
        /// Removes only the three boss swords and the attached weapon. HasSword and HasMattock are
        /// left as they are.
        /// </summary>
        public static void RemovePlayerWeapons()
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword1 = false;
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword2 = false;
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword3 = false;
            Singleton<SceneManager>.Instance.CurrentScene.Player.AttachedWeapon = null;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
        }

        public static void PerformFinalAttack()
        {
            if (!finalAttackTriggered)
            {
                finalAttackTriggered = true;

                Singleton<MusicPlayer>.Instance.PauseMusic();

                // Stopping here freezes the run time shown on the stopwatch at the moment of the
                // final attack.
                StopwatchComponent.Instance.Stop();

                Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
                scene.IsPauseAllowed = false;

                // The step callback writes each interpolated value into scene.TimeScale, and the
                // end callback does nothing.
                scene.Interpolators.Create(0.25f, 0.1f, 0.5f, step => scene.TimeScale = step.Value, end =>
                    {

                    });




                float fadeOutTime = 0.5f;

                float wait = 0.15f;
                // Two nested timers: after 0.15 the fade to white starts, and fadeOutTime later
                // the end screen is added. That makes 0.65 in total as configured.
                scene.Timers.Create(wait, false, (fadeOut) =>
                {
                    scene.EffectsManager.FadeScreen(Color.Transparent, Color.White, fadeOutTime);

                    scene.Timers.Create(fadeOutTime, false, (complete) =>
                       {
                           DLCScreenManager.Instance.AddScreen(new EndGameScreen(), DLCScreenManager.Instance.GetControllingPlayer());

                           // The time scale goes back to normal before StopBossFight, undoing the
                           // interpolator above.
                           scene.TimeScale = 1.0f;


                           finalAttackTriggered = false;

                           StopBossFight();
                       });

                });
            }
        }
    }
}
