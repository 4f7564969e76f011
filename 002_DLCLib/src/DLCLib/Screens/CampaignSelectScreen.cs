/*
 * Builds two menu screens' visuals: one row of a leaderboard table, and a screen that lists the
 * available campaigns, lets the player pick one, and then loads it. LoadContent builds the
 * campaign entries into two parallel lists, one of campaign keys and one of menu entries, so a
 * selection index maps to a key. Update rebuilds the layout every frame so each entry's slide
 * offset follows the screen's transition position. Picking a campaign sets a flag, and Draw then
 * marks that one frame has been drawn. On the next Update the campaign and save data are loaded,
 * the gameplay and main-menu screens are pushed, and this screen exits.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using SpriteSheetRuntime;
using TiledLib;
using DLCLib.Campaigns;
using Core;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using DLCDataTypes;
using DLCLib.HUD;
using DLCLib.Save;
using Microsoft.Xna.Framework.Audio;
using DLCLib.Input;
using DLCLib.Audio;

namespace DLCLib.Screens
{
    /// <summary>
    /// One fixed-height row of the leaderboard. A header row shows the column titles in the
    /// selected colours, and a data row shows the rank, name, optional stats and time. Columns are
    /// stacked left to right in the order they are added to the container.
    /// </summary>
    public class LeaderboardEntry : HUDStackContainer
    {
        /// <summary>
        /// Row size when only rank, name and time are shown. The AnyPercent size is wider because
        /// that board adds three more columns.
        /// </summary>
        protected static Vector2 ONE_HUNDRED_SIZE = new Vector2(900, 30);
        protected static Vector2 ANY_PERCENT_SIZE = new Vector2(1150, 30);

        protected HUDText rankText;
        protected HUDText nameText;
        protected HUDText scoreText;
        protected HUDText coinsText;
        protected HUDText dlcPurchasedText;
        protected HUDText awardmentsText;
        protected LeaderboardScreen.LeaderboardTypeEnum leaderboardType;

        /// <summary>
        /// For data rows, name must be non-null because its Length is read. For header rows, rank,
        /// name and the numbers are ignored. lightColor lets callers alternate row backgrounds.
        /// GetSize is static because the base constructor needs the size before this body runs.
        /// </summary>
        public LeaderboardEntry(SpriteFont font, LeaderboardScreen.LeaderboardTypeEnum leaderboardType,  int rank, string name, int scoreInMS, int coins, int dlcPurchased, int awardments, bool lightColor, bool isHeaderRow) : base(GetSize(leaderboardType), false)
        {
            Vector2 size = GetSize(leaderboardType);

            HasBorder = false;
            BackgroundColor = lightColor ? ColorUtil.LeaderboardLightBackground : ColorUtil.LeaderboardDarkBackground;

            Color tint = ColorUtil.MenuEntryUnselectedTextColor;
            Color dropShadowColor = ColorUtil.MenuEntryUnselectedTextDropShadowColor;
            
            // Names longer than this many characters are cut. For example, a 40-character name
            // shows only its first 32.
            float cutoff = 32;

            Vector2 stringSizeRank;
            
            stringSizeRank = font.MeasureString( "W" );
            rankText = HUDUtil.CreateText(font, 8);
            rankText.Tint = tint;
            rankText.HasTextDropShadow = true;
            rankText.TextDropShadowColor = dropShadowColor;
            rankText.TextAlignment = HUDText.TextAlignmentEnum.Right;
            rankText.ClearString();
            // The header cell switches to the selected colours and centred text, so the title row
            // stands out from the right-aligned rank numbers below it.
            if( isHeaderRow )
            {
                rankText.Append( "Rank" );
                rankText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                rankText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                rankText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
                rankText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            }
            else
            {
                rankText.Append( string.Format( "{0}.", rank ) );
            }

            nameText = HUDUtil.CreateText(font, (int)cutoff);
            nameText.Tint = tint;
            nameText.HasTextDropShadow = true;
            nameText.TextDropShadowColor = dropShadowColor;
            nameText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            if (isHeaderRow)
            {
                nameText.Append( "Name" );
                nameText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                nameText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                nameText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
                nameText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            }
            else if (name.Length > cutoff)
            { 
                nameText.Append(name.Substring(0, (int)cutoff));                
            }
            else
            {
                nameText.Append( name );
            }

            coinsText = HUDUtil.CreateText(font, 5);
            coinsText.Tint = tint;
            coinsText.HasTextDropShadow = true;
            coinsText.TextDropShadowColor = dropShadowColor;
            coinsText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            if( isHeaderRow )
            {
                coinsText.Append( "Coins" );
                coinsText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                coinsText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                coinsText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
            }
            else
            {
                // Clamped so a coin count never needs more than three digits. For example, 1500
                // shows as 999 and -3 shows as 0.
                coins = (int)MathHelper.Clamp( coins, 0, 999 );
                coinsText.AppendLong( coins );
            }

            dlcPurchasedText = HUDUtil.CreateText(font, 3);
            dlcPurchasedText.Tint = tint;
            dlcPurchasedText.HasTextDropShadow = true;
            dlcPurchasedText.TextDropShadowColor = dropShadowColor;
            dlcPurchasedText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            if( isHeaderRow )
            {
                dlcPurchasedText.Append( "DLC" );
                dlcPurchasedText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                dlcPurchasedText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                dlcPurchasedText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
            }
            else
            {
                // Limited to two digits. Values above 99 show as 99.
                dlcPurchased = (int)MathHelper.Clamp( dlcPurchased, 0, 99 );
                dlcPurchasedText.AppendLong( dlcPurchased );
            }

            awardmentsText = HUDUtil.CreateText(font, 5);
            awardmentsText.Tint = tint;
            awardmentsText.HasTextDropShadow = true;
            awardmentsText.TextDropShadowColor = dropShadowColor;
            awardmentsText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            if( isHeaderRow )
            {
                awardmentsText.Append( "AWARD" );
                awardmentsText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                awardmentsText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                awardmentsText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
            }
            else
            {
                // Limited to two digits, the same as the DLC column.
                awardments = (int)MathHelper.Clamp( awardments, 0, 99 );
                awardmentsText.AppendLong( awardments );
            }

            // The time format "hh:mm:ss.fff" produces 12 characters, the same number passed here.
            scoreText = HUDUtil.CreateText(font, 12);
            scoreText.Tint = tint;
            scoreText.HasTextDropShadow = true;
            scoreText.TextDropShadowColor = dropShadowColor;
            scoreText.TextAlignment = HUDText.TextAlignmentEnum.Right;
            if (isHeaderRow )
            {
                scoreText.Append( "Time" );
                scoreText.Tint = ColorUtil.MenuEntrySelectedTextColor;
                scoreText.TextDropShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;
                scoreText.BackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
                scoreText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            }
            else
            {
                scoreText.Append( GetTimeString( scoreInMS ) );
            }

            AddElement(rankText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });
            AddElement(nameText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });
            // Coins, DLC and award columns appear only on the AnyPercent board. This matches the
            // wider size chosen by GetSize, and the other board goes straight from name to time.
            if (leaderboardType == LeaderboardScreen.LeaderboardTypeEnum.AnyPercent)
            {
                AddElement(coinsText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });
                AddElement(dlcPurchasedText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });
                AddElement(awardmentsText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });
            }
            AddElement(scoreText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15 });

            // Positions the added cells now, since the row is fully built in the constructor and
            // never re-laid out here.
            Layout();
        }

        protected static Vector2 GetSize(LeaderboardScreen.LeaderboardTypeEnum leaderboardType)
        {
            // Any type other than AnyPercent gets the narrower size.
            return (leaderboardType == LeaderboardScreen.LeaderboardTypeEnum.AnyPercent) ? ANY_PERCENT_SIZE : ONE_HUNDRED_SIZE;
        }

        /// <summary>
        /// Turns milliseconds into a clock string. For example, 3,723,456 ms gives 01:02:03.456.
        /// Runs longer than 24 hours in total return a fixed text instead of a time.
        /// </summary>
        protected string GetTimeString(int timeInMS)
        {
            TimeSpan totalTime = TimeSpan.FromMilliseconds(timeInMS);
            if (totalTime.TotalHours > 24)
            {
                return "Too slow!";
            }
            return totalTime.ToString(@"hh\:mm\:ss\.fff");
        }
    }


    public class CampaignSelectScreen : DLCMenuScreen
    {
        /// <summary>
        /// Vertical padding given to each campaign entry inside the stacked entry container.
        /// </summary>
        protected static float VERT_PADDING = 22;

        protected HUDText titleText;
        protected HUDContainer titleContainer;

        protected HUDStackContainer entryContainer;
        protected HUDText loadingText;
        protected HUDContainer loadingContainer;

        protected SpriteSheet backgroundSpriteSheet;
        protected Rectangle drawRect;
        /// <summary>
        /// Campaign keys, kept at the same index as the matching item in campaignMenuEntries. The
        /// selection index is looked up here to find which campaign was chosen.
        /// </summary>
        protected List<string> campaignEntries;
        protected List<DLCMenuEntry> campaignMenuEntries;

        /// <summary>
        /// These three flags run in order: selectedCampaign is set on a pick, waitedOneFrame is set
        /// by Draw after that, and isLoading stops LoadAndExit from running twice.
        /// </summary>
        protected bool selectedCampaign;
        protected bool waitedOneFrame;
        protected bool isLoading;

        public CampaignSelectScreen()
        {
            campaignEntries = new List<string>();
            campaignMenuEntries = new List<DLCMenuEntry>();

            StealsFocus = false;

            // These durations also set how long the entries take to slide, because the horizontal
            // pads are computed from TransitionPosition.
            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(1.3f);

            inputPanel.Visible = true;

            StopwatchComponent.Instance.IsValidTime = false;
        }

        /// <summary>
        /// Builds the title and loading panels and one menu entry per available campaign, then does
        /// the first layout. The loading panel starts hidden and is shown only once a campaign is
        /// picked.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.MainMenu);

            backgroundSpriteSheet = DLCScreenManager.Instance.SkySpriteSheet;
            drawRect = new Rectangle(0, 0, 1280, 720);

            string titleString = "Select Campaign";
            titleText = HUDUtil.CreateText(DLCScreenManager.Instance.FontLarge, titleString.Length);
            titleText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            titleText.Tint = ColorUtil.TextColor;
            titleText.HasTextDropShadow = true;
            titleText.TextDropShadowColor = ColorUtil.TextDropShadowColor;
            titleText.Append(titleString);
            titleText.SetSize(titleText.MeasureString());

            titleContainer = new HUDContainer(new Vector2(titleText.Size.X + 30, titleText.Size.Y + 30));
            titleContainer.BackgroundColor = ColorUtil.CurrentScheme.LightBackground;
            titleContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            titleContainer.HasBorder = true;
            titleContainer.BorderThickness = 3;
            titleContainer.HasDropShadow = true;
            titleContainer.DropShadowColor = ColorUtil.DropShadowColor;
            titleContainer.DropShadowOffset = new Vector2(6f);
            titleContainer.AddElement(titleText, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true });
            
            

            loadingText = new HUDText(DLCScreenManager.Instance.FontLarge, new Vector2(500, 300));
            loadingText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            loadingText.Tint = ColorUtil.TextColor;
            loadingText.HasTextDropShadow = true;
            loadingText.TextDropShadowColor = ColorUtil.TextDropShadowColor;
            loadingText.Append("Loading...");
            // The text is sized to its measured string, replacing the 500x300 size it was created
            // with, so it can be centred inside the 300x50 panel.
            loadingText.SetSize(loadingText.MeasureString());

            loadingContainer = new HUDContainer(new Vector2(300,50));
            loadingContainer.BackgroundColor = ColorUtil.CurrentScheme.LightBackground;
            loadingContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            loadingContainer.HasBorder = true;
            loadingContainer.BorderThickness = 3;
            loadingContainer.HasDropShadow = true;
            loadingContainer.DropShadowColor = ColorUtil.DropShadowColor;
            loadingContainer.DropShadowOffset = new Vector2(6f);
            loadingContainer.AddElement(loadingText, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true });
            loadingContainer.Visible = false;

            // Each menu entry is made before its key is added, so campaignEntries.Count passed
            // inside AddCampaignEntry equals that entry's own index.
            campaignEntries.Clear();
            foreach (KeyValuePair<string,CampaignMetaData> pair in CampaignManager.Instance.AvailableCampaigns)
            {
                AddCampaignEntry(pair.Value);
                campaignEntries.Add(pair.Key);
            }

            entryContainer = new HUDStackContainer(new Vector2(800, 300), true);

            SetupEntries();
        }

        protected void AddCampaignEntry(CampaignMetaData campaignMetaData)
        {
            // The last argument ties the entry back to this screen, and campaignEntries.Count is
            // the index this entry will hold. Every entry shares the same Selected handler, which
            // reads the current selection index rather than the sender.
            DLCCampaignMenuEntry campaignEntry = new DLCCampaignMenuEntry(DLCScreenManager.Instance.FontLarge, DLCScreenManager.Instance.FontNormal, DLCScreenManager.Instance.SpriteSheet, campaignMetaData, campaignEntries.Count, this);
            campaignEntry.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            campaignMenuEntries.Add(campaignEntry);
        }

        void menuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // This relies on dlcMenuEntries being filled in the same order as campaignMenuEntries,
            // which SetupEntries ensures, so the index matches the key list.
            string selectedCampaignName = campaignEntries[currentSelectionIndex];

            //Check if we need to show a message box
            if (IsWarningMessageRequired(selectedCampaignName))
            {
                //Show a warning that the user has not played the original DLC Quest
                ShowPlayDLCQFirstMessage();
            }
            else
            {
                StartCampaign(selectedCampaignName);
            }
        }

        private void StartCampaign(string selectedCampaignName)
        {
            // Later picks are ignored once one is made, because loading is deferred to a later
            // Update. Hiding the entries, input panel and title leaves only the loading panel on
            // screen.
            if (!selectedCampaign)
            {
                CampaignManager.Instance.SetCampaign(selectedCampaignName);
                selectedCampaign = true;
                loadingContainer.Visible = true;

                foreach (DLCMenuEntry entry in campaignMenuEntries)
                {
                    entry.Visible = false;
                }
                inputPanel.Visible = false;
                titleContainer.Visible = false;
            }
        }

        /// <summary>
        /// True only when the key is "lfod" and neither the "dlcquest" nor the "lfod" save data
        /// exists. Any other key, or either save present, starts the campaign at once.
        /// </summary>
        protected bool IsWarningMessageRequired(string campaignName)
        {
            return campaignName.Equals("lfod") && (!DLCSaveManager.Instance.DoesSaveDataExist("dlcquest") && !DLCSaveManager.Instance.DoesSaveDataExist("lfod"));
        }

        private void LoadAndExit()
        {
            // isLoading keeps the load and screen pushes to a single run, even if Update runs
            // again before the screen is removed.
            if (!isLoading)
            {
                isLoading = true;
                Console.WriteLine("Loading campaign!");
                CampaignManager.Instance.LoadCampaign();
                DLCSaveManager.Instance.LoadGameData();
                
                // The gameplay screen is pushed first and the main menu after it.
                ScreenManager.AddScreen(new DLCGameplayScreen(), ControllingPlayer, 0);
                ScreenManager.AddScreen(new MainMenuScreen(false), ControllingPlayer, 1);
                // Collecting garbage and resetting the game's elapsed time follow the load.
                // Without the reset, the next frame would see the whole load time as one huge
                // elapsed step.
                GC.Collect();
                ScreenManager.Game.ResetElapsedTime();
                ExitScreen(false);
            }
        }

        /// <summary>
        /// Rebuilds the whole screen layout from scratch: the entry list, the container contents,
        /// the alignment of every panel, and the input bindings. It is called every frame, so each
        /// entry's horizontal pad is recomputed from the current transition position.
        /// </summary>
        protected void SetupEntries()
        {

            //Add entries
            dlcMenuEntries.Clear();
            // The base menu's entries must be filled before AddEntry runs, because
            // GetHorizontalPad divides by dlcMenuEntries.Count.
            foreach (DLCMenuEntry entry in campaignMenuEntries)
            {
                this.dlcMenuEntries.Add(entry);
            }

            container.ClearElements();
            entryContainer.ClearElements();

            AddElement(titleContainer, new AlignmentConstraints() { AlignmentType = Alignment.TopCenter });
            AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalMargin = -0.1f});

            int i = 0;
            foreach (DLCMenuEntry entry in campaignMenuEntries)
            {
                AddEntry(entry, i++);
            }

            AddElement(inputPanel, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, VerticalMargin = 0.1f });
            // The loading panel is always added on top, centred. Its Visible flag alone decides
            // whether it shows.
            AddElement(loadingContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            container.Layout();

            // Enable Input
            List<Buttons> selectButtons = new List<Buttons>() {
                Buttons.A,
                Buttons.Start
            };
            List<Keys> selectKeys = new List<Keys>()
            {
                Keys.Space,
                Keys.Enter
            };
            // Select fires on A or Start, Space or Enter, or the Action and Jump input actions.
            // Back fires on B, Back or Escape and opens the quit prompt.
            MenuInput selectMI = new MenuInput(selectButtons, selectKeys, new List<InputAction>() { InputAction.Action, InputAction.Jump }, "Select", EntrySelected);

            List<Buttons> backButtons = new List<Buttons>() {
                Buttons.B,
                Buttons.Back
            };
            List<Keys> backKeys = new List<Keys> {
                Keys.Escape
            };

            EnableInput(selectMI, null, new MenuInput(backButtons, backKeys, null, "Quit", BackSelected));
        }

        private float GetVerticalPad()
        {
            return MathHelper.Clamp(PowerCurve(TransitionPosition), 0, 1) * -800;
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry, new AlignmentConstraints() { AlignmentType = Alignment.CenterRight, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true, HorizontalPad = GetHorizontalPad(index)});
        }

        /// <summary>
        /// Staggers the slide: each entry's start is delayed by 0.5 minus half its share of the
        /// entry count. For example, with 3 entries at TransitionPosition 1, index 0 (delay 0.5)
        /// gets 0.25 * -1600 = -400, and index 2 (delay about 0.167) gets about 0.694 * -1600 ≈
        /// -1111. At position 0, every pad is clamped to 0.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            float delay = 0.5f - ((float)index / (float)dlcMenuEntries.Count)*0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - delay), 0, 1) * -1600;
        }

        /// <summary>
        /// Squares the magnitude but keeps the sign, so -0.5 becomes -0.25 and the clamp in the
        /// caller then turns it into 0.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        /// <summary>
        /// Accepting runs PlayLFOD, which starts the "lfod" campaign. Cancelling only closes the
        /// box and leaves the selection screen as it was.
        /// </summary>
        protected void ShowPlayDLCQFirstMessage()
        {
            MessageBoxScreen message = new MessageBoxScreen("It looks like you haven't played #DLC Quest# before! Are you sure you want to skip ahead and play #Live Freemium or Die#?\n\nYou should try the original #DLC Quest# first!\n\n\n\nOr don't. I'm a message box, not a cop.");
            message.Accepted += new EventHandler<PlayerIndexEventArgs>(PlayLFOD);

            // A zero off-transition removes the box at once when it is answered.
            message.TransitionOffTime = TimeSpan.Zero;
            ScreenManager.Instance.AddScreen(message);
            message.EnableInput(new MenuInput(new List<Buttons>() {
                        Buttons.A
                    },
                    new List<Keys>()
                    {
                        Keys.Space,
                        Keys.Enter
                    },
                    new List<InputAction>()
                    {
                        InputAction.Action,
                        InputAction.Jump
                    },
                    "Play anyway", message.OnAccept), null, new MenuInput(new List<Buttons>() {
                        Buttons.B
                    },
                    new List<Keys>()
                    {
                        Keys.Escape
                    },
                    null,
                    "Cancel", message.OnCancel));
        }

        void PlayLFOD(object sender, EventArgs e)
        {
            StartCampaign("lfod");
        }

        /// <summary>
        /// Asks for confirmation before quitting. Only accepting the box ends the game, and
        /// cancelling returns to the selection screen.
        /// </summary>
        protected void BackSelected(PlayerIndex playerIndex)
        {
            MessageBoxScreen exitMessage = new MessageBoxScreen("Are you sure you want to quit?");
            exitMessage.Accepted += new EventHandler<PlayerIndexEventArgs>(Exit);
            ScreenManager.Instance.AddScreen(exitMessage);
            exitMessage.EnableInput(new MenuInput(new List<Buttons>() {
                        Buttons.A
                    },
                    new List<Keys>()
                    {
                        Keys.Space,
                        Keys.Enter
                    },
                    new List<InputAction>()
                    {
                        InputAction.Action,
                        InputAction.Jump
                    },
                    "Quit", exitMessage.OnAccept), null, new MenuInput(new List<Buttons>() {
                        Buttons.B
                    },
                    new List<Keys>()
                    {
                        Keys.Escape
                    },
                    null,
                    "No, let's play!", exitMessage.OnCancel));
        }

        void Exit(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// The layout is rebuilt before base.Update so the entries and input bindings are in place
        /// when the base menu processes input. The load check comes last, so it only runs after a
        /// Draw has set waitedOneFrame.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            double seconds = gameTime.ElapsedGameTime.TotalSeconds;

            SetupEntries();


            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Requiring a drawn frame means the "Loading..." panel is on screen before the
            // blocking load in LoadAndExit starts.
            if (selectedCampaign && waitedOneFrame)
            {
                
                LoadAndExit();
            }

            
        }

        public override void Draw(GameTime gameTime)
        {
            // While the screen is exiting, only the sky is drawn, fading with TransitionAlpha, and
            // the menu panels are skipped.
            if (IsExiting)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.Draw(backgroundSpriteSheet.Texture, drawRect, backgroundSpriteSheet.SourceRectangle("sky"), Color.White * TransitionAlpha);
                ScreenManager.SpriteBatch.End();
                return;
            }

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(backgroundSpriteSheet.Texture, drawRect, backgroundSpriteSheet.SourceRectangle("sky"), Color.White);
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);

            // Set after base.Draw, so the frame that first shows the loading panel is the one that
            // allows loading on the next Update.
            if (selectedCampaign)
            {
                waitedOneFrame = true;
            }
        }
    }
}
