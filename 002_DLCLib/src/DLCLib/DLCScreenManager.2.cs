/*
 * Extends the generic screen manager with this game's fonts, sprite sheets, screen stack queries
 * and the new-game transition. It reads and edits the inherited protected screens list, where the
 * last element is the topmost screen. Because of that, every On-Top check looks at the end of the
 * list.
 */
using System.Diagnostics;
using System.IO;
using Core;
using DLCLib.Input;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SpriteSheetRuntime;

namespace DLCLib
{
    public class DLCScreenManager : ScreenManager
    {
        /// <summary>
        /// Casts the base class's static Instance, which the base constructor sets to the newest
        /// manager; if that object is not a DLCScreenManager, the cast throws InvalidCastException.
        /// </summary>
        public static DLCScreenManager Instance
        {
            get { return (DLCScreenManager)ScreenManager.Instance; }
        }

        public SpriteFont FontLarge { get; protected set; }
        public SpriteFont FontHuge { get; protected set; }
        public SpriteSheet SkySpriteSheet { get; protected set; }

        public Stopwatch Stopwatch { get; protected set; }

        public DLCScreenManager( Game game ) : base( game )
        {
            Stopwatch = new Stopwatch();
            Stopwatch.Start();
        }

        protected override void LoadContent()
        {
            // The base call runs first. It creates the sprite batch and blank texture and loads
            // content for any screens already on the stack, all before these sheets and fonts are
            // assigned.
            base.LoadContent();
            SpriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>( Path.Combine( "texture", "ScreenSpriteSheet" ) );
            FontLarge = Singleton<DLCContentManager>.Instance.Load<SpriteFont>( Path.Combine( "font", "screenFontHeader" ) );
            FontHuge = Singleton<DLCContentManager>.Instance.Load<SpriteFont>( Path.Combine( "font", "screenFontTitle" ) );                        
            SkySpriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>( Path.Combine( "texture", "skySpriteSheet" ) );
        }
        
        internal void StartNewGame()
        {
            //remove credits screen if you load a new game
            for (int i = 0; i < screens.Count; i++)
            {
                GameScreen screen = screens[i];
                if (screen is CreditsScreen) 
                { 
                    screens[i].ExitScreen();
                    break;
                }
            }

            //first get rid of any other game screens
            int gameplayScreenTofindPos = 0;
            for (int i = 0; i < screens.Count; i++)
            {
                GameScreen screen = screens[i];
                if (screen is DLCGameplayScreen)
                {
                    screens[i].ExitScreen();
                    // The exited screen's index is kept so the new gameplay screen is inserted
                    // where the old one sat. If none is found, the index stays 0 and the new
                    // screen goes to the bottom of the stack.
                    gameplayScreenTofindPos = i;
                    break;
                }
            }

            // The controlling player is read from the current top screen before the insertion, so
            // whatever screen is on top passes its player to the new game.
            Instance.AddScreen(new DLCGameplayScreen(), GetControllingPlayer(), gameplayScreenTofindPos);
            Singleton<SceneManager>.Instance.CurrentScene.SetCamera( Singleton<SceneManager>.Instance.CurrentScene.PauseCamera );
        }

        /// <summary>
        /// Like the other On-Top checks, this assumes a non-empty stack; with no screens the index
        /// is -1 and the list indexer throws.
        /// </summary>
        public bool IsGameplayScreenOnTop()
        {
            return ( screens[ screens.Count - 1 ] is DLCGameplayScreen );
        }

        internal bool IsDialogScreenOnTop()
        {
            return ( screens[ screens.Count - 1 ] is DialogPopup );
        }
        
        internal bool IsEndGameScreenOnTop()
        {
            return ( screens[ screens.Count - 1 ] is EndGameScreen);
        } 
        
        public bool IsStoreScreenOnTop()
        {
            return ( screens[ screens.Count - 1 ] is StoreScreen );
        }

        public bool IsReconnectingScreenOnTop()
        {
            return ( screens[ screens.Count - 1 ] is ReconnectingScreen );
        }


        /// <summary>
        /// Exits at most one credits screen, the lowest in the stack, and does nothing when none is
        /// present.
        /// </summary>
        public void RemoveCreditsScreen()
        {
            //remove credits screen if you load a new game
            for (int i = 0; i < screens.Count; i++)
            {
                GameScreen screen = screens[i];
                if (screen is CreditsScreen) 
                { 
                    screens[i].ExitScreen();
                    return;
                }
            }

        }
        
        /// <summary>
        /// Determines if the top level screen is any of the menu screens.
        /// </summary>
        /// <returns>True if any screen in the menu system is on top</returns>
        public bool IsMenuScreenOnTop()
        {
            // Also counts as a menu when an OptionsScreen sits second from the top, whatever is
            // above it; for example, [PressStartScreen, OptionsScreen, DialogPopup] returns true.
            // The Count check guards only this lookup, not the top-screen index.
            bool isOptionsAbovePressStart = screens.Count > 1 && screens[ screens.Count - 2 ] is OptionsScreen;
            return ( screens[ screens.Count - 1 ] is MainMenuScreen ||
                     screens[ screens.Count - 1 ] is OptionsScreen ||
                     screens[ screens.Count - 1 ] is AwardmentScreen ||
                     screens[ screens.Count - 1 ] is ViewXboxControlsMenuScreen ||
                     screens[ screens.Count - 1 ] is CreditsScreen ||
                     screens[ screens.Count - 1 ] is PressStartScreen ||
                     isOptionsAbovePressStart );
        }
    }
}
