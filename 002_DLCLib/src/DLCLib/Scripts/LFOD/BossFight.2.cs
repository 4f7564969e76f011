/*
 * Runs the shop-boss encounter through static calls on the scene that is current when each is
 * called. StartBossFight puts the scene into boss mode, takes all normal and boss weapons from the
 * player and swaps the HUD to the boss-coin counter. StopBossFight reverses the HUD and weapon
 * changes, re-enables the boss trigger volume and relocks the three boss-weapon packs.
 * PerformFinalAttack plays a slow-motion, fade-to-white finish and then calls StopBossFight
 * itself, so callers must not stop the fight again after it.
 */
using Core;
using DLCLib.Audio;
using DLCLib.Character;
using HUD;
using DLCLib.DLC;
using DLCLib.Screens;
using GameStateManagement;

namespace DLCLib.Scripts.LFOD
{
    public class BossFight
    {
        /// <summary>
        /// Guards PerformFinalAttack against re-entry. It is set when the sequence starts and
        /// cleared only in its last timer callback, so calls during the 0.15 s slowdown and the 0.5
        /// s fade are ignored.
        /// </summary>
        static bool finalAttackTriggered = false;

        public static int NUM_COINS_REQUIRED = 200;
        /// <summary>
        /// Set by StartBossFight and never cleared in this class.
        /// </summary>
        public static bool StartedBossFightOnce = false;

        public static void StartBossFight()
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;

            scene.SetBossCamPosition(scene.LocatorManager.GetPosition("loc_bf_camera"));
            scene.IsBossMode = true;
            scene.CloseAllDoors();
            // Doors stay closed and locked while boss mode is on. StopBossFight repeats these same
            // two calls, so they are also left locked after the fight.
            scene.SetAllDoorLocks(true);

            scene.Player.Inventory.BossCoins = 0;
            scene.Player.Inventory.HasSword = false;
            scene.Player.Inventory.HasMattock = false;
            scene.Player.Inventory.HasBossSword1 = false;
            scene.Player.Inventory.HasBossSword2 = false;
            scene.Player.Inventory.HasBossSword3 = false;
            // Called after the inventory changes so the player's animation set matches the weapons
            // now held.
            scene.Player.RefreshAnimations();

            scene.HUDManager.CoinDisplay.Visible = false;
            scene.HUDManager.BossCoinDisplay.Visible = true;
            // Pushes the freshly zeroed count, so the boss counter does not keep a value from an
            // earlier fight.
            scene.HUDManager.BossCoinDisplay.HandleCoinChanged(scene.Player.Inventory.BossCoins);

            // The direct cast throws if the NPC under this name is not a ShopkeepBossNPC. A null
            // lookup fails on the next call instead.
            ShopkeepBossNPC shopboss = (ShopkeepBossNPC)scene.NPCManager.GetNPCByName("shopkeepboss");
            shopboss.StartFight();

            StartedBossFightOnce = true;

            Core.Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Boss);
        }

        public static void StopBossFight()
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;

            scene.IsBossMode = false;
            scene.CloseAllDoors();
            scene.SetAllDoorLocks(true);
            scene.ResetCamera();

            ShopkeepBossNPC shopboss = (ShopkeepBossNPC)scene.NPCManager.GetNPCByName("shopkeepboss");
            shopboss.StopFight();

            scene.HUDManager.CoinDisplay.Visible = true;
            scene.HUDManager.CoinDisplay.HandleCoinChanged(scene.Player.Inventory.Coins);
            scene.HUDManager.BossCoinDisplay.Visible = false;

            // Gives back the normal sword and mattock while clearing all three boss swords and the
            // attached weapon.
            scene.Player.Inventory.HasSword = true;
            scene.Player.Inventory.HasMattock = true;
            scene.Player.Inventory.HasBossSword1 = false;
            scene.Player.Inventory.HasBossSword2 = false;
            scene.Player.Inventory.HasBossSword3 = false;
            scene.Player.AttachedWeapon = null;
            GrooveNPC.GiveMattock(false);
            scene.Player.RefreshAnimations();

            // The trigger volume may be null, so it is re-enabled only when it exists.
            if (World.TriggerUtil.BossTriggerVolume != null)
            {
                World.TriggerUtil.BossTriggerVolume.Enabled = true;
            }

            // Sets all three boss-weapon packs back to Locked, so the next fight starts with none
            // of them unlocked.
            Core.Singleton<DLCManager>.Instance.SetPackState("bossweapon1", DLCPackStateEnum.Locked);
            Core.Singleton<DLCManager>.Instance.SetPackState("bossweapon2", DLCPackStateEnum.Locked);
            Core.Singleton<DLCManager>.Instance.SetPackState("bossweapon3", DLCPackStateEnum.Locked);
        }

        public static void OpenBossDLCStore()
        {
            StoreScreen weaponSelectScreen = new StoreScreen(true);
            DLCScreenManager.Instance.AddScreen(weaponSelectScreen);
        }

        public static void RemovePlayerWeapons()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword1 = false;
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword2 = false;
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword3 = false;
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.AttachedWeapon = null;
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
        }

        public static void PerformFinalAttack()
        {
            if (!finalAttackTriggered)
            {
                finalAttackTriggered = true;
                // Music is paused and the run timer is stopped at the moment of the final attack,
                // so the recorded time leaves out the slowdown and the fade.
                Core.Singleton<MusicPlayer>.Instance.PauseMusic();
                StopwatchComponent.Instance.Stop();

                Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;
                scene.IsPauseAllowed = false;
                // Drives scene.TimeScale from the interpolator's values to slow the game. The end
                // callback is empty because TimeScale is set back to 1 in the last timer instead.
                scene.Interpolators.Create(0.25f, 0.1f, 0.5f,
                    (step) =>
                    {
                        scene.TimeScale = step.Value;
                    },
                    (end) =>
                    {
                    }
                );

                float fadeOutTime = 0.5f;

                const float slowDownTime = 0.15f;
                // Nested timers chain the finish. After 0.15 s the screen fades from transparent
                // to white over fadeOutTime. 0.5 s after that, the end-game screen opens, the time
                // scale returns to 1, the guard clears and the fight is stopped.
                scene.Timers.Create(slowDownTime, false, (Timer fadeOut) =>
                {
                    scene.EffectsManager.FadeScreen(Microsoft.Xna.Framework.Color.Transparent, Microsoft.Xna.Framework.Color.White, fadeOutTime);

                    scene.Timers.Create(fadeOutTime, false, (Timer complete) =>
                    {
                        DLCScreenManager.Instance.AddScreen(new EndGameScreen(), DLCScreenManager.Instance.GetControllingPlayer());

                        scene.TimeScale = 1.0f;
                        finalAttackTriggered = false;

                        StopBossFight();
                    });
                });
            }
        }
    }
}
