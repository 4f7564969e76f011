/*
 * Keeps a name-keyed table of DLC packs and moves each pack between Locked, Visible and Purchased.
 * LoadContent fills the table from the content manifest, then ResetAllPacks returns every pack to
 * its starting state and makes four packs visible. SetAllPackStates and SetPackState restore
 * states from save data, and GetAllPackStates writes them back out. Buying a pack spends from the
 * current scene's player inventory. Lookups of names that are not in the table never throw: they
 * fall back to a default or do nothing.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Core;
using DLCLib.Campaigns;
using static DLCLib.Save.SaveData;
using DLCLib.Audio;
using GameStateManagement;
using Microsoft.Xna.Framework;
using DLCDataTypes;

namespace DLCLib.DLC
{
	public class DLCManager : Singleton<DLCManager>
	{
		#region Fields
		/// <summary>
		/// Keyed by each pack's DLCPackData.Name.
		/// </summary>
		protected Dictionary<string, DLCPack> packs;
		#endregion

		#region Properties
		public Dictionary<string, DLCPack> Packs { get { return packs; } }
		#endregion

		#region Init
		public DLCManager()
		{
			packs = new Dictionary<string, DLCPack>();
		}
		#endregion
		
		#region LoadContent
		public void LoadContent()
		{
			// Unload existing packs
			packs.Clear();

			// Load all the packs from the files found in the directory
			List<string> files = ContentUtils.LoadContentManifest(DLCContentManager.Instance.CampaignContentManager, "manifest");
			string directory = Path.Combine("data", "dlc");
			// GetDirectoryName returns the full parent path, so files in subfolders of data/dlc
			// are skipped. The manifest must use the same path separator as Path.Combine, because
			// this is a plain string comparison.
			var dlcFiles = files.Where((file) => Path.GetDirectoryName(file).Equals(directory));
			foreach (var dlcFile in dlcFiles)
			{
				DLCPackData packData = DLCContentManager.Instance.Load<DLCPackData>(dlcFile);
				DLCPack pack = new DLCPack(packData);
				// Dictionary.Add throws on a duplicate pack name, which stops the load with only
				// part of the table filled.
				this.packs.Add(packData.Name, pack);
			}

			// Without this reset, freshly loaded packs would not get the default unlocks.
			ResetAllPacks();
		}

		public void ResetAllPacks()
		{
			foreach (DLCPack pack in packs.Values)
			{
				pack.Reset();
			}

			// Unlock some packs by default
			this.UnlockPack("pause", false);
			this.UnlockPack("movement", false);
			this.UnlockPack("animation", false);
			this.UnlockPack("audio", false);
		}
		#endregion

		#region Set State
		public void SetAllPackStates(List<DLCPackSaveData> packStates)
		{
			foreach (DLCPackSaveData state in packStates)
			{
				DLCPack pack;
				// Save entries for packs that are not loaded leave pack null and are skipped.
				// Loaded packs that are missing from the list keep their current state.
				packs.TryGetValue(state.Name, out pack);
				if (pack != null)
				{
					// The pack is rebuilt from Reset. Pack.Unlock is called directly rather than
					// UnlockPack, so restoring a save raises no notification and no campaign
					// callback.
					pack.Reset();

					switch (state.State)
					{
						case DLCPackStateEnum.Locked: break;
						case DLCPackStateEnum.Visible:
							pack.Unlock();
							break;
						case DLCPackStateEnum.Purchased:
							pack.Unlock();
							pack.Purchase();
							break;
					}
				}
			}
		}

		public void SetPackState(string name, DLCPackStateEnum state)
		{
			DLCPack pack;
			this.packs.TryGetValue(name, out pack);
			if (pack != null)
			{
				pack.Reset();

				switch (state)
				{
					case DLCPackStateEnum.Locked: break;
					case DLCPackStateEnum.Visible:
						pack.Unlock();
						break;
					case DLCPackStateEnum.Purchased:
						pack.Unlock();
						pack.Purchase();
						break;
				}
			}
		}
		#endregion
		
		#region Purchase
		/// <summary>
		/// Returns true only when a Visible pack is paid for. For example, in trial mode a request
		/// for "plants" shows the upsell box and returns false without touching the inventory.
		/// </summary>
		public bool PurchasePack(string name)
		{
			bool result = false;
			
			if (name.Equals("psychological") && TrialManager.Instance.IsTrial)
			{
				MessageBoxScreen msgBox = new MessageBoxScreen("The Psychological Warfare Pack is only available to players who have purchased the full version of DLC Quest! \n \nPress A"
					+ " to purchase the full version.");
				msgBox.Accepted += new EventHandler<GameStateManagement.PlayerIndexEventArgs>(msgBox_Accepted);
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
				return result;
			}
			if (name.Equals("plants") && TrialManager.Instance.IsTrial)
			{
				MessageBoxScreen msgBox = new MessageBoxScreen("The Plants Pack is only available to players who have purchased the full version of Live Freemium or Die! \n \nPress A"
					+ " to purchase the full version.");
				msgBox.Accepted += new EventHandler<GameStateManagement.PlayerIndexEventArgs>(msgBox_Accepted);
				DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
				return result;
			}
			
			// This is read before the pack lookup, so a current scene with a player is required
			// even when the name is unknown.
			Player currentPlayer = SceneManager.Instance.CurrentScene.Player;
			DLCPack pack;
			this.packs.TryGetValue(name, out pack);
			// Locked or already Purchased packs, and unknown names, return false with no sound.
			if (pack != null && pack.State == DLCPackStateEnum.Visible)
			{
				if (currentPlayer.Inventory.MakePurchase(pack.Data.Cost, pack.Data.IsBossDLC))
				{
					pack.Purchase();
					Awardments.AwardmentUtil.CheckStandardDLCPurchasedAwardment();
					Awardments.AwardmentUtil.CheckBigSpenderAwardment();
					Awardments.AwardmentUtil.CheckAllDLCPurchasedAwardment();
					DLCAudioManager.Instance.PlaySound(Sounds.dlc_pack_buy.ToString());
				
					result = true;
				}
				else
				{
					DLCAudioManager.Instance.PlaySound(Sounds.menu_negative.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Opens the marketplace for whichever player accepted the trial message box.
		/// </summary>
		void msgBox_Accepted(object sender, PlayerIndexEventArgs e)
		{
			TrialManager.Instance.ShowMarketPlace(e.PlayerIndex);
		}
		#endregion
		
		#region Is Check
		/// <summary>
		/// defaultIfNotFound is used only for names that are not loaded. Known packs report whether
		/// their state is exactly Purchased.
		/// </summary>
		public bool IsPurchased(string name, bool defaultIfNotFound)
		{
			bool result = defaultIfNotFound;

			DLCPack pack;
			this.packs.TryGetValue(name, out pack);
			if (pack != null)
			{
				result = (pack.State == DLCPackStateEnum.Purchased);
			}

			return result;
		}

		/// <summary>
		/// Both Visible and Purchased count as unlocked, and unknown names return false.
		/// </summary>
		public bool IsUnlocked(string name)
		{
			bool result = false;
			
			DLCPack pack;
			this.packs.TryGetValue(name, out pack);
			if (pack != null)
			{
				result = (pack.State == DLCPackStateEnum.Visible || pack.State == DLCPackStateEnum.Purchased);
			}

			return result;
		}
		#endregion
		
		#region Unlock
		public void UnlockPack(string name)
		{
			UnlockPack(name, true);
		}

		public void UnlockPack(string name, bool notify)
		{
			DLCPack pack;
			this.packs.TryGetValue(name, out pack);
			// Only Locked packs change, so repeated calls are no-ops. Both the toast and the
			// campaign callback fire once per Locked-to-Visible change.
			if (pack != null && pack.State == DLCPackStateEnum.Locked)
			{
				pack.Unlock();

				if (notify)
				{
					// Notify player of new item
					Notifications.Notification notification = new Notifications.Notification()
					{
						Title = "New DLC Pack Available",
						Description = pack.Data.DisplayName,
						Texture = SceneManager.Instance.CurrentScene.AssetManager.DLCSpriteSheet.Texture,
						SourceRectangle = SceneManager.Instance.CurrentScene.AssetManager.DLCSpriteSheet.SourceRectangle(pack.Data.IconName),
						Tint = Color.White,
						CueName = Sounds.toast_up.ToString()
					};
					Notifications.NotificationManager.Instance.AddNotification(notification);
				}

				// Update LockedIn DLCs on the Campaign
				CampaignManager.Instance.Campaign.OnDLCUnlock();
			}
		}
		#endregion
		
		#region Save Support
		/// <summary>
		/// Appends one entry per loaded pack to the caller's list without clearing it first.
		/// </summary>
		internal void GetAllPackStates(ref List<DLCPackSaveData> packStates)
		{
			foreach (var pack in this.packs)
			{
				packStates.Add(new DLCPackSaveData()
				{
					Name = pack.Value.Data.Name,
					State = pack.Value.State
				});
			}
		}
		#endregion
	}
}
