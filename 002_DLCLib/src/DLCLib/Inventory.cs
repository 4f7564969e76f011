using System.Linq;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace DLCLib
{
    /// <summary>
    /// Holds the player's coin counts and item flags; every coin change goes through methods that
    /// raise CoinChanged or BossCoinChanged.
    /// </summary>
    public class Inventory
    {
        //event for when gold coins changes
        public event CoinChangedHandler CoinChanged;
        /// <summary>
        /// Raised with the new boss coin total after every boss coin change.
        /// </summary>
        public event CoinChangedHandler BossCoinChanged;

        #region PROPERTIES (SAVED TO DISK)

        public int Coins { get; set; }
        /// <summary>
        /// Only ever increases here; spending lowers Coins but leaves this total alone.
        /// </summary>
        public int TotalCoinsCollected { get; set; }
        public int BossCoins { get; set; }

        public bool HasSword { get; set; }
        public bool HasGun { get; set; }
        public bool HasDefeatedRandom { get; set; }
        public bool HasMattock { get; set; }
        public bool HasBindle { get; set; }
        public bool HasBossSword1 { get; set; }
        public bool HasBossSword2 { get; set; }
        public bool HasBossSword3 { get; set; }

        #endregion PROPERTIES

        public bool ArePostFXDesired = true;

        public Inventory()
        {
            
        }
        #region COIN HANDLING AND SHOP LOGIC

        /// <summary>
        /// adds a coin to this inventory and triggers the update function that will trigger an update of the GUI coin counter
        /// </summary>
        public void AddCoin()
        {
            // Both counters move together here, so TotalCoinsCollected is never below the coins
            // ever added through this method.
            this.Coins += 1;
            this.TotalCoinsCollected += 1;
            OnCoinChange();
        }

        /// <summary>
        /// triggers the CoinChanged event to update the GUI coin counter
        /// </summary>
        private void OnCoinChange()
        {
            // Nobody may be subscribed, so the event is checked for null before it is raised.
            if (CoinChanged != null)
            {
                CoinChanged(this.Coins);
            }
        }
        /// <summary>
        /// adds a boss coin
        /// </summary>
        public void AddBossCoin()
        {
            BossCoins++;
            OnBossCoinChange();
        }

        /// <summary>
        /// event for Boss Coin Update
        /// </summary>
        public void OnBossCoinChange()
        {
            if (BossCoinChanged != null)
            {
                BossCoinChanged(this.BossCoins);
            }
        }
        /// <summary>
        /// this method takes care of subtracting either the regular gold coins, OR the boss coins from the player's inventory.
        /// Returns True if this player-character can afford the product, FALSE if they can't.
        /// </summary>
        /// <param name="purchaseAmount"></param>
        /// <param name="useBossCoins"></param>
        /// <returns>TRUE if purchase went through, FALSE if not enough funds</returns>
        public bool MakePurchase(int purchaseAmount, bool useBossCoins)
        {
            bool purchaseMade = false;

            // The boss coin and gold coin branches are exclusive: a failed boss purchase never
            // falls back to gold coins. A zero amount always succeeds and still raises the event.
            if (useBossCoins && (this.BossCoins >= purchaseAmount))
            {
                this.BossCoins -= purchaseAmount;
                purchaseMade = true;
                OnBossCoinChange();
            }
            else if (!useBossCoins && (this.Coins >= purchaseAmount))
            {
                this.Coins -= purchaseAmount;
                purchaseMade = true;
                OnCoinChange();
            }
            // On failure no balance changes and no event fires.
            return purchaseMade;
        }



        #endregion COIN HANDLING
    }
   
}
