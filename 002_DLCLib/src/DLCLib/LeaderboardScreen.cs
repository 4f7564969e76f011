/*
 * Shows a Steam leaderboard for the active campaign and lets the player page through it, switch
 * between the 100% and any-percent boards, and cycle the filter between Global, around the player,
 * and Friends. LoadContent builds the header, score and menu containers, then calls
 * SetLeaderboard, which resets paging and puts the screen in StartRequest. Update then runs a
 * per-frame state machine: it starts the leaderboard search, polls it, starts the score download,
 * polls that, and finally fills the score rows. ChangeState is the normal way between states
 * because it also resets the timeout and the status text. SetupEntries runs every frame and
 * rebuilds the menu, so entry offsets follow the screen transition.
 */
using System;
using System.Collections.Generic;
using Core;
using DLCDataTypes;
using DLCLib.Campaigns;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Screens;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tweaker;
using PlayerIndexEventArgs = GameStateManagement.PlayerIndexEventArgs;

namespace DLCLib
{
	public class LeaderboardScreen : DLCMenuScreen
	{
		/// <summary>
		/// Seconds allowed in each waiting state; ChangeState restores timeout to this value, so
		/// the limit applies to each step rather than to the whole load.
		/// </summary>
		protected static float TIMEOUT = 30f;
		
		protected HUDStackContainer scoresContainer;
		protected HUDStackContainer headerContainer;
		
		protected HUDText campaignNameText;
		protected HUDText leaderboardTypeText;
		protected HUDText leaderboardFilterText;
		
        protected HUDText statusText;
        protected HUDStackContainer menuContainer;
        

        protected DLCMenuEntry scrollEntriesEntry;
        protected DLCMenuEntry changeLeaderboardTypeEntry;
        protected DLCMenuEntry changeLeaderboardFilterEntry;
		protected DLCMenuEntry backEntry;

		/// <summary>
		/// Drives Update; while it is not DownloadComplete, SetupEntries replaces the score rows
		/// with the status text every frame.
		/// </summary>
		protected StateEnum state;
		protected string currentLeaderboard;
		protected SteamUtil.LeaderboardRequestType requestType;
		protected LeaderboardTypeEnum leaderboardType;
        /// <summary>
        /// 1-based rank of the first requested entry. Paging moves it by one page of ranks.
        /// </summary>
        protected int startIndex;
        protected int maxIndex;
		/// <summary>
		/// Total rank count reported by the last finished download, or 0 after SetLeaderboard;
		/// CreateLeaderboardEntries compares each rank with it to detect the last page.
		/// </summary>
		protected int totalEntries;
        /// <summary>
        /// Set when rank 1 or the last rank is among the received rows, or both when none came
        /// back; the paging handlers refuse to move past a shown end.
        /// </summary>
        protected bool isMinEntryShown;
        protected bool isMaxEntryShown;

		/// <summary>
		/// Counts down in seconds by frame time while a request is pending.
		/// </summary>
		protected float timeout = TIMEOUT;

		/// <summary>
		/// Vertical pad given to each menu entry by AddEntry.
		/// </summary>
		protected static float VERT_PADDING = 16f;
		
        public enum LeaderboardTypeEnum
        {
            OneHundredPercent,
            AnyPercent
        }

        protected enum StateEnum
        {
            NotLoaded,
            StartRequest,
            FindingLeaderboard,
            LeaderboardError,
            DownloadingScores,
            DownloadError,
            DownloadComplete,
            TimedOut
        }
        
		public LeaderboardScreen() : base()
		{
			// StealsFocus is a base-class property, and this screen sets it to false.
			base.StealsFocus = false;
			
			// The long transition-on time gives the menu entries room to slide in;
			// GetHorizontalPad derives each entry's offset from TransitionPosition.
			TransitionOnTime = TimeSpan.FromSeconds(1.3f);
			TransitionOffTime = TimeSpan.FromSeconds(.1f);
		}
		
