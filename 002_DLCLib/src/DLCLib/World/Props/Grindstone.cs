/*
 * A grindstone prop that, once enabled, counts each player activation toward a maximum and reports
 * the count to listeners as a 0–1 fraction. Each activation plays a sound, spins the stone and
 * throws sparks. The tenth grind unlocks a DLC pack, and reaching the maximum grants the sword.
 * Enable must be called before Activate or the collision prompt does anything. While the player
 * touches the stone, a button callout and progress display are shown, and a one-second timer hides
 * the display again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.Physics;
using DLCLib.Render;
using DLCLib.Screens;
using SpriteSheetRuntime;
using Core;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Audio;

namespace DLCLib.World.Props
{
    public class Grindstone : Prop, IActivatable
    {
        #region Constants

        protected static Vector2 SIZE = new Vector2(0.5f);
        /// <summary>
        /// With the pack purchased each activation adds a tenth of this value (1000), so ten
        /// activations reach it. Without the pack it takes 10000 single activations.
        /// </summary>
        protected static int MAX_GRIND_COUNT = 10000;
        /// <summary>
        /// Compared with == in Activate, so the unlock fires only when the count lands exactly on
        /// 10. The purchased path steps 1000, 2000, … and never lands on 10.
        /// </summary>
        protected static int GRINDS_BEFORE_UNLOCK = 10;

        #endregion

        #region Properties

        public event ProgressChangedHandler ProgressChanged;

        public bool IsComplete { get; protected set; }
        public bool IsEnabled { get { return isEnabled; } }

        #endregion

        #region Fields

        protected Animation idleAnim;
        protected Animation spinAnim;
        protected int grindCount = 0;
        protected bool isEnabled = false;
        protected Timer idleTimer = null;
        protected Timer hideHUDTimer = null;

        #endregion

        #region Constructors

        public Grindstone(Vector2 position)
            : base(position, SIZE)
        {
        }

        #endregion

        #region Methods

        public override void LoadContent()
        {
            FacingRight = true;

            SpriteSheet sheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;
            idleAnim = new Animation(sheet.Texture, new List<Rectangle>() { sheet.SourceRectangle("grindstone_0") }, 1);
            spinAnim = new Animation(sheet.Texture, new List<Rectangle>() 
            { sheet.SourceRectangle("grindstone_spin_0"), sheet.SourceRectangle("grindstone_spin_3"), sheet.SourceRectangle("grindstone_spin_1"), sheet.SourceRectangle("grindstone_spin_2") }, 0.1f);
            animPlayer.Play(idleAnim);
        }

        public void Enable()
        {
            isEnabled = true;
            // If the player already owns the sword, the stone is marked complete at once, so
            // Activate and the collision prompt stay inactive.
            if (Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword == true)
            {
                IsComplete = true;
            }
        }


        /// <summary>
        /// Returns true only when a grind was counted, and false when the stone is disabled or
        /// already complete.
        /// </summary>
        public bool Activate()
        {
            if (isEnabled && !IsComplete)
            {
                int hits = 1;
                if (Singleton<DLCManager>.Instance.IsPurchased("grindstone", false))
                {
                    // Math.Min keeps the count at the cap. For example, 9000 + 1000 gives 10000,
                    // which grants the sword on this activation.
                    grindCount = Math.Min(grindCount + MAX_GRIND_COUNT/10, MAX_GRIND_COUNT); // 10% of grind count
                    hits = 4;   // 4x the spark
                }
                else
                {
                    grindCount++;
                }
                DLCAudioManager.Instance.PlaySound("grindstone");
                OnProgressChanged();
                Console.WriteLine("Grindstone activated! {0} grinds", grindCount);
                animPlayer.Play(spinAnim);
                // Stopping and replacing the previous timer restarts the one-second countdown, so
                // rapid activations keep the stone spinning until a full second passes without
                // one.
                if (idleTimer != null)
                {
                    idleTimer.Stop();
                    idleTimer = null;
                }
                idleTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(1.0f, false, stopStone => { animPlayer.Play(idleAnim); idleTimer = null; });
                for (int i = 0; i < hits; i++)
                    Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSparks(physicsObject.AABB.TopCenter, Vector2.Zero, Units.MetersPerPixel);


                // This is an else-if, so an activation that unlocks the pack does not also check
                // for the sword. With the cap at 10000 both cannot happen at once.
                if (grindCount == GRINDS_BEFORE_UNLOCK)
                {
                    Singleton<DLCManager>.Instance.UnlockPack("grindstone");
                }
                else if (grindCount >= MAX_GRIND_COUNT) // grant the sword
                {
                    IsComplete = true;
                    GrantSword();
                    // The message box appears only when the maximum was reached through single
                    // grinds without the pack.
                    if (!Singleton<DLCManager>.Instance.IsPurchased("grindstone", false))
                    {
                        MessageBoxScreen msg = new MessageBoxScreen("Some things in life are worth doing the hard way. This probably wasn't one of them.\n\nI salute your effort.\n- Sam");
                        msg.SetInputs(null, new MenuInput(
                            new List<Buttons>() { Buttons.A, Buttons.B, Buttons.Back },
                            new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                            new List<InputAction>() { InputAction.Jump },
                            "Phooey", msg.OnAccept), null);
                        DLCScreenManager.Instance.AddScreen(msg, DLCScreenManager.Instance.GetControllingPlayer());
                    }
                }
                return true;
            }
            else
            {
                // Both failure cases return false; the message only tells apart a finished stone
                // from one not yet enabled.
                if (IsComplete)
                    Console.WriteLine("No more grinding, already have sword");
                else
                    Console.WriteLine("Not enabled, see blacksmith");
                return false;
            }
        }

        protected void OnProgressChanged()
        {
            if (ProgressChanged != null)
            {
                // The fraction is clamped to 0–1. For example, 2500 grinds reports 0.25.
                ProgressChanged(MathHelper.Clamp((float)grindCount / (float)MAX_GRIND_COUNT, 0, 1));
            }
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            if (isEnabled && !IsComplete && objB.Entity is Player)
            {
                // The callout is placed 1.5 units above the stone's physics position.
                Vector2 pos = objA.Position - new Vector2(0, 1.5f);
                Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(pos,
                        Buttons.X, InputAction.Action, "Use Grindstone");
                Singleton<SceneManager>.Instance.CurrentScene.HUDManager.GrindstoneDisplay.Visible = true;
                // As in Activate, the hide timer is restarted on every collision, so the display
                // stays up while the player keeps touching the stone and hides about one second
                // after the last contact.
                if (hideHUDTimer != null)
                {
                    hideHUDTimer.Stop();
                    hideHUDTimer = null;
                }
                hideHUDTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(1.0f, false, hideGrindHUD => { 
                                        Singleton<SceneManager>.Instance.CurrentScene.HUDManager.GrindstoneDisplay.Visible = false; hideHUDTimer = null; });
            }
            // The base collision result is returned whether or not the prompt was shown.
            return base.OnCollision(objA, objB);
        }

        private void GrantSword()
        {
            Console.WriteLine("Sword granted!");
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword = true;
            // Animations are refreshed after the inventory change so the player's sprite set
            // matches the new sword state.
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
        }

        #endregion
    }
}
