/*
 * Loads and saves a UserSettings object as XML through a shared save device, and tracks whether
 * storage is usable. Initialize hooks the device's cancel and disconnect events, prompts for a
 * device, updates it once and tries to load. Until a load happens or the user cancels selection,
 * Update retries each frame, and a finished load raises InitialLoadComplete through
 * OnLoadSettings. Save failures and a cancelled selection turn off IsSavingEnabled and lead to a
 * notice from Update.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using EasyStorage;

namespace Core
{
	public class SaveManager : IGameComponent, IUpdateable
	{
		#region Events
		public event EventHandler<EventArgs> InitialLoadComplete;
		public event EventHandler<EventArgs> EnabledChanged;
		public event EventHandler<EventArgs> UpdateOrderChanged;
		#endregion

		#region Fields
		/// <summary>
		/// File name of the settings XML inside DataSaveDirectory, shared by LoadSettings and
		/// SaveSettings.
		/// </summary>
		protected static string SETTINGS_FILENAME = "UserSettings.xml";

		protected SaveDevice saveDevice;

		protected UserSettings userSettings;

		private bool enabled = true;
		private int updateOrder = 0;

		// prevents repeated IsReady calls.
		protected bool loadedSettings = false;

		// prevents repeated UI popups.
		protected bool notifiedUserAboutStorageError = false;
		protected bool notifiedUserAboutStorageCancelled = false;

		/// <summary>
		/// Also lets TryLoadSettings finish without a ready device.
		/// </summary>
		protected bool userCancelledSaveDeviceSelection;
		/// <summary>
		/// Set when SaveSettings fails or finds the device not ready; nothing in this class clears
		/// it.
		/// </summary>
		protected bool storageErrorOccurred;

		// Set to true when either conditions are met:
		// 1. Settings are loaded
		// 2. User cancels save device selection
		protected bool initialized;
		#endregion

		#region Properties
		public virtual bool IsSavingEnabled()
		{
			return !storageErrorOccurred && !userCancelledSaveDeviceSelection;
		}

		#region IGameComponent, IUpdateable Members
		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				// Events fire only on an actual change, and with null arguments.
				if (this.enabled != value)
				{
					this.enabled = value;

					if (this.EnabledChanged != null)
					{
						this.EnabledChanged(this, null);
					}
				}
			}
		}

		public int UpdateOrder
		{
			get { return this.updateOrder; }
			set
			{
				if (this.updateOrder != value)
				{
					this.updateOrder = value;

					if (this.UpdateOrderChanged != null)
					{
						this.UpdateOrderChanged(this, null);
					}
				}
			}
		}
		#endregion

		public string DataSaveDirectory
		{
			get;
			set;
		}

		public UserSettings UserSettings
		{
			get { return this.userSettings; }
		}

		public bool IsInitialLoadComplete
		{
			get;
			protected set;
		}
		#endregion

		public SaveManager()
		{
			DataSaveDirectory = "SaveData";
		}

		public virtual void Initialize()
		{
			// The flag is set only after the first load attempt, so later calls do nothing.
			if (!this.initialized)
			{
				SharedSaveDevice sharedSaveDevice = new SharedSaveDevice();
				this.saveDevice = sharedSaveDevice;

				// These take precedence for all of the passed devices
				sharedSaveDevice.DeviceSelectorCanceled += new EventHandler<SaveDeviceEventArgs>(sharedSaveDevice_DeviceSelectorCanceled);
				// Handlers run in subscription order, so the handler above records the cancel
				// before this one sets the response to Noop; disconnects get Noop with no flag
				// change.
				sharedSaveDevice.DeviceSelectorCanceled += (s, e) => e.Response = SaveDeviceEventResponse.Noop;
				sharedSaveDevice.DeviceDisconnected += (s, e) => e.Response = SaveDeviceEventResponse.Noop;

				PromptForStorage();
				// Advancing the device once here gives it a chance to become ready before
				// GuaranteeLoadSettings checks IsReady.
				this.saveDevice.Update(new GameTime());	// Process the first update.
				GuaranteeLoadSettings();
				initialized = true;
			}
		}

		protected void GuaranteeLoadSettings()
		{
			// With one attempt the loop calls TryLoadSettings at most once.
			int maxAttempts = 1;
			int currentAttempts = 0;

			while (currentAttempts < maxAttempts && !this.loadedSettings)
			{
				TryLoadSettings();
				++currentAttempts;
			}

			Console.WriteLine((this.loadedSettings ? "Loaded" : "FAILED to load") + " settings after " + currentAttempts + " attempts.");

			// Defaults keep UserSettings non-null right after Initialize, while loadedSettings
			// stays false so Update keeps retrying.
			if (!this.loadedSettings)
			{
				LoadSettings();
			}
		}

		protected void OnInitialLoadComplete()
		{
			if (InitialLoadComplete != null)
			{
				InitialLoadComplete(this, EventArgs.Empty);
			}

			// The flag is set after subscribers run, so a handler reading IsInitialLoadComplete
			// still sees false.
			IsInitialLoadComplete = true;
		}

		protected void sharedSaveDevice_DeviceSelectorCanceled(object sender, SaveDeviceEventArgs e)
		{
			this.userCancelledSaveDeviceSelection = true;
			// Marking the error as shown stops Update from also showing the storage-error notice
			// after a cancel.
			this.notifiedUserAboutStorageError = true;

			ShowStorageDisabled();
		}

		public void PromptForStorage()
		{
			this.saveDevice.PromptForDevice();
		}

		public virtual void LoadSettings()
		{
			bool successLoad = false;

			try
			{
				if (this.saveDevice.IsReady)
				{
					this.saveDevice.Load(this.DataSaveDirectory, SETTINGS_FILENAME, stream =>
					{
						XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
						this.userSettings = (UserSettings)serializer.Deserialize(stream);
					});

					successLoad = true;
				}
			}
			catch (Exception)
			{
			}

			// File I/O must have failed somwhow.
			if (!successLoad || this.UserSettings == null)
			{
				// Covers a device that is not ready, any exception while loading or deserializing,
				// and a stream that deserializes to null.
				this.userSettings = new UserSettings();
			}
		}

		public virtual void SaveSettings()
		{
			bool successSave = false;

			try
			{
				if (this.saveDevice.IsReady)
				{
					this.saveDevice.Save(this.DataSaveDirectory, SETTINGS_FILENAME, stream =>
					{
						XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
						serializer.Serialize(stream, UserSettings);
					});

					successSave = true;
				}
			}
			catch (Exception)
			{
			}

			// A device that is not ready counts as a failure too, which disables IsSavingEnabled
			// and triggers the one-time error notice in Update.
			if (!successSave)
			{
				this.storageErrorOccurred = true;
			}
		}

		public void Update(GameTime gameTime)
		{
			this.saveDevice.Update(gameTime);

			if (!this.loadedSettings)
			{
				TryLoadSettings();
			}

			// This is done every frame because the game can still run without user input.
			if (this.userCancelledSaveDeviceSelection && !this.notifiedUserAboutStorageCancelled)
			{
				// The cancel notice takes precedence through the else-if.
				this.notifiedUserAboutStorageCancelled = true;
				ShowStorageDisabled();
			}
			else if (this.storageErrorOccurred && !this.notifiedUserAboutStorageError)
			{
				// Only prompt the user once about the error.
				this.notifiedUserAboutStorageError = true;
				this.ShowStorageError();
			}
		}

		private void TryLoadSettings()
		{
			// A cancelled selection also counts: LoadSettings then finds no ready device, installs
			// defaults, and the initial-load event still fires.
			if (this.saveDevice.IsReady || this.userCancelledSaveDeviceSelection)
			{
				LoadSettings();
				this.loadedSettings = true;
				OnLoadSettings();
			}
		}

		/// <summary>
		/// Overrides that skip the base call leave IsInitialLoadComplete false.
		/// </summary>
		protected virtual void OnLoadSettings()
		{
			OnInitialLoadComplete();
		}

		protected void ShowStorageError()
		{
			// Ignored. Replace with engine specific code.
		}

		protected void ShowStorageDisabled()
		{
			// Ignored. Replace with engine specific code.
		}
	}
}
