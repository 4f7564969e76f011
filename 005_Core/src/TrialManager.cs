using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Core
{
    /// <summary>
    /// Keeps track of whether the game is running in trial mode.
    /// </summary>
    public class TrialManager : Singleton<TrialManager>, IGameComponent, IUpdateable
    {
        protected bool isTrial;
        protected bool enabled;
        protected int updateOrder;

        /// <summary>
        /// Set by the start-up code. The trial state always comes from Guide.IsTrialMode, so this
        /// never turns the trial on or off.
        /// </summary>
        public static bool SimulateTrialOnWindows { get; set; }

        /// <summary>
        /// A delegate which is invoked whenever the player
        /// switches from trial mode to full mode.
        /// </summary>
        public event TrialModeDisabledHandler TrialModeDisabled;

        /// <summary>
        /// Indicates whether the game is currently running in trial mode.
        /// Switching from trial to full mode raises TrialModeDisabled.
        /// </summary>
        public bool IsTrial
        {
            get { return isTrial; }
            protected set
            {
                // The old value is captured first, so the event fires only on a trial-to-full
                // change. Repeated false readings never raise it again.
                bool wasTrial = isTrial;
                isTrial = value;

                if (!isTrial)
                {
                    if (wasTrial)
                        if (TrialModeDisabled != null)
                            TrialModeDisabled();
                }
            }
        }

        /// <summary>
        /// Indicates whether the trial manager is enabled and checking for
        /// state changes.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Indicates the order in which this component is updated relative to
        /// other components in the GameComponentCollection.
        /// </summary>
        public int UpdateOrder
        {
            get { return updateOrder; }
            set
            {
                if (updateOrder != value)
                {
                    updateOrder = value;
                    if (UpdateOrderChanged != null)
                        UpdateOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fired when changes to the Enabled property occur.
        /// </summary>
        public event EventHandler<EventArgs> EnabledChanged;

        /// <summary>
        /// Fired when changes to the UpdateOrder property occur.
        /// </summary>
        public event EventHandler<EventArgs> UpdateOrderChanged;

        /// <summary>
        /// Constructor. Automatically assumes we are in trial mode to ensure
        /// we catch the very first time the user puts us in non-trial mode.
        /// </summary>
        public TrialManager()
        {
            // Starting as trial means the first Update that reads full mode raises
            // TrialModeDisabled. A game that was never a trial raises it once, on its first
            // update.
            isTrial = true;
        }

        /// <summary>
        /// Called each frame to check the status of trial mode.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public void Update(GameTime gameTime)
        {
            // Polled every frame. The game calls Update only while Enabled is true, so nothing is
            // detected before Initialize.
            IsTrial = Guide.IsTrialMode;
        }

        /// <summary>
        /// Initializes the trial manager.
        /// </summary>
        public void Initialize()
        {
            // Turns checking on and raises EnabledChanged, since enabled starts false.
            Enabled = true;
        }

        /// <summary>
        /// Opens the marketplace UI for the given player, allowing them
        /// to upgrade from trial to full mode.
        /// </summary>
        public void ShowMarketPlace(PlayerIndex player)
        {
            // Any failure from the Guide is swallowed. The purchase prompt or message simply does
            // not appear.
            try
            {
                // Guide calls throw while the Guide is already open, so the request is dropped in
                // that case.
                if (!Guide.IsVisible)
                {
                    //Make sure the player is signed in and has permission to upgrade
                    if (CanBuyGame(player))
                    {
                        Guide.ShowMarketplace(player);
                    }
                    else
                    {
                        //Either the user isn't signed in,
                        //or they don't have permission to buy content.
                        Guide.BeginShowMessageBox(
                            "Sorry",
                            "You need to be signed in with purchasing privileges to buy this game.",
                            new string[] { "Okay" },
                            0,
                            MessageBoxIcon.Alert,
                            null,
                            null);
                    }
                }
            }
            catch (System.Exception)
            {
                //Sometimes something bad happens trying to show the Purchase Screen
            }
        }

        /// <summary>
        /// Helper method to determine whether the player has the appropriate permissions to buy the full game.
        /// The reason we don't just check the gamer's IsSignedInToLive property is because he might not have
        /// permission, according to parental controls, which we want to take into account.
        /// </summary>
        protected bool CanBuyGame(PlayerIndex player)
        {
            // Null when nobody is signed in on that controller.
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if    (gamer == null)
                return false;

            // All three must hold: signed in, on Live, and allowed to purchase by parental
            // controls.
            if (!gamer.IsSignedInToLive)
                return false;

            return gamer.Privileges.AllowPurchaseContent;
        }
    }
}
