/*
 * Handles trigger volumes in the world. Each public static method takes the TriggerVolume that
 * fired and checks DLC pack state or the current scene's event list. Depending on the result, it
 * shows a HUD button callout, queues a message box, plays a cutscene through NISManager, changes
 * music or moves the player. The string event keys are stored in the scene's EventList and control
 * the order of progress: the fake ending has to be complete before the ban wall responds, and
 * BANWALL_COMPLETE_STR has to be recorded before the rocks do. Some flows chain message boxes
 * through Accepted and Cancelled handlers and share the static BossTriggerVolume and
 * JumpCueCleared fields. Many handlers disable their volume so they fire only once.
 */
using System.Collections.Generic;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.Physics;
using DLCLib.Save;
using DLCLib.Scripts.LFOD;
using DLCLib.Screens;

using Core;
using Tweaker;

using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DLCLib.Scripts;
using DLCLib.World;
using Awardments;

namespace DLCLib.World
{
	public class TriggerUtil
	{
		/// <summary>
		/// Added to the scene event list only when the renamed player's ban wall box is accepted.
		/// Once it is present, the ban wall callout and examine stop responding, and the rock
		/// callout and examine become active.
		/// </summary>
		public static readonly string BANWALL_COMPLETE_STR = "banwall_complete";
		/// <summary>
		/// Recorded by ExamineRocks each time it runs while its conditions hold.
		/// </summary>
		public static readonly string ROCKS_DISCOVERED_STR = "rocks_discovered";

		/// <summary>
		/// Upper bound passed to Lerp in SnowRejection. The tweak range lets it be tuned from 0 to
		/// 10.
		/// </summary>
		[TweakFloat(0f, 10f)]
		public static float SNOW_REJECTION_SPEED = 0.5f;

		/// <summary>
		/// Kept in the scene event list so the Roy cutscene plays at most once, even if another
		/// volume calls TriggerRoy.
		/// </summary>
		public static readonly string ROY_TRIGGERED_STR = "roy_triggered";

		/// <summary>
		/// Set by CalloutBossDoor every time it runs and read by msgBox_AcceptedStartBossFight to
		/// disable the door. The callout must therefore have run before the fight is confirmed, or
		/// that read finds null.
		/// </summary>
		public static TriggerVolume BossTriggerVolume;

		/// <summary>
		/// ShowJumpCue shows its prompt only while this is false. ClearJumpCue sets it back to
		/// true.
		/// </summary>
		public static bool JumpCueCleared = true;

		
		public static void TriggerRoy(TriggerVolume volume)
		{
			// The volume is disabled before the event check, so it stops firing even when Roy was
			// already triggered.
			volume.Enabled = false;
			if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(ROY_TRIGGERED_STR))
			{
				Singleton<SceneManager>.Instance.CurrentScene.AddEvent(ROY_TRIGGERED_STR);
				Singleton<SceneManager>.Instance.CurrentScene.NISManager.Play("roy_spikes", null);
			}
		}

		public static void UnlockWallJumpPack(TriggerVolume volume)
		{
			Singleton<DLCLib.DLC.DLCManager>.Instance.UnlockPack("walljump");
		}

		/// <summary>
		/// The zone changes only when zoneABB contains the player's physics box. Otherwise the call
		/// does nothing and the current zone is kept.
		/// </summary>
		public static void ZoneCollide(AABB zoneABB, string zoneName)
		{
			if (zoneABB.Contains(Singleton<SceneManager>.Instance.CurrentScene.Player.GetPhysicsObject().AABB))
			{
				Singleton<SceneManager>.Instance.CurrentScene.SetZone(zoneName);
			}
		}

		public static void TriggerShepherdEncounter(TriggerVolume volume)
		{
			// The encounter runs only while the plants pack is not unlocked. Once it is unlocked,
			// the volume stays enabled but does nothing.
			if (!Singleton<DLCLib.DLC.DLCManager>.Instance.IsUnlocked("plants"))
			{
				volume.Enabled = false;
				Singleton<SceneManager>.Instance.CurrentScene.NISManager.Play("shepherd_encounter", ShepherdEncounter.SpawnZombieSheep);
			}
		}

		public static void TriggerShepherdDefeat(TriggerVolume volume)
		{
			// Gated on the plants purchase rather than on unlocking. Sheep spawning is stopped
			// before the defeat cutscene starts.
			if (Singleton<DLCLib.DLC.DLCManager>.Instance.IsPurchased("plants", false))
			{
				volume.Enabled = false;
				ShepherdEncounter.EndSpawnZombieSheep();
				Singleton<SceneManager>.Instance.CurrentScene.NISManager.Play("shepherd_defeat", ShepherdEncounter.AfterShepherdDefeat);
			}
		}

