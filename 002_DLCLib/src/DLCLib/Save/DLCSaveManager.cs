using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Core;
using Awardments;
using DLCLib.Audio;
using DLCLib.Campaigns;
using DLCLib.DLC;
using DLCLib.Input;

namespace DLCLib.Save
{
    /// <summary>
    /// Saves the user settings, the DLC settings with the key bindings, and the game of each
    /// campaign in a file of its own, named after the campaign's root folder. Loading the
    /// settings applies them to input and audio.
    /// </summary>
    public class DLCSaveManager : SaveManager
    {
        protected static string DLC_SETTINGS_FILENAME = "DLCUserSettings.xml";
        protected static string SAVE_DATA_FILENAME = "SaveData.xml";

        private static DLCSaveManager instance;
        public static DLCSaveManager Instance
        {
            get { return instance ?? (instance = new DLCSaveManager()); }
        }

        public DLCUserSettings DLCUserSettings { get; protected set; }

        /// <summary>
        /// The current campaign's game, or null when it has none; the scene is built from it.
        /// </summary>
        public SaveData SaveData { get; protected set; }

        public bool HasSavedGame { get; protected set; }

        public override void LoadSettings()
        {
            base.LoadSettings();
            DLCUserSettings = Load<DLCUserSettings>(DLC_SETTINGS_FILENAME) ?? new DLCUserSettings();

            DLCInputManager.Instance.UpdateFromSettings(UserSettings, DLCUserSettings);
            DLCAudioManager.Instance.UpdateVolume(UserSettings);
        }

        public override void SaveSettings()
        {
            base.SaveSettings();
            Save(DLC_SETTINGS_FILENAME, DLCUserSettings);
        }

        /// <summary>
        /// Records the current scene as the campaign's game and writes it.
        /// </summary>
        public void SaveGameData()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            SaveData data = new SaveData();
            data.PlayerPosition = scene.Player.Position;
            data.PlayerInventory = scene.Player.Inventory;
            data.DLCPacks = new List<SaveData.DLCPackSaveData>();
            Singleton<DLCManager>.Instance.GetAllPackStates(ref data.DLCPacks);
            data.Awardments = new List<SaveData.AwardmentSaveData>();
            AwardmentManager.Instance.GetAllAwardmentStates(ref data.Awardments);
            data.MapState = scene.Map.MapState;
            data.MusicType = MusicPlayer.Instance.CurrentMusicType;
            data.EventList = scene.EventList;
            data.ElapsedTicks = StopwatchComponent.Instance.GetElapsedTime().Ticks;

            SaveData = data;
            if (Save(GetSaveDataFilename(CampaignManager.Instance.Campaign.RootFolder), data))
            {
                HasSavedGame = true;
            }
        }

        /// <summary>
        /// Reads the current campaign's game, if it has one, and sets the stopwatch to its time; the
        /// stopwatch shows if the settings say so.
        /// </summary>
        public void LoadGameData()
        {
            SaveData = Load<SaveData>(GetSaveDataFilename(CampaignManager.Instance.Campaign.RootFolder));
            HasSavedGame = SaveData != null;
            StopwatchComponent.Instance.Reset(HasSavedGame ? TimeSpan.FromTicks(SaveData.ElapsedTicks) : TimeSpan.Zero);
            StopwatchComponent.Instance.Visible = DLCUserSettings.ShowTimer;
        }

        /// <summary>
        /// The game that has just begun becomes the campaign's saved game.
        /// </summary>
        public void StartNewGame()
        {
            SaveGameData();
        }

        public void ClearSaveGameData()
        {
            try
            {
                this.saveDevice.Delete(this.DataSaveDirectory, GetSaveDataFilename(CampaignManager.Instance.Campaign.RootFolder));
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to delete the saved game: " + e.Message);
            }
            SaveData = null;
            HasSavedGame = false;
        }

        public bool DoesSaveDataExist(string campaign)
        {
            return this.saveDevice.IsReady && this.saveDevice.FileExists(this.DataSaveDirectory, GetSaveDataFilename(campaign));
        }

        protected static string GetSaveDataFilename(string campaign)
        {
            return campaign + SAVE_DATA_FILENAME;
        }

        /// <summary>
        /// A failed write counts as a storage error, as in SaveSettings.
        /// </summary>
        protected bool Save<T>(string fileName, T data)
        {
            try
            {
                this.saveDevice.Save(this.DataSaveDirectory, fileName, stream => new XmlSerializer(typeof(T)).Serialize(stream, data));
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to save " + fileName + ": " + e.Message);
                this.storageErrorOccurred = true;
                return false;
            }
        }

        /// <summary>
        /// Null when the file is missing or unreadable.
        /// </summary>
        protected T Load<T>(string fileName) where T : class
        {
            T data = null;
            try
            {
                if (this.saveDevice.IsReady && this.saveDevice.FileExists(this.DataSaveDirectory, fileName))
                {
                    this.saveDevice.Load(this.DataSaveDirectory, fileName, stream => data = (T)new XmlSerializer(typeof(T)).Deserialize(stream));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to load " + fileName + ": " + e.Message);
            }
            return data;
        }
    }
}
