/*
 * Static helpers that award named awardments through AwardmentManager.Instance, either at once or
 * after checking a condition. The checks read the current scene, the player's inventory or the
 * packs held by DLCManager, so they need a scene to be loaded. Callers decide when each check
 * runs.
 */
using System.Linq;
using Core;
using DLCLib;
using DLCLib.DLC;

namespace Awardments
{
    /// <summary>
    /// Awards the awardments that follow from game events. Names a campaign does not load are
    /// ignored by AwardmentManager.Award.
    /// </summary>
    public static class AwardmentUtil
    {
        /// <summary>
        /// Compared with TotalCoinsCollected using &gt;=, so exactly 100 coins collected is enough.
        /// </summary>
        public const int CoinCollectorCoins = 100;
        /// <summary>
        /// Applies to coins spent rather than held. For example, 130 collected with 25 still held
        /// gives 105 spent, which is enough.
        /// </summary>
        public const int BigSpenderCoins = 100;

        public static void AwardFinishedGameAwardment()
        {
            AwardmentManager.Instance.Award("finishedgame");
        }

        public static void AwardFavoriteAwardment()
        {
            AwardmentManager.Instance.Award("favorite");
        }

        public static void AwardDLCManAwardment()
        {
            AwardmentManager.Instance.Award("dlcman");
        }

        public static void AwardDiedInPitAwardment()
        {
            AwardmentManager.Instance.Award("diedinpit");
        }

        public static void AwardStoryProgressAwardment()
        {
            AwardmentManager.Instance.Award("storyprogress");
        }

        /// <summary>
        /// Every sheep of the map killed.
        /// </summary>
        public static void CheckMurdererAwardment()
        {
            // An empty SheepList passes whether the sheep were killed or the map never had any.
            if (Singleton<SceneManager>.Instance.CurrentScene.SheepList.Count == 0)
            {
                AwardmentManager.Instance.Award("murderer");
            }
        }

        /// <summary>
        /// Every pack but the boss packs purchased.
        /// </summary>
        public static void CheckStandardDLCPurchasedAwardment()
        {
            // A boss pack passes whatever its state. All also returns true when there are no
            // packs.
            if (Singleton<DLCManager>.Instance.Packs.Values.All(pack => pack.Data.IsBossDLC || pack.State == DLCPackStateEnum.Purchased))
            {
                AwardmentManager.Instance.Award("standarddlc");
            }
        }

        public static void CheckAllDLCPurchasedAwardment()
        {
            // Unlike the standard check, boss packs must be purchased too.
            if (Singleton<DLCManager>.Instance.Packs.Values.All(pack => pack.State == DLCPackStateEnum.Purchased))
            {
                AwardmentManager.Instance.Award("alldlc");
            }
        }

        /// <summary>
        /// Every pack found, that is unlocked or purchased.
        /// </summary>
        public static void CheckAllDLCFoundAwardment()
        {
            // Locked is the only state that fails this check.
            if (Singleton<DLCManager>.Instance.Packs.Values.All(pack => pack.State != DLCPackStateEnum.Locked))
            {
                AwardmentManager.Instance.Award("alldlcfound");
            }
        }

        /// <summary>
        /// Coins spent are the coins collected less the coins held.
        /// </summary>
        public static void CheckBigSpenderAwardment()
        {
            Inventory inventory = Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory;
            // If TotalCoinsCollected and Coins are equal, nothing has been spent, and the
            // difference is 0.
            if (inventory.TotalCoinsCollected - inventory.Coins >= BigSpenderCoins)
            {
                AwardmentManager.Instance.Award("bigspender");
            }
        }

        public static void CheckCoinCollectorAwardment()
        {
            if (Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.TotalCoinsCollected >= CoinCollectorCoins)
            {
                AwardmentManager.Instance.Award("coincollector");
            }
        }

        public static void CheckAllCoinsAwardment()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            // Uses the map's TotalCoins as the target, so collecting exactly that many qualifies.
            if (scene.Player.Inventory.TotalCoinsCollected >= scene.Map.TotalCoins)
            {
                AwardmentManager.Instance.Award("allcoins");
            }
        }
    }
}
