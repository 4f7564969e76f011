/*
 * Shows an end-of-run summary (coins, DLC packs, awardments, elapsed time and a letter rank) and
 * uploads the completion time to a Steam leaderboard. LoadContent builds the HUD layout, fills the
 * stats text, reads the stopwatch once and picks the leaderboard and the starting upload state.
 * Update then runs a small state machine. While the state is UploadingScore, input is disabled and
 * HandleScoreUpload retries every frame until it succeeds or a five-second budget runs out. Every
 * other state re-enables the Done input, and UpdateStatus rewrites the status line each frame.
 * BackSelected restores the timer's visibility and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Awardments;
using Core;
using DLCLib.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HUD;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.Campaigns;
using DLCLib.Save;

namespace DLCLib.Screens
{
	public class StatsScreen : DLCMenuScreen
	{

		#region Fields

		/// <summary>
		/// Selects the status message in UpdateStatus and decides in Update whether input is
		/// enabled; Ready and ScoreUploaded show the same text.
		/// </summary>
		protected enum StateEnum
		{
			Ready,
			UploadingScore,
			ScoreUploaded,
			Timeout,
			NotValidAttempt
		}

		protected SpriteFont font;
		protected SpriteFont titleFont;
		protected HUDStackContainer mainContainer;
		protected HUDContainer headerContainer;
		protected HUDContainer titleContainer;
		protected HUDText titleText;
		protected HUDContainer bodyContainer;
		protected HUDText statsText;
		protected HUDText statusText;
		protected StateEnum screenState;

		/// <summary>
		/// Stays at int.MaxValue unless LoadContent stores the stopwatch's elapsed milliseconds,
		/// which happens only when the time is in range and Steam is active.
		/// </summary>
		protected int completionTimeInMS = int.MaxValue;
		/// <summary>
		/// Upload retry budget in seconds, reduced by each frame's delta in HandleScoreUpload, and
		/// only while Steam is active; at 60 frames per second this allows about 300 attempts.
		/// </summary>
		protected float timeout = 5f;
		
		#endregion
		
		#region Initialization

		public StatsScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(1.0f);
			TransitionOffTime = TimeSpan.FromSeconds(0.1f);

			// Starts in UploadingScore, so the first Update tries an upload unless LoadContent
			// switches to NotValidAttempt.
			screenState = StateEnum.UploadingScore;
		}
		
		#endregion

		#region Load

		public override void LoadContent()
		{
			base.LoadContent();

			font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "storeFont"));
			titleFont = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "storeTitleFont"));

			// The height of "W" serves as one line height: statsText is sized for six lines and
			// statusText for one.
			Vector2 fontSize = font.MeasureString("W");
			Vector2 titleFontSize = titleFont.MeasureString("W");

			mainContainer = new HUDStackContainer(new Vector2(500f, 280f), true);
			mainContainer.BackgroundColor = ColorUtil.StoreBackground;
			mainContainer.HasBorder = true;
			mainContainer.BorderThickness = 5f;
			mainContainer.BorderColor = ColorUtil.StoreBorder;

			headerContainer = new HUDContainer(new Vector2(mainContainer.Size.X, 50f));

			titleContainer = new HUDContainer(new Vector2(headerContainer.Size.X, 50));
			titleText = new HUDText(titleFont, 6);
			titleText.TextAlignment = HUDText.TextAlignmentEnum.Center;
			titleText.Tint = ColorUtil.DLCPackDescriptionText;
			titleText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
			titleText.HasTextDropShadow = true;
			titleText.HasBorder = true;
			titleText.BorderColor = ColorUtil.StoreBorder;
			titleText.BorderThickness = 3f;
			titleText.BackgroundColor = ColorUtil.StoreTitleBackground;
			titleText.Append("STATS");
			titleContainer.AddElement(titleText, new AlignmentConstraints() { AlignmentType = Alignment.Center });

			headerContainer.AddElement(titleContainer, new AlignmentConstraints() { AlignmentType = Alignment.TopCenter });

			// The body takes whatever height the header leaves: 280 - 50 = 230.
			bodyContainer = new HUDContainer(new Vector2(mainContainer.Size.X, mainContainer.Size.Y - headerContainer.Size.Y));

			// Six lines match SetupStatsText's output: coins, DLC, awardments, time, a blank line
			// and rank.
			int numLines = 6;

			statsText = new HUDText(font, new Vector2(mainContainer.Size.X * 0.90f, fontSize.Y * numLines));
			statsText.Tint = ColorUtil.DLCPackDescriptionText;
			statsText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
			statsText.HasTextDropShadow = true;

			statusText = new HUDText(font, new Vector2(mainContainer.Size.X * 0.90f, fontSize.Y));
			statusText.TextAlignment = HUDText.TextAlignmentEnum.Center;
			statusText.Tint = ColorUtil.DLCPackDescriptionText;
			statusText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
			statusText.HasTextDropShadow = true;
			statusText.HasBorder = true;
			statusText.BorderColor = ColorUtil.StoreBorder;
			statusText.BorderThickness = 3f;
			statusText.BackgroundColor = ColorUtil.StoreTitleBackground;

			bodyContainer.AddElement(statsText, new AlignmentConstraints() { AlignmentType = Alignment.Center });

			mainContainer.AddElement(headerContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });
			mainContainer.AddElement(bodyContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });
			// The status line is the third stacked element, padded 20 units vertically below the
			// body.
			mainContainer.AddElement(statusText, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true, VerticalPad = 20.0f});

			container.AddElement(mainContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true });

			// Stats must be written and laid out before the selection and input panel are set up.
			SetupEntries();

			currentSelectionIndex = 0;
			OnSelectionChanged(false, false);

			// Every listed button, key and action runs BackSelected under the single "Done" label.
			EnableInput(null,
				new MenuInput(new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back, Buttons.Start },
							  new List<Keys> { Keys.Enter, Keys.Escape, Keys.Space },
							  new List<InputAction> { InputAction.Action, InputAction.Jump },
							  "Done",
							  BackSelected
				),
			    null
			);

			inputPanel.Visible = true;

			// Elapsed time is read once here for both the validity check and the uploaded score.
			double time = StopwatchComponent.Instance.GetElapsedTime().TotalMilliseconds;

			// An invalid attempt never uploads, and the status line then tells the player to
			// finish in one session.
			if (!IsValidAttempt())
			{
				screenState = StateEnum.NotValidAttempt;
				return;
			}

			// The upper bound keeps the (int) cast from overflowing; a zero time skips the upload
			// setup.
			if (time > 0 && time < int.MaxValue)
			{
				if (SteamUtil.IsActive)
				{
					completionTimeInMS = (int)time;

					// The leaderboard depends on completion, either 100% or any%, as
					// GetLeaderboardType decides.
					string id = LeaderboardScreen.GetLeaderboardName(GetLeaderboardType());
					if (!string.IsNullOrEmpty(id))
					{
						// Only the lookup starts here; the score itself is sent frame by frame
						// from Update through HandleScoreUpload.
						SteamUtil.FindLeaderboard(id);
						
						screenState = StateEnum.UploadingScore;

						Console.WriteLine(string.Format("Uploading time of time:{0} coins:{1} dlc:{2} awardments:{3} to {4}", completionTimeInMS, GetNumCollectedCoins(), GetNumPurchasedDLCPacks(), GetNumAwardments(), id));
					}
				}
			}
		}
		#endregion

		#region Entries

		protected void SetupEntries()
		{
			SetupStatsText();

			container.Layout();
		}

		protected void SetupStatsText()
		{
			// Clearing first lets this method rebuild the text without piling up earlier output.
			statsText.ClearString();
			statsText.Append("Coins Collected: ");

			// A complete category is wrapped in "#" on both sides, giving for example "#42/42#";
			// the Cosmic rank uses the same wrapping.
			if (GetNumCollectedCoins() == GetTotalCoins())
				statsText.Append("#");

			statsText.AppendLong(GetNumCollectedCoins());
			statsText.Append("/");
			statsText.AppendLong(GetTotalCoins());

			if (GetNumCollectedCoins() == GetTotalCoins())
				statsText.Append("#");

			statsText.AppendLine(string.Empty);

			statsText.Append("DLC Packs Purchased: ");

			if (GetNumPurchasedDLCPacks() == GetTotalPurchasableDLCPacks())
				statsText.Append("#");

			statsText.AppendLong(GetNumPurchasedDLCPacks());
			statsText.Append("/");
			statsText.AppendLong(GetTotalPurchasableDLCPacks());

			if (GetNumPurchasedDLCPacks() == GetTotalPurchasableDLCPacks())
				statsText.Append("#");

			statsText.AppendLine(string.Empty);

			statsText.Append("Awardments: ");

			if (GetNumAwardments() == GetTotalAwardments())
				statsText.Append("#");

			statsText.AppendLong(GetNumAwardments());
			statsText.Append("/");
			statsText.AppendLong(GetTotalAwardments());

			if (GetNumAwardments() == GetTotalAwardments())
				statsText.Append("#");

			statsText.AppendLine(string.Empty);
			statsText.Append("Time: ");
			StopwatchComponent.AppendTime(statsText, StopwatchComponent.Instance.GetElapsedTime());
			statsText.AppendLine(string.Empty);
			statsText.AppendLine(string.Empty);
			statsText.Append("Rank: ");
			// CalculateRank can set a Steam achievement, so that happens whenever the stats text
			// is built.
			statsText.Append(CalculateRank());
		}

		public int GetNumCollectedCoins()
		{
			return Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.TotalCoinsCollected;
		}

		public int GetTotalCoins()
		{
			return Singleton<SceneManager>.Instance.CurrentScene.Map.TotalCoins;
		}

		public int GetNumPurchasedDLCPacks()
		{
			// Counts every pack in the Purchased state, whether or not it is boss DLC.
			int count = 0;

			Dictionary<string, DLCPack> packs = Singleton<DLCManager>.Instance.Packs;
			foreach (DLCPack pack in packs.Values)
			{
				if (pack.State == DLCPackStateEnum.Purchased)
					count++;
			}

			return count;
		}

		public int GetTotalPurchasableDLCPacks()
		{
			int count = 0;

			Dictionary<string, DLCPack> packs = Singleton<DLCManager>.Instance.Packs;
			foreach (DLCPack pack in packs.Values)
			{
				// The total counts only packs whose data is not boss DLC.
				if (pack.Data.IsBossDLC == false)
					count++;
			}

			return count;
		}

		public int GetNumAwardments()
		{
			int count = 0;

			Dictionary<string, Awardment> awardments = AwardmentManager.Instance.Awardments;
			foreach (Awardment awardment in awardments.Values)
			{
				if (awardment.State == AwardmentDataTypes.AwardmentState.Awarded)
					count++;
			}

			return count;
		}

		public int GetTotalAwardments()
		{
			// The total counts every registered awardment, whatever its state.
			return AwardmentManager.Instance.Awardments.Count;
		}

		protected string CalculateRank()
		{
			string rank;

			// The numerators are cast to float, so a zero total yields NaN or infinity instead of
			// throwing.
			float percentCoins = (float)GetNumCollectedCoins() / GetTotalCoins();
			float percentDLC = (float)GetNumPurchasedDLCPacks() / GetTotalPurchasableDLCPacks();
			float percentAwardments = (float)GetNumAwardments() / GetTotalAwardments();
			
			double elapsedTime = StopwatchComponent.Instance.GetElapsedTime().TotalMilliseconds;
			double cosmicTime = Singleton<CampaignManager>.Instance.Campaign.GetCosmicTime().TotalMilliseconds;

			float percentFinishTime = 0f;
			// Finishing under the campaign's cosmic time scores 1. Otherwise the score falls
			// linearly to 0 at twice the cosmic time. For example, cosmic time 60 minutes and
			// elapsed 90 minutes gives t = 0.5, so the score is 0.5. Exactly matching the cosmic
			// time takes the else branch with t = 0 and still scores 1.
			if (elapsedTime < cosmicTime)
				percentFinishTime = 1f;
			else
			{
				percentFinishTime = MathHelper.Lerp(1f, 0f, (float)((elapsedTime - cosmicTime) / cosmicTime));
				// Beyond twice the cosmic time the Lerp result goes negative, and the clamp holds
				// it at 0.
				percentFinishTime = MathHelper.Clamp(percentFinishTime, 0f, 1f);
			}

			// Equal-weight average of the four ratios; for example 1, 1, 0.5 and 1 gives 0.875,
			// which is rank A.
			float totalPercent = (percentCoins + percentDLC + percentAwardments + percentFinishTime) / 4.0f;

			if (totalPercent < 0.70f)
				rank = "C";
			else if (totalPercent < 0.80f)
				rank = "B";
			else if (totalPercent < 0.90f)
				rank = "A";
			else
			{
				// 90% or more earns S or Cosmic only when coins, DLC and awardments are all
				// complete; for example DLC at 0.8 with the rest at 1 averages 0.95 but stays A.
				if (percentDLC >= 1.0f && 
				    percentCoins >= 1.0f && 
				    percentAwardments >= 1.0f)
				{
					// Cosmic also needs the time score at its maximum, meaning the run finished
					// within the cosmic time.
					if (percentFinishTime >= 1.0f)
					{
						rank = "#Cosmic#";
						AwardmentManager.Instance.SetSteamAchievement("COSMIC");
					}
					else
						rank = "S";
				}
				else
					rank = "A";
			}

			return rank;
		}
		#endregion

		#region Update

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// The on-screen stopwatch stays hidden while this screen shows; BackSelected restores
			// it from the user setting.
			if (!IsExiting)
				StopwatchComponent.Instance.Visible = false;
			
			switch (screenState)
			{
                case StateEnum.Ready:
                case StateEnum.ScoreUploaded:
                case StateEnum.Timeout:
                case StateEnum.NotValidAttempt:
                    {
                        // Input is re-enabled every frame in these states, which undoes
                        // DisableInput once an upload ends.
                        EnableInput(null,
                            new MenuInput(new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back, Buttons.Start },
                                          new List<Keys> { Keys.Enter, Keys.Escape, Keys.Space },
                                          new List<InputAction> { InputAction.Action, InputAction.Jump },
                                          "Done",
                                          BackSelected
                            ),
                            null
                        );
                        break;
                    }
                case StateEnum.UploadingScore:
                    {
                        // Disabling input keeps the player on the screen until the upload succeeds
                        // or times out.
                        DisableInput();
                        float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        HandleScoreUpload(dt);
                        break;
                    }
			}


			UpdateStatus();
		}

		protected void HandleScoreUpload(float dt)
		{
			if (SteamUtil.IsActive)
			{
				// The upload is called again each frame until it returns true. The timeout is
				// reduced after the call, so success on the frame that crosses zero still counts.
				bool success = SteamUtil.UploadScore(completionTimeInMS, GetNumCollectedCoins(), GetNumPurchasedDLCPacks(), GetNumAwardments());

				timeout -= dt;

				if (success)
				{
					Console.WriteLine("Successfully attempted score upload.");
					screenState = StateEnum.ScoreUploaded;
				}
				else
				{
					// Failed attempts change nothing until the five-second budget is used up.
					if (timeout <= 0.0f)
					{
						Console.WriteLine("Score upload failed (timeout).");
						screenState = StateEnum.Timeout;
					}
				}
			}
			else
			{
				// Without Steam the screen goes straight to Timeout with no waiting.
				Console.WriteLine("Score upload failed (no Steam connection).");
				screenState = StateEnum.Timeout;
			}
		}

		protected void UpdateStatus()
		{
			statusText.ClearString();

			switch (screenState)
			{
				case StateEnum.UploadingScore:
                {
                    statusText.Append("Uploading score...");
                    break;
				}
                case StateEnum.Timeout:
                {
                    statusText.Append("Timeout uploading score");
                    break;
                }
                case StateEnum.NotValidAttempt:
                {
                    statusText.Append("Finish the game in one session to upload your score!");
                    break;
                }
                case StateEnum.Ready:
                case StateEnum.ScoreUploaded:
                {
                    statusText.Append("Score uploaded");
                    break;
                }
			}

			// The status box is sized to its text each frame, 5% wider and the same height, so the
			// layout is redone after every size change.
			statusText.SetSize(statusText.MeasureString() * new Vector2(1.05f, 1f));
			container.Layout();
		}
		
		#endregion
		
		#region Input

		protected bool IsValidAttempt()
		{
			return StopwatchComponent.Instance.IsValidTime;
		}

		protected LeaderboardScreen.LeaderboardTypeEnum GetLeaderboardType()
		{
			// 100% means coins, DLC packs and awardments are all complete; finish time plays no
			// part.
			if (GetNumCollectedCoins() == GetTotalCoins() &&
			    GetNumPurchasedDLCPacks() == GetTotalPurchasableDLCPacks() &&
			    GetNumAwardments() == GetTotalAwardments())
			{
				return LeaderboardScreen.LeaderboardTypeEnum.OneHundredPercent;
			}

			return LeaderboardScreen.LeaderboardTypeEnum.AnyPercent;
		}

		private void BackSelected(PlayerIndex playerIndex)
		{
            // Restores the timer's visibility that Update hid, following the user's ShowTimer
            // setting, before the screen exits.
            StopwatchComponent.Instance.Visible = DLCSaveManager.Instance.DLCUserSettings.ShowTimer;
			ExitScreen();
		}

		#endregion
	}
}