		public static void CalloutBanWall(TriggerVolume volume)
		{
			// Uses the same condition as ExamineBanWall, so a prompt is shown exactly when
			// examining would do something.
			if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR)
				&& !Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR))
			{
				Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
			}
		}

		/// <summary>
		/// Returns true whenever the condition held and one of the two boxes was queued. Returns
		/// false when the wall is not examinable yet, or no longer.
		/// </summary>
		public static bool ExamineBanWall(TriggerVolume volume)
		{
			if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR)
				&& !Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR))
			{
				var scene = Singleton<SceneManager>.Instance.CurrentScene;
				// did the player buy the name change DLC after the fake ending to get around the ban wall?
				if (Singleton<DLC.DLCManager>.Instance.IsPurchased("namechange", false))
				{
					// then message the player with the following prompt
					volume.Enabled = false;
					MessageBoxScreen msgBox = new MessageBoxScreen("Name: #" + DLCPurchaseEventUtil.PLAYER_NEW_NAME + "#\nStatus: #NEW PLAYER#\n\nWelcome, #" + DLCPurchaseEventUtil.PLAYER_NEW_NAME + "#!\n");
					List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
					List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
					List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
					// Every listed button, key and action maps to the single "Okay" input, which
					// calls OnAccept. So any way of dismissing the box raises Accepted.
					msgBox.SetInputs(null, new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
						name: "Okay",
						action: msgBox.OnAccept), null);
					// Only this path finishes the ban wall, through deactivating it and recording
					// BANWALL_COMPLETE_STR.
					msgBox.Accepted += msgBox_AcceptedDeactivateBanWall;
					DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
				}
				else
				{
					// The volume stays enabled here, so the player can examine again. Accepting
					// only unlocks "namechange", and the wall opens only after IsPurchased reports
					// it on a later examine.
					MessageBoxScreen msgBox = new MessageBoxScreen("Applies To: #Player#\nStatus: #BANNED#\nReason: Let's see you buy your way out of this one! \n\n- Shopkeep\n\nTime until ban is lifted: #Never#");
					List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
					List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
					List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
					msgBox.SetInputs(null, new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
						name: "Okay",
						action: msgBox.OnAccept), null);
					msgBox.Accepted += msgBox_AcceptedUnlockNameChangePack;
					DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
				}
				return true;
			}
			return false;
		}

		//unlocks the "namechange" pack if the player clicks the "okay" button on the message box
		static void msgBox_AcceptedUnlockNameChangePack(object sender, PlayerIndexEventArgs e)
		{
			// Guards against unlocking the pack a second time when the banned box is accepted
			// repeatedly.
			if (!Singleton<DLC.DLCManager>.Instance.IsUnlocked("namechange"))
				Singleton<DLC.DLCManager>.Instance.UnlockPack("namechange");
		}

		//deactivate banwalls And add the event to the scene event list if the player clicks the "okay" button on the message box
		static void msgBox_AcceptedDeactivateBanWall(object sender, PlayerIndexEventArgs e)
		{
			// The walls are deactivated before the event is recorded. After this, the ban wall
			// handlers return early and the rock handlers start responding.
			Singleton<SceneManager>.Instance.CurrentScene.DeactivateBanWalls();
			Singleton<SceneManager>.Instance.CurrentScene.AddEvent(BANWALL_COMPLETE_STR);
		}

		
		public static void CalloutRocks(TriggerVolume volume)
		{
			// The callout shows only after the ban wall is done and while the player has no
			// mattock. This matches ExamineRocks.
			if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR) && !Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasMattock)
			{
				Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
					Buttons.X, InputAction.Action, "Examine");
			}
		}

		/// <summary>
		/// This box has no Accepted handler. The event and the hidden MattockProp take effect as
		/// soon as the box is queued, not when it is dismissed. The volume is left enabled, so
		/// examining again repeats these steps while the player still lacks the mattock.
		/// </summary>
		public static bool ExamineRocks(TriggerVolume volume)
		{
			if (Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR) && !Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasMattock)
			{
				var msgBox = new MessageBoxScreen("A note is taped to the rocks:\n\n" +
											"I've blocked the way forward! And this time I'm not selling you the DLC to help you!\n\n" +
											"- Shopkeep\n\nPS: Don't even think of looking for a pickaxe in the caves.");
				List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
				List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
				List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
				msgBox.SetInputs(inputs: new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
					name: "Grumble grumble...",
					action: msgBox.OnAccept));
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
				Singleton<SceneManager>.Instance.CurrentScene.AddEvent(ROCKS_DISCOVERED_STR);
				Singleton<SceneManager>.Instance.CurrentScene.MattockProp.IsActive = false;
				return true;
			}
			return false;
		}

		
		public static void SnowRejection(TriggerVolume volume)
		{
			// Season pass owners are never pushed back.
			if (Singleton<DLC.DLCManager>.Instance.IsPurchased("seasonpass", false))
				return;
			Player player = Singleton<SceneManager>.Instance.CurrentScene.Player;
			// Worked example: with SNOW_REJECTION_SPEED 0.5 and the player 2.5 units right of the
			// volume's left edge, t = 2.5 / 5 = 0.5 and magnitude = 0.25. XNA's Lerp does not
			// clamp, so at 10 units the magnitude is 1.0, and left of the edge it turns negative.
			var relativePos = player.GetPhysicsObject().Position.X - volume.GetPhysicsObject().AABB.TopLeft.X;
			var magnitude = MathHelper.Lerp(0, SNOW_REJECTION_SPEED, relativePos / 5.0f);
			// The value is subtracted from the current X velocity on every call, so the push
			// builds up while the player stays in the volume.
			Singleton<SceneManager>.Instance.CurrentScene.Player.GetPhysicsObject().Velocity -= new Vector2(magnitude, 0f);
		}

		
		public static void CalloutBossDoor(TriggerVolume volume)
		{
			// Remembered here so the boss fight handler can disable this volume after the later
			// confirmation box.
			BossTriggerVolume = volume;

			Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
				Buttons.X, InputAction.Action, "Open");
		}

		public static void ActivateBossDoor(TriggerVolume volume)
		{
			int num = BossFight.NUM_COINS_REQUIRED;

			// if the player has enough coins, show a prompt notifying the player how much it will cost
			if (Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.Coins >= num)
			{
				MessageBoxScreen msgBox = new MessageBoxScreen("It will cost you at least, oh let's say, #" + num + " coins# to face me!\n- Shopkeep");
				List<Buttons> buttons = new List<Buttons> { Buttons.A };
				List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter };
				List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
				// The second MenuInput maps B, Back and Escape to OnCancel with no valid actions.
				// No Cancelled handler is attached, so "Not Yet" just closes the box.
				List<Buttons> yButtonMap = new List<Buttons> { Buttons.B, Buttons.Back };
				List<Keys> yKeyMap = new List<Keys> { Keys.Escape };
				msgBox.SetInputs(inputs: new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
					name: "Righto",
					action: msgBox.OnAccept),
					yInputs: new MenuInput(buttonMapping: yButtonMap, keyMapping: yKeyMap, validInputs: new List<InputAction>(),
					name: "Not Yet",
					action: msgBox.OnCancel));
				msgBox.Accepted += msgBox_AcceptedTakeCoins;
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
			}
			// if the player doesn't have enough coins, let him know
			else
			{
				MessageBoxScreen msgBox = new MessageBoxScreen("It will cost you at least, oh let's say, #" + num + " coins# to face me!\n- Shopkeep");
				List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
				List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
				List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
				msgBox.SetInputs(inputs: new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
					name: "Gah! Fine.",
					action: msgBox.OnAccept));
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
			}
		}


		/// <summary>
		/// Shown after the cost box is accepted. Both Accepted and Cancelled lead to the fight, so
		/// dismissing this box in any way starts it.
		/// </summary>
		static void msgBox_AcceptedTakeCoins(object sender, PlayerIndexEventArgs e)
		{
			MessageBoxScreen msgBox = new MessageBoxScreen("Perfect! I'll just take those coins now...\nOh, and I think I'll take that pickaxe and your wall jump DLC too. " +
				"Just to be safe.\n\n- Shopkeep");
			List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
			List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
			List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
			msgBox.SetInputs(inputs: new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
				name: "Let's Do This!",
				action: msgBox.OnAccept));
			msgBox.Accepted += msgBox_AcceptedStartBossFight;
			msgBox.Cancelled += msgBox_AcceptedStartBossFight;
			DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
		}

		static void msgBox_AcceptedStartBossFight(object sender, PlayerIndexEventArgs e)
		{
			// Depends on CalloutBossDoor having stored the volume earlier.
			BossTriggerVolume.Enabled = false;
			Scene currentScene = Singleton<SceneManager>.Instance.CurrentScene;
			// Game data is saved before door locks change and the coin drain animation starts.
			// This method itself only animates the HUD with the current coin count and does not
			// change Inventory.Coins.
			DLCSaveManager.Instance.SaveGameData();
			currentScene.SetAllDoorLocks(false);
			currentScene.HUDManager.CoinDisplay.AnimateCoinDrain(currentScene.Player.Inventory.Coins);
			// The full intro plays the first time and the quick intro afterwards. Both hand
			// BossFight.StartBossFight to NISManager.Play.
			if (!BossFight.StartedBossFightOnce)
			{
				currentScene.NISManager.Play("boss_fight_start", BossFight.StartBossFight);
			}
			else
			{
				currentScene.NISManager.Play("boss_fight_start_quick", BossFight.StartBossFight);
			}
		}

		
		public static void AwardDiedInPit(TriggerVolume volume)
		{
			AwardmentUtil.AwardDiedInPitAwardment();
		}

		public static void ActivateForest(TriggerVolume volume)
		{
			// get the scene
			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
			// Filled only in the purchased branch by LocatorManager.GetPosition.
			Vector2 dest;
			// if the player has the map DLC
			if (Singleton<DLC.DLCManager>.Instance.IsPurchased("map", false))
			{
				// set the destination of the forest entrance to the other side of the forest
				scene.LocatorManager.GetPosition("map_teleport_player_dest", out dest);
				// set to late game music
				Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.LateGame);
				// start the fade out and in animation that teleports the player
				FadeOutAndInTeleport(dest, volume, false);
			}
			// If the player doesn't have the map DLC, tell him that he needs it to access the other side of forest
			else
			{
				// message box that lets the player know they need the map DLC to continue
				MessageBoxScreen msgBox = new MessageBoxScreen("You require DLC. \n\n" +
				                                               "The forest is very dense. You will need a map to access the other side!");
				// Both Accepted and Cancelled unlock the map pack. Teleporting still depends on
				// IsPurchased on the next activation, and this volume is never disabled in this
				// branch.
				msgBox.Accepted += mapPackMsgBox_Accepted;
				msgBox.Cancelled += mapPackMsgBox_Accepted;
				List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
				List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
				List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
				msgBox.SetInputs(null, new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
					name: "Okay",
					action: msgBox.OnAccept), null);
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
			}
		}

		/// <summary>
		/// Timeline: at 0 s the volume is disabled and the screen fades to black over 0.5 s. At 0.5
		/// s a second 0.5 s timer starts. At 1.0 s the player is teleported, the fade back in
		/// starts, the volume is re-enabled and daytime is set, so the volume cannot retrigger
		/// during the transition.
		/// </summary>
		static void FadeOutAndInTeleport(Vector2 destination, TriggerVolume volume, bool swithToDayTime)
		{
			// disable the teleport trigger for a moment
			volume.Enabled = false;
			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

			// fade out the screen to black
			scene.EffectsManager.FadeScreen(Color.Transparent, Color.Black, 0.5f);
			// create a timer for .5 seconds
			scene.Timers.Create(0.5f, false, delegate (Timer delay) {
				// create a second timer while the screen is black
				scene.Timers.Create(0.5f, false, delegate (Timer fadeIn) {
					// teleport the player to the other side of the forest
					scene.Player.Teleport(destination);
					// fade the screen back in
					scene.EffectsManager.FadeScreen(Color.Black, Color.Transparent, 0.5f);
					//re-enable the teleporation trigger
					volume.Enabled = true;
					// Applied in the same callback as the teleport. ActivateForest passes false
					// and ActivateNightForest passes true.
					scene.SetDaytime(swithToDayTime);
				});
			});
		}

		static void mapPackMsgBox_Accepted(object sender, PlayerIndexEventArgs e)
		{
			Singleton<DLC.DLCManager>.Instance.UnlockPack("map");
		}

		// called when the player enters the end game volume
		public static void EndGame(TriggerVolume volume)
		{
			// the player already finished the ending sequence
			bool playerCompletedEnding = false;

			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

			// disable the volume so that this method won't be called over and over
			volume.Enabled = false;
			System.Console.WriteLine("End game!");

			// if the player purchased the real ending pack
			if (Singleton<DLC.DLCManager>.Instance.IsPurchased("realending", false))
			{
				System.Console.WriteLine("Player has Real Ending pack, play an ending");
				// if the player purchased the real ending pack and has the horse armor, they finish the good ending.
				if (Singleton<DLC.DLCManager>.Instance.IsPurchased("horsearmor", false))
				{
					if (playerCompletedEnding)
					{
						DLCLib.Scripts.EndGame.OnGoodEndingComplete();
					}
					else
					{
						scene.NISManager.Play("good_ending", DLCLib.Scripts.EndGame.OnGoodEndingComplete);
					}
				}
				// if the player purchased the real ending pack but does not have the horse armor, they finish the bad ending.
				else
				{
					if (playerCompletedEnding)
					{
						DLCLib.Scripts.EndGame.OnBadEndingComplete();
					}
					else
					{
						scene.NISManager.Play("bad_ending", DLCLib.Scripts.EndGame.OnBadEndingComplete);
					}
				}
			}
			// if the player didn't purchase the real ending pack, they finish the fake ending
			else
			{
				System.Console.WriteLine("Player does not have Real Ending pack, play fake ending");
				// The fake ending's completion callback is the step that the ban wall handlers
				// wait on through FAKE_ENDING_COMPLETE_STR.
				scene.NISManager.Play("fake_ending", DLCLib.Scripts.EndGame.OnFakeEndingComplete);
			}
		}

		/// <summary>
		/// Mirrors ActivateForest but checks the "nightmap" pack, plays General music and passes
		/// true so the scene switches to daytime after the teleport.
		/// </summary>
		public static void ActivateNightForest(TriggerVolume volume)
		{
			Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
			Vector2 dest;
			if (Singleton<DLC.DLCManager>.Instance.IsPurchased("nightmap", false))
			{
				scene.LocatorManager.GetPosition("nightmap_teleport_player_dest", out dest);
				Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
				FadeOutAndInTeleport(dest, volume, true);
			}
			else
			{
				MessageBoxScreen msgBox = new MessageBoxScreen("You require DLC. \n\n" +
				                                               "It's now night time in the forest. You will need to buy the night version of the map to access the other side!");
				// As in ActivateForest, every way of closing this box unlocks "nightmap".
				// Teleporting still requires it to be purchased.
				msgBox.Accepted += nightMapMsgBox_Accepted;
				msgBox.Cancelled += nightMapMsgBox_Accepted;
				List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
				List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
				List<InputAction> actions = new List<InputAction> { InputAction.Action, InputAction.Jump };
				msgBox.SetInputs(null, new MenuInput(buttonMapping: buttons, keyMapping: keys, validInputs: actions,
					name: "Okay",
					action: msgBox.OnAccept), null);
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
			}
		}

		static void nightMapMsgBox_Accepted(object sender, PlayerIndexEventArgs e)
		{
			Singleton<DLC.DLCManager>.Instance.UnlockPack("nightmap");
		}

		public static void ActivateBush(TriggerVolume volume)
		{
			// Only writes to the console. No box, callout or state change happens here.
			System.Console.WriteLine("You'll need a sword to cut through this bush. Check with the town's blacksmith");
		}

		public static void UnlockDoubleJumpPack(TriggerVolume volume)
		{
			Singleton<DLC.DLCManager>.Instance.UnlockPack("doublejump");
		}

		public static void AwardHidden(TriggerVolume volume)
		{
			Awardments.AwardmentManager.Instance.Award("hidden");
		}
		
		public static void TriggerRandomEncounter(TriggerVolume volume)
		{
			// Disabled before handing off, so this volume starts the encounter only once.
			volume.Enabled = false;
			RandomEncounter.TriggerRandomEncounter(volume);
		}

		public static void TriggerMusicCave(TriggerVolume volume)
		{
			Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Cave);
		}

		public static void TriggerMusicGeneral(TriggerVolume volume)
		{
			Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
		}
		
		public static void CalloutForest(TriggerVolume volume)
		{
			// Unlike the ban wall and rock callouts, the forest, night forest and bush prompts are
			// shown unconditionally.
			Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
				Buttons.X, InputAction.Action, "Examine");
		}

		public static void CalloutNightForest(TriggerVolume volume)
		{
			Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
				Buttons.X, InputAction.Action, "Examine");
		}

		public static void CalloutBush(TriggerVolume volume)
		{
			Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
				Buttons.X, InputAction.Action, "Examine");
		}

		public static void ClearJumpCue(TriggerVolume volume)
		{
			JumpCueCleared = true;
		}

		public static void ShowJumpCue(TriggerVolume volume)
		{
			// Needs both a false JumpCueCleared and the "movement" purchase. ClearJumpCue turning
			// the flag back on hides the prompt on later calls.
			if (!JumpCueCleared && Singleton<DLC.DLCManager>.Instance.IsPurchased("movement", true))
			{
				Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(volume.GetPhysicsObject().Position,
					Buttons.A, InputAction.Jump, "Jump");
			}
		}
	}
}
