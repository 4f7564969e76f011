/*
 * Extends the screen stack with larger fonts, a sky sprite sheet and a running stopwatch, and adds
 * helpers that inspect or rearrange the stack. LoadContent runs the base loading first, then sets
 * SpriteSheet and loads the extra assets through the shared DLCContentManager. StartNewGame exits
 * any credits and gameplay screens and inserts a fresh gameplay screen where the old one sat. The
 * Is...OnTop queries look only at the last entry of the screens list, which is the topmost screen.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DLCLib;
using DLCLib.Screens;
using GameStateManagement;
using SpriteSheetRuntime;
using System.Diagnostics;
using DLCLib.Input;
using System.IO;
using Core;


#endregion

namespace DLCLib
{
    /// <summary>
    /// An extension of ScreenManager that provides additional initialized content including DLC screens.
    /// Also provides methods for starting new game and testing for the existence of menues.
    /// </summary>
    public class DLCScreenManager : ScreenManager
    {
        /// <summary>
        /// The base constructor stores every new manager in ScreenManager.Instance, so this cast
        /// works only if the last manager constructed is a DLCScreenManager; otherwise it throws
        /// InvalidCastException.
        /// </summary>
        public static new DLCScreenManager Instance { get { return (DLCScreenManager)ScreenManager.Instance; } }

        public SpriteFont FontLarge { get; protected set; }
        public SpriteFont FontHuge { get; protected set; }
        public SpriteSheet SkySpriteSheet { get; protected set; }
        public Stopwatch Stopwatch { get; protected set; }

        public DLCScreenManager(Game game)
            : base(game)
        {
            Stopwatch = new Stopwatch();
            // Started at construction and not stopped anywhere in this class, so Elapsed counts
            // time since the manager was created.
            Stopwatch.Start();

        }

        protected override void LoadContent()
        {
            // Base loading creates the shared SpriteBatch, the normal font and the blank texture,
            // and loads content for screens already on the stack.
            base.LoadContent();

            SpriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>(Path.Combine("texture", "ScreenSpriteSheet"));

            FontLarge = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "screenFontHeader"));
            FontHuge = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "screenFontTitle"));
            SkySpriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>(Path.Combine("texture", "skySpriteSheet"));
        }
        internal void StartNewGame()
        {

            int creditsIndex;
            for (creditsIndex = 0; creditsIndex < screens.Count; creditsIndex++)
            {
                if (screens[creditsIndex] is CreditsScreen)
                {
                    screens[creditsIndex].ExitScreen();
                    break;
                }
            }

            // Defaults to 0, so with no gameplay screen on the stack the new one is inserted at
            // the bottom. If one is found at index 2, inserting at 2 pushes the exiting screen up
            // to 3, so the new gameplay screen sits just below it.
            int gameplayIndex = 0;
            for (int i = 0; i<screens.Count; i++)
            {
                if (screens[i] is DLCGameplayScreen)
                {
                    screens[i].ExitScreen();
                    gameplayIndex = i;
                    break;
                }
            }

            // The controlling player is taken from the current top screen. The scene is then
            // switched to its pause camera.
            Instance.AddScreen(new DLCGameplayScreen(), GetControllingPlayer(), gameplayIndex);
            Singleton<SceneManager>.Instance.CurrentScene.SetCamera(Singleton<SceneManager>.Instance.CurrentScene.PauseCamera);
        }

        /// <summary>
        /// These top-of-stack checks all read screens[Count - 1], so they need at least one screen;
        /// on an empty stack the index throws ArgumentOutOfRangeException.
        /// </summary>
        public bool IsGameplayScreenOnTop()
        {
            return screens[screens.Count - 1] is DLCGameplayScreen;
        }

        internal bool IsDialogScreenOnTop()
        {
            return screens[screens.Count - 1] is DialogPopup;
        }

        internal bool IsEndGameScreenOnTop()
        {
            return screens[screens.Count - 1] is EndGameScreen;
        }

        public bool IsStoreScreenOnTop()
        {
            return screens[screens.Count - 1] is StoreScreen;
        }

        public bool IsReconnectingScreenOnTop()
        {
            return screens[screens.Count - 1] is ReconnectingScreen;
        }

        public void RemoveCreditsScreen()
        {
             // Scans from the bottom of the stack and exits only the first credits screen found.
             for (int creditsIndex = 0; creditsIndex < screens.Count; creditsIndex++)
             {
                 if (screens[creditsIndex] is CreditsScreen)
                 {
                     screens[creditsIndex].ExitScreen();
                     return;
                 }
             }
        }

        // Returns true if the menu screen is on top
        public bool IsMenuScreenOnTop()
        {
            // Also counts as a menu when an options screen is directly under the top screen,
            // whatever that top screen is. The Count > 1 guard protects only this second-from-top
            // read, not the checks below.
            bool isOptionsOnTop = screens.Count > 1 && screens[screens.Count - 2] is OptionsScreen;

            return (screens[screens.Count - 1] is MainMenuScreen ||
                    screens[screens.Count - 1] is OptionsScreen ||
                    screens[screens.Count - 1] is AwardmentScreen ||
                    screens[screens.Count - 1] is ViewXboxControlsMenuScreen ||
                    screens[screens.Count - 1] is CreditsScreen ||
                    screens[screens.Count - 1] is PressStartScreen ||
                    screens[screens.Count - 1] is GraphicsMenuScreen ||
                    screens[screens.Count - 1] is ControlsMenuScreen ||
                    screens[screens.Count - 1] is KeybindMenuScreen || isOptionsOnTop);
        }
    }
}
