/*
 * Shows scrolling credits read from the current campaign's credits.txt. LoadContent turns the file
 * into one stack of text and image entries, places its top at the back buffer height, just below
 * the visible area, and each Update that is allowed to scroll moves every entry up by a fixed
 * step. Once the stack has passed 400 pixels above the top, the screen exits. HandleInput decides
 * each frame whether scrolling may run. As part of the ending the screen is a popup with no back
 * input; otherwise back buttons or keys leave it early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLCLib.Screens;
using Microsoft.Xna.Framework.Input;
using HUD;
using Microsoft.Xna.Framework;
using Core.Render;
using DLCLib;
using DLCLib.HUD;
using DLCLib.Campaigns;
using System.IO;
using DLCLib.Input;
using Core.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    public class CreditsScreen : DLCMenuScreen
    {
        /// <summary>
        /// Vertical padding given to every credit entry in the stack.
        /// </summary>
        protected static float VERT_PADDING = 22f;
        /// <summary>
        /// Pixels moved per Update call, not per second, so the scroll rate follows the update
        /// rate.
        /// </summary>
        protected static float SCROLL_SPEED = 2.25f;
        protected HUDStackContainer mainContainer;
        protected bool isPartOfEnding;
        /// <summary>
        /// Written by every HandleInput; it starts false, so nothing scrolls until input has been
        /// handled once.
        /// </summary>
        protected bool shouldScroll;
        /// <summary>
        /// True between a #mac and an #endmac line; content lines in that span are skipped.
        /// </summary>
        protected bool macOnly;
        /// <summary>
        /// Mirrors the Y of the stack's top: it starts at the back buffer height and drops by the
        /// same step as every entry.
        /// </summary>
        protected float scrollPos;
        /// <summary>
        /// Style for the following content lines; it starts at Header, the enum's first member, so
        /// lines before any tag are drawn as headers.
        /// </summary>
        protected CreditsScreen.StateEnum currentState;

        public CreditsScreen(bool isPartOfEnding)
        {
            this.StealsFocus = false;
            this.IsPopup = isPartOfEnding;
            this.isPartOfEnding = isPartOfEnding;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            if (isPartOfEnding)
            {
                EnableInput(null, null, null);
            }
            else
            {
                // Outside the ending, the listed buttons, keys and input actions are bound to
                // BackSelected under the label "Back".
                EnableInput(null, null, new MenuInput(new List<Buttons>
                {
                  Buttons.B,
                  Buttons.Back
                }, new List<Keys>
                {
                  Keys.Space,
                  Keys.Enter,
                  Keys.Escape
                }, new List<InputAction>
                {
                  InputAction.Action,
                  InputAction.Jump
                }, "Back", new Action<PlayerIndex>(BackSelected)));
            }
            mainContainer = new HUDStackContainer(new Vector2(800f, 300f), true);
            AddElement(mainContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomCenter,
                AllowOutsideSafeArea = true
            });
            // The file is read before StretchToFitContents, so the container grows to hold every
            // entry.
            ReadCreditsFile("credits.txt");
            mainContainer.StretchToFitContents();
            container.Layout();
            // Moves the stack's top down to the back buffer height; the Layout that follows places
            // the entries from that new position.
            mainContainer.SetPosition(new Vector2(mainContainer.Position.X, (float)Core.Singleton<RenderManager>.Instance.BackBufferHeight));
            mainContainer.Layout();
            scrollPos = (float)Core.Singleton<RenderManager>.Instance.BackBufferHeight;
        }

        protected override void OnSelectionChanged(bool changedByMouse, bool playSound)
        {
        }

        protected void AddCreditElement(HUDElement element)
        {
            mainContainer.AddElement(element, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true
            });
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            Exit();
        }

        protected void Exit()
        {
            this.ExitScreen(!isPartOfEnding);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            // Needs a controlling player; reading Value on a null PlayerIndex? throws.
            int index = (int)ControllingPlayer.Value;
            GamePadState gamePadState = input.CurrentGamePadStates[index];
            bool gamePadDisconnected = false;
            // Treated as disconnected when the pad reports not connected but the input state still
            // records it as connected.
            if (!gamePadState.IsConnected && input.GamePadWasConnected[index])
                gamePadDisconnected = true;
            bool altHeldOrGuideVisible = false;
            if (input.CurrentKeyboardState.IsKeyDown(Keys.LeftAlt) || input.CurrentKeyboardState.IsKeyDown(Keys.RightAlt))
            {
                altHeldOrGuideVisible = true;
            }
            if (Guide.IsVisible)
            {
                altHeldOrGuideVisible = true;
            }
            // Scrolling pauses while the pad is disconnected, Alt is held, the Guide is open or
            // the game window is inactive, and resumes on the first frame where none of these
            // holds.
            if (gamePadDisconnected || altHeldOrGuideVisible || !this.ScreenManager.Game.IsActive)
            {
                shouldScroll = false;
            }
            else
            {
                shouldScroll = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (!shouldScroll)
                return;

            // scrollPos and every entry move by the same step, so scrollPos keeps tracking the
            // stack's top.
            scrollPos -= SCROLL_SPEED;
            foreach (HUDElement element in mainContainer.Elements)
            {
                element.SetPosition(new Vector2(element.Position.X, element.Position.Y - SCROLL_SPEED));
            }
            // Example: a 2000-pixel stack starting at a 720-pixel back buffer height exits once
            // scrollPos reaches -2400, after (720 + 2400) / 2.25 ≈ 1387 updates.
            if (scrollPos <= -400.0f - mainContainer.Size.Y)
            {
                Exit();          
            }

        }

        public override void Draw(GameTime gameTime)
        {
            // Draws the credit entries directly with its own point-clamp batch instead of through
            // the base class.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            foreach (HUDElement element in mainContainer.Elements)
            {
                // Skips entries that lie wholly above Y = 0 or begin below the fixed cutoff Y =
                // 1280.
                if ((element.Position.Y <= 1280f) && ((element.Position.Y + element.Size.Y) >= 0f))
                {
                    element.Draw(gameTime, ScreenManager.SpriteBatch);
                }
            }

            ScreenManager.SpriteBatch.End();


        }

        protected void ReadCreditsFile(string filename)
        {
            // Read from Content/campaigns/<campaign RootFolder>/data/<filename> beside the program,
            // whatever folder it was started from.
            string path = Path.Combine("Content", "campaigns");
            path = Path.Combine(path, Core.Singleton<CampaignManager>.Instance.Campaign.RootFolder);
            path = Path.Combine(path, "data");
            filename = Path.Combine(path, filename);
            using (StreamReader streamReader = new StreamReader(TitleContainer.OpenStream(filename)))
            {
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Tags are matched by prefix in this order, so #smallurl has to be tested
                    // before #small, which would also match it; any other line starting with "#"
                    // throws unless it starts with #endmac. Tag lines are read even inside a #mac
                    // span, so style changes there still apply.
                    if (line.StartsWith("#"))
                    {
                        if (line.StartsWith("#header"))
                        {
                            currentState = CreditsScreen.StateEnum.Header;
                        }
                        else if (line.StartsWith("#normal"))
                        {
                            currentState = CreditsScreen.StateEnum.Normal;
                        }
                        else if (line.StartsWith("#smallurl"))
                        {
                            currentState = CreditsScreen.StateEnum.SmallURL;
                        }
                        else if (line.StartsWith("#small"))
                        {
                            currentState = CreditsScreen.StateEnum.Small;
                        }
                        else if (line.StartsWith("#image"))
                        {
                            currentState = CreditsScreen.StateEnum.Image;
                        }
                        else if (line.StartsWith("#url"))
                        {
                            currentState = CreditsScreen.StateEnum.URL;
                        }
                        else if (line.StartsWith("#mac"))
                        {
                            macOnly = true;
                        }
                        else
                        {
                            if (!line.StartsWith("#endmac"))
                                throw new Exception("Unrecognized control tag");
                            macOnly = false;
                        }
                    }
                    else if (!macOnly)
                    {
                        // A whitespace-only line adds a blank row no matter which style is
                        // current.
                        if (line.Trim().Equals(string.Empty))
                        {
                            AddBlankLine();
                        }
                        else
                        {
                            // Each non-blank content line becomes exactly one entry in the current
                            // style.
                            switch (currentState)
                            {
                                case CreditsScreen.StateEnum.Header:
                                    AddHeader(line);
                                    break;
                                case CreditsScreen.StateEnum.Normal:
                                    AddNormal(line);
                                    break;
                                case CreditsScreen.StateEnum.Small:
                                    AddSmall(line);
                                    break;
                                case CreditsScreen.StateEnum.Image:
                                    AddImage(line);
                                    break;
                                case CreditsScreen.StateEnum.URL:
                                    AddURL(line);
                                    break;
                                case CreditsScreen.StateEnum.SmallURL:
                                    AddSmallURL(line);
                                    break;
                            }
                        }
                    }
                }
            }
            mainContainer.Layout();
        }

        /// <summary>
        /// Regular HUD font with an orange tint and a black shadow.
        /// </summary>
        private void AddURL(string line)
        {
            HUDText creditText = HUDUtil.CreateText(Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.Font, line.Length);
            creditText.AffectedByCanadian = false;
            creditText.Append(line);
            creditText.Tint = Color.Orange;
            creditText.TextDropShadowColor = Color.Black;
            AddCreditElement(creditText);
        }

        /// <summary>
        /// Same font, tint and shadow as AddURL.
        /// </summary>
        private void AddSmallURL(string line)
        {
            HUDText creditText = HUDUtil.CreateText(Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.Font, line.Length);
            creditText.AffectedByCanadian = false;
            creditText.Append(line);
            creditText.Tint = Color.Orange;
            creditText.TextDropShadowColor = Color.Black;
            AddCreditElement(creditText);
        }

        private void AddImage(string line)
        {
            // The line is a sprite name in the screen manager's sheet; the icon is sized to its
            // source rectangle, so the image is drawn at 1:1.
            Rectangle sourceRectangle = DLCScreenManager.Instance.SpriteSheet.SourceRectangle(line);
            HUDIcon hudIcon = new HUDIcon(new Vector2(sourceRectangle.Width, sourceRectangle.Height));
            hudIcon.Texture = DLCScreenManager.Instance.SpriteSheet.Texture;
            hudIcon.SourceRectangle = sourceRectangle;
            AddCreditElement(hudIcon);
        }

        /// <summary>
        /// Regular HUD font in white with a black shadow, the same as AddNormal.
        /// </summary>
        private void AddSmall(string line)
        {
            HUDText creditText = HUDUtil.CreateText(Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.Font, line.Length);
            creditText.AffectedByCanadian = false;
            creditText.Append(line);
            creditText.Tint = Color.White;
            creditText.TextDropShadowColor = Color.Black;
            AddCreditElement(creditText);
        }

        private void AddNormal(string line)
        {
            HUDText creditText = HUDUtil.CreateText(Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.Font, line.Length);
            creditText.AffectedByCanadian = false;
            creditText.Append(line);
            creditText.Tint = Color.White;
            creditText.TextDropShadowColor = Color.Black;
            AddCreditElement(creditText);
        }

        private void AddHeader(string line)
        {
            // Only headers use the HUD manager's large font.
            HUDText creditText = HUDUtil.CreateText(Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.LargeFont, line.Length);
            creditText.AffectedByCanadian = false;
            creditText.Append(line);
            creditText.Tint = Color.White;
            creditText.TextDropShadowColor = Color.Black;
            AddCreditElement(creditText);
        }

        private void AddBlankLine()
        {
            // Adds a Normal-style entry holding a single space, so it is padded and stacked like
            // any other line.
            AddNormal(" ");
        }

        /// <summary>
        /// Header is listed first, which makes it the default value of currentState.
        /// </summary>
        protected enum StateEnum
        {
            Header,
            Normal,
            Small,
            URL,
            SmallURL,
            Image,
        }
    }
}