		public override void LoadContent()
		{
			base.LoadContent();
			
            // The first MenuInput maps A/Start, Space/Enter and the Action/Jump actions to
            // EntrySelected, and the third maps B/Back and Escape to BackSelected.
            EnableInput(
                new MenuInput( 
                    new List<Microsoft.Xna.Framework.Input.Buttons>()
                    {
                         Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.Start
                    },
                    new List< Microsoft.Xna.Framework.Input.Keys>()
                    {
                         Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter
                    },
                    new List<InputAction>() { InputAction.Action, InputAction.Jump },
					"Select",
					EntrySelected
			     ),
                null,
                new MenuInput( 
                    new List<Microsoft.Xna.Framework.Input.Buttons>()
                    {
                        Microsoft.Xna.Framework.Input.Buttons.B, Microsoft.Xna.Framework.Input.Buttons.Back
                    },
                    new List< Microsoft.Xna.Framework.Input.Keys>()
                    {
                        Microsoft.Xna.Framework.Input.Keys.Escape
                    },
                    null,
					"Back",
					BackSelected
			     )
            );

            // The button-hint panel is hidden; the four menu entries stand in for it.
            inputPanel.Visible = false;

			scrollEntriesEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "<  Browse Entries  >", 8, this);
            scrollEntriesEntry.OnLeft += GetPreviousEntries;
            scrollEntriesEntry.OnRight += GetNextEntries;

			changeLeaderboardTypeEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "<  Change Completion Type  >", 9, this);
			// Only two board types exist, so select, left and right all flip the type the same
			// way.
			changeLeaderboardTypeEntry.Selected += changeLeaderboardTypeEntry_OnToggle;
			changeLeaderboardTypeEntry.OnLeft += changeLeaderboardTypeEntry_OnToggle;
			changeLeaderboardTypeEntry.OnRight += changeLeaderboardTypeEntry_OnToggle;
			
			changeLeaderboardFilterEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "<  Change Filter  >", 10, this);
			// Selecting the filter entry advances the filter, the same as pressing right.
			changeLeaderboardFilterEntry.Selected += changeLeaderboardFilterEntry_OnRight;
			changeLeaderboardFilterEntry.OnLeft += changeLeaderboardFilterEntry_OnLeft;
			changeLeaderboardFilterEntry.OnRight += changeLeaderboardFilterEntry_OnRight;
			
			backEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += BackMenuEntrySelected;
			
			campaignNameText = HUDUtil.CreateText(DLCScreenManager.Instance.FontHuge, 1);
			leaderboardTypeText = HUDUtil.CreateText(DLCScreenManager.Instance.FontLarge, 1);
			leaderboardFilterText = HUDUtil.CreateText(DLCScreenManager.Instance.FontNormal, 1);
			
			// Holds the campaign name, board type and filter lines stacked at the top;
			// SetLeaderboard refits it to the text.
			headerContainer = new HUDStackContainer(new Vector2(800f, 110f), true);
			headerContainer.Tint = ColorUtil.DLCPackDescriptionText;
			headerContainer.HasBorder = true;
			headerContainer.BorderColor = ColorUtil.StoreBorder;
			headerContainer.BorderThickness = 3f;
            headerContainer.BackgroundColor = ColorUtil.StoreTitleBackground;
            
			headerContainer.AddElement(campaignNameText, new AlignmentConstraints() {AlignmentType = Alignment.TopCenter});
			headerContainer.AddElement(leaderboardTypeText, new AlignmentConstraints() {AlignmentType = Alignment.TopCenter});
			headerContainer.AddElement(leaderboardFilterText, new AlignmentConstraints() {AlignmentType = Alignment.TopCenter});
			
			AddElement(headerContainer, new AlignmentConstraints() {AlignmentType = Alignment.TopCenter});
			
			statusText = HUDUtil.CreateText(DLCScreenManager.Instance.FontNormal, 30);
			
            // Sized from GetSize, whose width depends on the current board type; SetLeaderboard
            // resizes it whenever the type changes.
            scoresContainer = new HUDStackContainer( GetSize(), true);
            scoresContainer.BackgroundColor = ColorUtil.StoreBackground;
            scoresContainer.HasBorder = true;
            scoresContainer.BorderThickness = 5f;
            scoresContainer.BorderColor = ColorUtil.StoreBorder;
            
            AddElement( scoresContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center } );
		
            menuContainer = new HUDStackContainer( new Vector2(300f, 100f), true );
            // Without the Xbox safe area, the menu is lifted by a margin of 0.12; Align scales
            // that by the region's height.
            AddElement(menuContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter , VerticalMargin = ( GameStateManagement.ScreenManager.USE_XBOX_SAFE_AREA ? 0 : 0.12f )});

		    // The first load uses the Global filter and the default board type, OneHundredPercent,
		    // and starts the request on the first Update.
		    requestType = SteamUtil.LeaderboardRequestType.Global;
		    SetLeaderboard(GetLeaderboardName(leaderboardType), requestType);
		        
		    SetupEntries();
            container.Layout();
		}
		
		void changeLeaderboardFilterEntry_OnLeft(object sender, PlayerIndexEventArgs e)
		{
			var newType = requestType;
			// The left cycle is Global → Friends → GlobalAroundUser → Global. The browse entry
			// exists only outside Friends, so currentSelectionIndex is shifted by one when it is
			// removed or added. This keeps the highlight on the filter entry.
			switch(requestType)
			{
				case SteamUtil.LeaderboardRequestType.Global:
				newType = SteamUtil.LeaderboardRequestType.Friends;
				currentSelectionIndex--;
				break;
				case SteamUtil.LeaderboardRequestType.GlobalAroundUser:
				newType = SteamUtil.LeaderboardRequestType.Global;
				break;
				case SteamUtil.LeaderboardRequestType.Friends:
				newType = SteamUtil.LeaderboardRequestType.GlobalAroundUser;
				currentSelectionIndex++;
				break;
			}	
			
			// An unrecognised filter value leaves newType unchanged, so nothing reloads.
			if(newType != requestType)
			{
				requestType = newType;
				SetLeaderboard(GetLeaderboardName(leaderboardType), requestType);
				SetupEntries();
			}
		}
		
		void changeLeaderboardFilterEntry_OnRight(object sender, PlayerIndexEventArgs e)
		{
			var newType = requestType;
			// The right cycle is Global → GlobalAroundUser → Friends → Global, with the same
			// selection-index shift when the browse entry leaves or returns.
			switch(requestType)
			{
				case SteamUtil.LeaderboardRequestType.Global:
				newType = SteamUtil.LeaderboardRequestType.GlobalAroundUser;
				break;
				case SteamUtil.LeaderboardRequestType.GlobalAroundUser:
				newType = SteamUtil.LeaderboardRequestType.Friends;
				currentSelectionIndex--;
				break;
				case SteamUtil.LeaderboardRequestType.Friends:
				newType = SteamUtil.LeaderboardRequestType.Global;
				currentSelectionIndex++;
				break;
			}	
			
			if(newType != requestType)
			{
				requestType = newType;
				SetLeaderboard(GetLeaderboardName(leaderboardType), requestType);
				SetupEntries();
			}
		}
		
		void changeLeaderboardTypeEntry_OnToggle(object sender, PlayerIndexEventArgs e)
		{
			var newType = leaderboardType;
			switch(leaderboardType)
			{
				case LeaderboardTypeEnum.OneHundredPercent:
				newType = LeaderboardTypeEnum.AnyPercent;
				break;
				case LeaderboardTypeEnum.AnyPercent:
				newType = LeaderboardTypeEnum.OneHundredPercent;
				break;
			}	
			
			// Switching board type restarts paging at rank 1 through SetLeaderboard and changes
			// the score container width.
			if(newType != leaderboardType)
			{
				leaderboardType = newType;
				SetLeaderboard(GetLeaderboardName(leaderboardType), requestType);
				SetupEntries();
			}
		}
		
        /// <summary>
        /// Pages forward by one page (5 ranks around the user, otherwise 10) unless the last rank
        /// is already on screen. The state is set
        /// directly; on the next Update, StartRequest goes through ChangeState, which resets the
        /// timer and the status text.
        /// </summary>
        protected void GetNextEntries(object sender, PlayerIndexEventArgs e)
        {
            if (!isMaxEntryShown)
            {
                startIndex = startIndex + (requestType == SteamUtil.LeaderboardRequestType.GlobalAroundUser ? 5 : 10);

                state = StateEnum.StartRequest;
                SetupEntries();
            }
        }

        /// <summary>
        /// Pages back by one page (5 ranks around the user, otherwise 10) unless rank 1 is already on screen.
        /// </summary>
        protected void GetPreviousEntries(object sender, PlayerIndexEventArgs e)
        {
            if (!isMinEntryShown)
            {
                startIndex = startIndex - (requestType == SteamUtil.LeaderboardRequestType.GlobalAroundUser ? 5 : 10);

                state = StateEnum.StartRequest;
                SetupEntries();
            }
        }
			
        protected void SetupEntries()
        {
            // The order of dlcMenuEntries defines selection order, and currentSelectionIndex
            // indexes into it. The browse entry is omitted for Friends, so that filter offers no
            // paging.
            dlcMenuEntries.Clear();
			
			if (requestType != SteamUtil.LeaderboardRequestType.Friends)
				dlcMenuEntries.Add(scrollEntriesEntry);
				
			dlcMenuEntries.Add(changeLeaderboardTypeEntry);
			dlcMenuEntries.Add(changeLeaderboardFilterEntry);
            dlcMenuEntries.Add(backEntry);
            
            menuContainer.ClearElements();

			// Index counts only the entries actually added, so GetHorizontalPad spreads the
			// offsets over the current entry count.
			var index = 0;
			if (requestType != SteamUtil.LeaderboardRequestType.Friends)
				AddEntry(scrollEntriesEntry, index++);
				
			AddEntry(changeLeaderboardTypeEntry, index++);
			AddEntry(changeLeaderboardFilterEntry, index++);
            AddEntry( backEntry, index++ );

            SortEntries();
            
            // Until the download completes, the score area shows only the status text, centred
            // vertically. The pad is half the container height minus half the text height; for
            // example, (330 - 20) / 2 = 155.
            if (state != StateEnum.DownloadComplete)
            {
                scoresContainer.ClearElements();
                scoresContainer.AddElement(statusText, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = (scoresContainer.Size.Y / 2 - statusText.Size.Y /  2) });
            }
            
            // The labels are rebuilt and re-measured every call, so they always show the current
            // filter and board type.
            changeLeaderboardFilterEntry.Label.ClearString();
            changeLeaderboardFilterEntry.Label.Append(" <  Filter: " + GetRequestTypeDisplayName() + "  > ");
            changeLeaderboardFilterEntry.SetSize(changeLeaderboardFilterEntry.Label.MeasureString());
            
            changeLeaderboardTypeEntry.Label.ClearString();
            changeLeaderboardTypeEntry.Label.Append(" <  Leaderboard: " + GetShortLeaderboardTypeDisplayName() + "  > ");
            changeLeaderboardTypeEntry.SetSize(changeLeaderboardTypeEntry.Label.MeasureString());
            
            // The menu is re-laid out every frame, which moves the entries as TransitionPosition
            // changes.
            container.Layout();
        }

        protected void CreateLeaderboardEntries()
        {
            this.scoresContainer.ClearElements();

            // Reads the rows of the last finished download; Update sets totalEntries before
            // calling this, and the comparison further down needs that value.
            int count = SteamUtil.Leaderboards_GetNumEntries();
            Console.WriteLine(count + " " + (count == 1 ? "entry" : "entries") + " received");

            // The header row is added first, so it stays above the data rows even when no entries
            // are found.
            AddLeaderboardHeaderEntry();

            if (count > 0)
            {
                isMinEntryShown = false;
                isMaxEntryShown = false;

                for (int i = 0; i < count; ++i)
                {
                    int rank = SteamUtil.LB_GetEntry_Rank(i);
                    string playerName = SteamUtil.LB_GetEntry_Name(i);
                    int timeInMS = SteamUtil.LB_GetEntry_Time(i);
                    int coins = SteamUtil.LB_GetEntry_Coins(i);
                    int dlcPurchased = SteamUtil.LB_GetEntry_DLC_Purchased(i);
                    int awardments = SteamUtil.LB_GetEntry_Awardments(i);


                    Console.WriteLine("Rank: {0} Name: {1} Score: {2}", rank, playerName, timeInMS);

                    // Even positions are drawn light, so rows alternate shading: 0, 2 and 4 are
                    // light, and 1 and 3 are dark.
                    AddLeaderboardEntry(rank, playerName, timeInMS, coins, dlcPurchased, awardments, (i % 2 == 0));

                    if (rank == 1)
                        isMinEntryShown = true;

                    if (this.totalEntries == rank)
                        isMaxEntryShown = true;
                }
            }
            else
            {
                // With no rows, both ends count as shown, so neither paging direction starts a new
                // request.
                isMinEntryShown = true;
                isMaxEntryShown = true;
                AddNoEntries();
            }
        }
        protected void AddLeaderboardHeaderEntry()
        {
            // The header is built with zero and empty values and a final flag of true; data rows
            // pass false there.
            LeaderboardEntry headerEntry = new LeaderboardEntry(DLCScreenManager.Instance.FontNormal, leaderboardType, 0, "", 0, 0, 0, 0, false, true);

            this.scoresContainer.AddElement(headerEntry, new AlignmentConstraints() { AlignmentType = Alignment.Center });
        }

        protected void AddLeaderboardEntry(int rank, string name, int timeInMS, int coins, int dlcPurchased, int awardments, bool lightColor)
        {
            LeaderboardEntry entry = new LeaderboardEntry(DLCScreenManager.Instance.FontNormal, leaderboardType, rank, name, timeInMS, coins, dlcPurchased, awardments, lightColor, false);
            this.scoresContainer.AddElement(entry, new AlignmentConstraints() { AlignmentType = Alignment.Center });
        }

        protected void AddNoEntries()
        {
            this.statusText.ClearString();
            this.statusText.Append("No entries found.");
            this.statusText.SetSize(statusText.MeasureString());
            // The pad centres the message in the score area: half the container height minus half
            // the text height.
            this.scoresContainer.AddElement(statusText, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = scoresContainer.Size.Y / 2 - statusText.Size.Y / 2 });
        }

        /// <summary>
        /// Called from ChangeState, so the status line always matches the state just entered.
        /// </summary>
        protected void UpdateStatusText()
        {
            this.statusText.ClearString();
            this.statusText.Append(GetStatusString());
            this.statusText.SetSize(statusText.MeasureString());
        }

        protected string GetStatusString()
        {
            // NotLoaded and DownloadComplete show no text; once the download completes, the rows
            // replace the status line.
            switch (this.state)
            {
                case StateEnum.NotLoaded:
				case StateEnum.DownloadComplete:
                    return string.Empty;
                case StateEnum.StartRequest:
                case StateEnum.FindingLeaderboard:
                    return "Requesting leaderboard...";
                case StateEnum.LeaderboardError:
                    return "Error retrieving leaderboard.";
                case StateEnum.DownloadingScores:
                    return "Downloading scores...";
                case StateEnum.DownloadError:
                    return "Error downloading scores.";
                case StateEnum.TimedOut:
                    return "Timed out. Please try again later.";
                default:
                    return string.Empty;
            }
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Both the Back menu entry and the Back input lead to BackSelected.
            this.BackSelected(e.PlayerIndex);
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            menuContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
                HorizontalPad = GetHorizontalPad(index)
            } );
        }

        /// <summary>
        /// This sets the horizontal offset of the menu entry at position index during the screen
        /// transition. Later entries get smaller thresholds and so settle later. With 4 entries,
        /// the thresholds are 0.5, 0.375, 0.25 and 0.125. At TransitionPosition 1, entry 0 gets (1
        /// - 0.5)² = 0.25 → -400, and entry 3 gets 0.875² ≈ 0.766 → about -1225. Each entry reaches
        /// 0 once TransitionPosition drops to its threshold.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            var value = 0.5f - ((float)index / dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - value), 0f, 1f) * -1600f;
        }

        /// <summary>
        /// Squares the magnitude but keeps the sign, so -0.5 gives -0.25; the clamp in
        /// GetHorizontalPad then turns negative inputs into 0.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.BackSelected(e.PlayerIndex);
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // Forces a full garbage collection before the screen exits.
            GC.Collect();
            ExitScreen();
        }

        /// <summary>
        /// The header text is read from the leaderboardType and requestType fields, so callers
        /// assign those before calling.
        /// </summary>
        protected void SetLeaderboard(string name, SteamUtil.LeaderboardRequestType requestType)
        {
            this.currentLeaderboard = name;
            
            // Every board or filter change starts again from rank 1, with no known total.
            this.startIndex = 1;
            this.maxIndex = 1;
            this.totalEntries = 0;
            
			campaignNameText.ClearString();
			campaignNameText.Append(GetLeaderboardDisplayName());
			// Measured widths are widened by 10% horizontally before the header is refitted.
			campaignNameText.SetSize(campaignNameText.MeasureString() * new Vector2(1.1f, 1f));
			
			leaderboardTypeText.ClearString();
			leaderboardTypeText.Append(GetLeaderboardTypeDisplayName());
			leaderboardTypeText.SetSize(leaderboardTypeText.MeasureString() * new Vector2(1.1f, 1f));
			
			leaderboardFilterText.ClearString();
			leaderboardFilterText.Append(GetRequestTypeDisplayName());
			leaderboardFilterText.SetSize(leaderboardFilterText.MeasureString() * new Vector2(1.1f, 1f));
			
			headerContainer.StretchToFitContents();
			
            scoresContainer.SetSize(GetSize());
            // The state is set directly here, not through ChangeState. The status text and timer
            // are refreshed when the next Update moves on from StartRequest.
            this.state = StateEnum.StartRequest;
        }

        public override void Update( GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen )
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            switch (this.state)
            {
                case StateEnum.StartRequest:
                    Console.WriteLine("Finding leaderboard: " + this.currentLeaderboard);
                    // A false return means the search could not be started at all, so the screen
                    // goes straight to LeaderboardError.
                    bool result = SteamUtil.FindLeaderboard(GetLeaderboardName(leaderboardType));
                    if (result)
                        this.ChangeState(StateEnum.FindingLeaderboard);
                    else
                    {
                        Console.WriteLine("Unable to attempt finding leaderboard. Is Steam running?");
                        this.ChangeState(StateEnum.LeaderboardError);
                    }
                    break;

                case StateEnum.FindingLeaderboard:
                    // Polled once per frame until the search finishes; an error is only checked
                    // after it has stopped running.
                    if (!SteamUtil.Leaderboards_FindLeaderboardInProgress())
                    {
                        if (SteamUtil.Leaderboards_FindLeaderboardError())
                            this.ChangeState(StateEnum.LeaderboardError);
                        else
                        {
                            Console.WriteLine("Download scores no longer in progress, no error detected. IsLBValid: " + SteamUtil.Leaderboards_ValidLeaderboardFound());
                            // Requests rows for the current filter starting at startIndex, so
                            // paging takes effect here.
                            result = SteamUtil.DownloadScores(this.requestType, this.startIndex);
                            if (result)
                                this.ChangeState(StateEnum.DownloadingScores);
                            else
                                this.ChangeState(StateEnum.DownloadError);
                        }
                    }
                    break;
                case StateEnum.DownloadingScores:
                    // Errors are checked before progress, so a failed download never reaches
                    // DownloadComplete.
                    if (SteamUtil.Leaderboards_DownloadScoresError())
                        this.ChangeState(StateEnum.DownloadError);
                    else
                    {
                        if (!SteamUtil.Leaderboards_DownloadScoresInProgress())
                        {
                            // The state must be DownloadComplete before the rows are built.
                            // Otherwise the SetupEntries call at the end of this Update would
                            // clear them and show the status text again.
                            this.ChangeState(StateEnum.DownloadComplete);
                            this.totalEntries = SteamUtil.Leaderboards_GetTotalEntryCount();
                            // maxIndex is the last start rank that still fills a page. For
                            // example, with 23 entries and 10 per page it is max(0, 13) + 1 = 14;
                            // with 3 entries it is max(0, -7) + 1 = 1.
                            if ( requestType == SteamUtil.LeaderboardRequestType.GlobalAroundUser)
                                maxIndex = Math.Max(0, totalEntries - 5) + 1;
                            else
                                maxIndex = Math.Max(0, totalEntries - 10) + 1;

                            Console.WriteLine("Total entry count: " + totalEntries + ". MaxIndex: " + maxIndex);

                            this.CreateLeaderboardEntries();
                        }
                    }
                    break;
            }

            // Only waiting states count down. Because each ChangeState resets the timer, a 20 s
            // search followed by a 20 s download still succeeds with the 30 s limit.
            if (state != StateEnum.DownloadError && state != StateEnum.LeaderboardError && state != StateEnum.DownloadComplete && state != StateEnum.TimedOut)
            {
                timeout -= dt;
                if (timeout <= 0)
                    ChangeState(StateEnum.TimedOut);
            }

            // Runs every frame so that menu offsets, labels and the status area stay current.
            this.SetupEntries();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        protected void ChangeState(StateEnum newState)
        {
            Console.WriteLine("Changing state from " + this.state + " to " + newState);
            // Resetting the timer here gives each new state its full TIMEOUT.
            this.timeout = TIMEOUT;
            this.state = newState;
            this.UpdateStatusText();
        }
        
        /// <summary>
        /// Maps the active campaign and board type to the Steam leaderboard name; any other
        /// campaign gets an empty string. The method is static and depends only on
        /// CampaignManager.Instance.
        /// </summary>
        public static string GetLeaderboardName(LeaderboardTypeEnum leaderboardType)
        {
            if (CampaignManager.Instance.Campaign is DLCQuestCampaign)
            {
                switch (leaderboardType)
                {
                    case LeaderboardTypeEnum.OneHundredPercent:
                        return "LB_DLCQ_COMPLETION_TIME";

                    case LeaderboardTypeEnum.AnyPercent:
                        return "LB_DLCQ_ANY_TIME";
                }
            }
            else if (CampaignManager.Instance.Campaign is LFODCampaign)
            {
                switch (leaderboardType)
                {
                    case LeaderboardTypeEnum.OneHundredPercent:
                        return "LB_LFOD_COMPLETION_TIME";

                    case LeaderboardTypeEnum.AnyPercent:
                        return "LB_LFOD_ANY_TIME";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Title for the header line, chosen by campaign type like GetLeaderboardName.
        /// </summary>
        public static string GetLeaderboardDisplayName()
        {
            if (CampaignManager.Instance.Campaign is DLCQuestCampaign)
                return "DLC Quest";
            if (CampaignManager.Instance.Campaign is LFODCampaign)
                return "Live Freemium or Die";

            return string.Empty;
        }
        
		/// <summary>
		/// Full board description for the header; the menu label uses the short form.
		/// </summary>
		public string GetLeaderboardTypeDisplayName()
		{
            switch (leaderboardType)
            {
                case LeaderboardTypeEnum.OneHundredPercent:
                    return "100% Completion Time";

                case LeaderboardTypeEnum.AnyPercent:
                    return "Any Percent Completion Time";
            }

            return string.Empty;
		}
		
		public string GetShortLeaderboardTypeDisplayName()
		{
            switch (leaderboardType)
            {
                case LeaderboardTypeEnum.OneHundredPercent:
                    return "100 Percent";

                case LeaderboardTypeEnum.AnyPercent:
                    return "Any Percent";
            }

            return string.Empty;
		}
		
		/// <summary>
		/// Label shared by the filter menu entry and the header; the last line covers values
		/// outside the three filters.
		/// </summary>
		public string GetRequestTypeDisplayName()
		{
			switch(requestType)
			{
				case SteamUtil.LeaderboardRequestType.Global:
                    return "Global";
				
				case SteamUtil.LeaderboardRequestType.GlobalAroundUser:
                    return "Your Time";
				
				case SteamUtil.LeaderboardRequestType.Friends:
                    return "Top 10 Friends";
			}	
			
			return "<Invalid>";
		}
		
        /// <summary>
        /// The any-percent board gets a wider score area, 1150 instead of 900, at the same height
        /// of 330.
        /// </summary>
        protected Vector2 GetSize()
        {
            return leaderboardType == LeaderboardTypeEnum.OneHundredPercent ? new Vector2( 900f, 330f ) : new Vector2( 1150f, 330f );
        }
	}
}
