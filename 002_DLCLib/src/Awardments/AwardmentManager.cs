/*
 * Keeps the active campaign's awardments in a dictionary keyed by name, and turns a new award into
 * a toast notification plus a Steam achievement. The constructor publishes the newest manager
 * through the static Instance property. LoadContent creates the dictionary, so LoadAwardments,
 * Award and the save helpers all need it to have run first. LoadAwardments reads the campaign
 * content manifest, keeps the files whose folder is exactly data/awardments, and builds one
 * Awardment per file. Save code copies states out with GetAllAwardmentStates and back in with
 * SetAllAwardmentStates, matching on each awardment's data name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Core;
using Awardments;
using AwardmentDataTypes;
using DLCLib;
using DLCLib.HUD;
using DLCLib.Scripts;
using static DLCLib.Save.SaveData;
using Notifications;
using EasyStorage;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using DLCLib.Campaigns;

namespace Awardments
{
    public class AwardmentManager : DrawableGameComponent
    {
        /// <summary>
        /// Every constructor call overwrites this, so the last manager created is the one Instance
        /// returns.
        /// </summary>
        protected static AwardmentManager instance;
        public static AwardmentManager Instance
        {
            get { return instance; }
        }

        protected Dictionary<string, Awardment> awardments;
        public Dictionary<string, Awardment> Awardments
        {
            get { return awardments; }
        }
        protected SpriteSheet spriteSheet;
        public SpriteSheet SpriteSheet
        {
            get { return spriteSheet; }
        }

        public AwardmentManager(Game game)
            : base(game)
        {
            instance = this;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // The dictionary is made here, not in the constructor, so it does not exist until the
            // component has loaded its content.
            this.awardments = new Dictionary<string, Awardment>();
        }

        public void LoadAwardments()
        {
            // AddToast takes its texture and source rectangle from this sheet, so it has to be
            // loaded before any awardment is awarded.
            spriteSheet = Singleton<DLCContentManager>.Instance.Load<SpriteSheet>( Path.Combine( "texture", "awardmentSpriteSheet" ) );

            // Clearing first lets this run again without Add hitting keys left from an earlier
            // load.
            this.awardments.Clear();

            string awardmentsFolder = Path.Combine( "data", "awardments" );
            List<string> manifest = ContentUtils.LoadContentManifest( Singleton<DLCContentManager>.Instance.CampaignContentManager, "manifest" );
            // Only entries whose directory string equals data/awardments are kept, with a
            // case-sensitive ordinal comparison. Files in subfolders have a longer directory name
            // and are skipped.
            var awardmentFiles = manifest.Where(file => Path.GetDirectoryName(file).Equals(awardmentsFolder));

            foreach (string awardmentFile in awardmentFiles)
            {
                AwardmentData awardmentData = Singleton<DLCContentManager>.Instance.Load<AwardmentData>( awardmentFile );
                Awardment awardment = new Awardment( awardmentData );
                // The key is the Name inside the loaded data, not the file name, so two files with
                // the same Name make Add throw.
                this.awardments.Add( awardment.Data.Name, awardment );
            }
        }

        /// <summary>
        /// Awards the awardment with the given name, showing a toast and setting the Steam achievement when newly awarded.
        /// </summary>
        public void Award(string name)
        {
            Awardment awardment;
            // An unknown name leaves awardment null, and the whole call does nothing.
            this.awardments.TryGetValue(name, out awardment);

            if (awardment != null)
            {
                // The toast and the Steam call run only when Award reports success.
                bool success = awardment.Award();
                if (success)
                {
                    // show a toast of it
                    AddToast(awardment);
                    
                    SetSteamAchievement(awardment.Data.Name);
                }
            }
        }

        public void SetSteamAchievement( string baseName )
        {
            // A null or empty name is ignored and nothing reaches Steam.
            if (!String.IsNullOrEmpty( baseName ))
            {
                string achievementID = GetSteamAchievementName( baseName );
                SteamUtil.SetAchievement( achievementID );
                SteamUtil.StoreStats();
            }
        }

        private string GetSteamAchievementName( string baseName )
        {
            // Example: in the DLCQuestCampaign, an awardment named packingheat becomes
            // ACH_DLCQ_PACKINGHEAT. With no matching campaign the middle part is empty, giving
            // ACH__PACKINGHEAT.
            string statName = String.Format( "ACH_{0}_{1}", GetCampaignString(), baseName.ToUpperInvariant() );
            return statName;
        }

        protected string GetCampaignString()
        {
            // The campaign's type picks the prefix. Any other campaign type, or a null campaign,
            // gives the empty string.
            if (Singleton<CampaignManager>.Instance.Campaign is DLCQuestCampaign)
            {
                return "DLCQ";
            }
            else if (Singleton<CampaignManager>.Instance.Campaign is LFODCampaign)
            {
                return "LFOD";
            }

            return String.Empty;
        }

        public void ClearAllSteamAchievements()
        {
            // COSMIC is cleared by name in addition to one clear per loaded awardment. Stats are
            // stored once, after all the clears.
            SteamUtil.ClearAchievement( GetSteamAchievementName( "COSMIC" ) );
            foreach (Awardment awardment in this.awardments.Values)
            {
                string achievementID = GetSteamAchievementName( awardment.Data.Name );
                SteamUtil.ClearAchievement( achievementID );
            }
            SteamUtil.StoreStats();
        }

        internal bool Exists(string name)
        {
            return this.awardments.ContainsKey(name);
        }

        /// <summary>
        /// Returns whether an awardment based on the name having been unlocked or not.
        /// </summary>
        internal bool IsAwarded(string name)
        {
            // Names not in the dictionary count as not awarded.
            bool awarded = false;
            Awardment awardment;
            this.awardments.TryGetValue(name, out awardment);
            if (awardment != null)
            {
                awarded = awardment.State == AwardmentState.Awarded;
            }
            return awarded;
        }

        private void AddToast(Awardment awardment)
        {
            // The icon is cut from the shared sprite sheet by the awardment's TextureName, and the
            // toast plays the awardment cue.
            Notification toast = new Notification()
            {
                Title = "Awardment Unlocked!",
                Description = awardment.Data.DisplayName,
                Texture = spriteSheet.Texture,
                SourceRectangle = spriteSheet.SourceRectangle(awardment.Data.TextureName),
                Tint = ColorUtil.AwardmentAwardedTint,
                CueName = "awardment"
            };

            NotificationManager.Instance.AddNotification(toast);
        }

        /// <summary>
        /// Entries are appended to the caller's list, so anything already in it stays. The output
        /// has one entry per loaded awardment.
        /// </summary>
        internal void GetAllAwardmentStates(ref List<AwardmentSaveData> awardmentStates)
        {
            foreach (var kvp in awardments)
            {
                awardmentStates.Add(new AwardmentSaveData()
                    {
                        Name = kvp.Value.Data.Name,
                        State = kvp.Value.State
                    });
            }
        }

        /// <summary>
        /// Saved names that match no loaded awardment are skipped, and awardments missing from the
        /// list keep their current state. Each match is reset, then awarded again only if it was
        /// saved as Awarded. This calls Awardment.Award directly, so loading a save shows no toast
        /// and makes no Steam call.
        /// </summary>
        internal void SetAllAwardmentStates(List<AwardmentSaveData> list)
        {
            foreach (var saveData in list)
            {
                Awardment awardment;
                if (awardments.TryGetValue(saveData.Name, out awardment) && awardment != null)
                {
                    awardment.Reset();
                    if (saveData.State == AwardmentState.Awarded)
                    {
                        awardment.Award();
                    }
                }
            }
        }

        /// <summary>
        /// Only the local states are reset. Steam achievements are cleared separately, by
        /// ClearAllSteamAchievements.
        /// </summary>
        internal void ResetAllAwardments()
        {
            foreach (var kvp in awardments)
            {
                kvp.Value.Reset();
            }   
        }
    }
}
