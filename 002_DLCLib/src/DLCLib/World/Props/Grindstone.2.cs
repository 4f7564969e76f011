/*
 * Runs a grindstone that the player mashes to earn the sword, reporting progress to listeners and
 * the HUD. Enable arms it, and Activate then advances grindCount on each press, spins the wheel,
 * throws sparks and raises ProgressChanged until the count reaches MAX_GRIND_COUNT, when the sword
 * is granted. While the player touches the prop, OnCollision shows a callout and the grindstone
 * display. Two one-shot timers are restarted on each press or contact, so the idle animation and
 * the hidden display return only after a quiet second. LoadContent must run before Activate, since
 * both animations are created there.
 */
using System;
using System.IO;
using Core;
using DLCLib;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.Physics;
using DLCLib.Render;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace DLCLib.World.Props
{
    // User has to mash the action button X amount of times to progress on the grindstone and get the sword.
    public class Grindstone : Prop, IActivatable
    {
        protected static Vector2 SIZE = new Vector2(0.5f);
        /// <summary>
        /// Grinds needed for the sword, and also the denominator of the progress fraction sent to
        /// ProgressChanged.
        /// </summary>
        protected static int MAX_GRIND_COUNT = 10000;
		/// <summary>
		/// Count at which UnlockPack is called; Activate tests it with exact equality.
		/// </summary>
		protected static int GRINDS_BEFORE_UNLOCK = 10;

        #region Events

        /// <summary>
        /// Receives the clamped fraction grindCount / MAX_GRIND_COUNT, so 2500 grinds reports 0.25.
        /// </summary>
        public delegate void ProgressChangedHandler(float progress);
        public event ProgressChangedHandler ProgressChanged;

        #endregion

        #region Properties

        public bool IsComplete { get; protected set; }
        public bool IsEnabled { get { return isEnabled; } }

        #endregion

        protected Animation idleAnim;
        protected Animation spinAnim;

        protected int grindCount = 0;
        protected bool isEnabled;
        /// <summary>
        /// One-shot timer that returns the wheel to idleAnim; it is null when none is pending.
        /// </summary>
        protected Timer idleTimer;

        /// <summary>
        /// One-shot timer that hides the grindstone display; it is null when none is pending.
        /// </summary>
        protected Timer hideHUDTimer;

        public Grindstone(Vector2 position)
            : base(position, SIZE)
        { }

        public override void LoadContent()
        {
            FacingRight = true;

            var sheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;

            idleAnim = new Animation(sheet.Texture, new List<Rectangle>
            {
                sheet.SourceRectangle("grindstone_0")
            }, 1f);

            // Spin frames play in the listed order, 0.1 seconds each.
            spinAnim = new Animation(sheet.Texture, new List<Rectangle>
            {
                sheet.SourceRectangle("grindstone_spin_0"),
                sheet.SourceRectangle("grindstone_spin_3"),
                sheet.SourceRectangle("grindstone_spin_1"),
                sheet.SourceRectangle("grindstone_spin_2")
            }, 0.1f);

            animPlayer.Play(idleAnim);
        }

        public void Enable()
        {
            isEnabled = true;

			// If the player already holds the sword, the stone starts complete, so Activate and
			// the collision callout do nothing more.
			if (Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword) {
				IsComplete = true;
			}
        }

        public bool Activate()
        {
            if (isEnabled && !IsComplete)
            {
				int sparkMultiplier = 1;

				//Boost grindstone progress if you own the pack
				if (Singleton<DLCManager>.Instance.IsPurchased("grindstone", false)) {
					// With the pack owned, each press adds a tenth of the maximum (1000), so ten
					// presses finish; Math.Min stops the count at MAX_GRIND_COUNT.
					grindCount = Math.Min(grindCount + MAX_GRIND_COUNT / 10, MAX_GRIND_COUNT);
					sparkMultiplier = 4;
				}
				else {
					// Without the pack, each press adds one, so finishing takes 10000 presses.
					grindCount++;
				}
                
				DLCAudioManager.Instance.PlaySound("grindstone");
                OnProgressChanged();
                Console.WriteLine("Grindstone activated! {0} grinds", grindCount);
                animPlayer.Play(spinAnim);

                // Cancelling the pending idle timer keeps the wheel spinning while presses keep
                // coming; it falls back to idle one second after the last press.
                if (idleTimer != null)
                {
                    idleTimer.Stop();
                    idleTimer = null;
                }

                idleTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(1f, false, (stopStone) =>
                    {
                        animPlayer.Play(idleAnim);
                        idleTimer = null;
                    }
                );
                // One burst of sparks per press, or four with the pack owned.
                for(int i = 0; i < sparkMultiplier; i++)
                {
                    Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSparks(
                        physicsObject.AABB.TopCenter, 
                        Vector2.Zero,
                        Units.MetersPerPixel);
                }
				// The unlock fires only on the press that lands exactly on ten, and because of the
				// else, that press cannot also complete the stone.
				if (grindCount == GRINDS_BEFORE_UNLOCK) {
					Singleton<DLCManager>.Instance.UnlockPack("grindstone");
				}
				else if (grindCount >= MAX_GRIND_COUNT)
                {
                    // Completion is set before the sword is granted, so later presses take the
                    // rejected branch.
                    IsComplete = true;
                    GrantSword();

					//Be nice to people who didn't buy the dlc
					if (!Singleton<DLCManager>.Instance.IsPurchased("grindstone", false)) {
						var quote = new GameStateManagement.MessageBoxScreen("Some things in life are worth doing the hard way. This probably wasn't one of them.\n\nI salute your effort.\n- Dana");
						quote.SetInputs(null, new Screens.MenuInput(
							new List<Microsoft.Xna.Framework.Input.Buttons> { Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.B, Microsoft.Xna.Framework.Input.Buttons.Back },
							new List<Microsoft.Xna.Framework.Input.Keys> { Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter, Microsoft.Xna.Framework.Input.Keys.Escape },
							new List<DLCLib.Input.InputAction> { DLCLib.Input.InputAction.Jump },
							"Phooey",
							quote.OnAccept),
						null);
						DLCScreenManager.Instance.AddScreen(quote,DLCScreenManager.Instance.GetControllingPlayer());
					}
				}

                return true;
            }

            // Rejected presses return false after logging why.
            if (IsComplete)
            {
                Console.WriteLine("No more grinding, already have sword");
            }
            else 
            {
                Console.WriteLine("Not enabled, see blacksmith");
            }

            return false;
        }

        protected void OnProgressChanged()
        {
            if (ProgressChanged != null)
            {
                // The float casts avoid integer division; without them every count below the
                // maximum would report 0.
                ProgressChanged(MathHelper.Clamp((float)grindCount / (float)MAX_GRIND_COUNT, 0, 1));
            }
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            // This runs on each collision with the player while the stone is usable, and the
            // callout sits 1.5 units above the prop.
            if (isEnabled && !IsComplete && objB.Entity is Player)
            {
                var calloutPosition = objA.Position - new Vector2(0, 1.5f);
                Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(calloutPosition, Microsoft.Xna.Framework.Input.Buttons.X, DLCLib.Input.InputAction.Action, "Use Grindstone");
                Singleton<SceneManager>.Instance.CurrentScene.HUDManager.GrindstoneDisplay.Visible = true;

                // Restarting the timer on each contact keeps the display up while touching; it
                // hides one second after contact stops.
                if (hideHUDTimer != null)
                {
                    hideHUDTimer.Stop();
                    hideHUDTimer = null;
                }

                hideHUDTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(1f, false, (hideGrindHUD) =>
                {
                    Singleton<SceneManager>.Instance.CurrentScene.HUDManager.GrindstoneDisplay.Visible = false;
                    hideHUDTimer = null;
                }
                );
            }

            return base.OnCollision(objA, objB);
        }

        private void GrantSword()
        {
            Console.WriteLine("Sword granted!");
            // Animations are refreshed after HasSword is set so the player's sprites reflect the
            // sword.
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
        }
    }
}
