/*
 * Loads the metadata of every campaign named in the "data/campaignList" string array, keyed by
 * list name, and tracks one selected Campaign. The calls run in order: LoadContent fills
 * AvailableCampaigns, SetCampaign builds a Campaign object from a name, and LoadCampaign loads
 * that campaign.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

using Core;

using HUD;

 
namespace DLCLib.Campaigns
{
	public class CampaignManager : Core.Singleton<CampaignManager>
	{
		protected static readonly string CampaignsPath = "campaigns";

		protected ContentManager campaignManagerContentManager;

		protected Dictionary<string, DLCDataTypes.CampaignMetaData> campaigns;

		public Campaign Campaign
		{
			get
			{
				return currentCampaign;
			}
		}

		protected Campaign currentCampaign;

		public Dictionary<string, DLCDataTypes.CampaignMetaData> AvailableCampaigns
		{
			get
			{
				return campaigns;
			}
		}

		public CampaignManager()
		{
			campaigns = new Dictionary<string, DLCDataTypes.CampaignMetaData>();
		}

		public void LoadContent()
		{
			string[] campaignString = Core.Singleton<DLCContentManager>.Instance.Load<string[]>(Path.Combine("data", "campaignList"));
			// A separate ContentManager rooted at "Content" loads the metadata, using the service
			// provider of the DLC content manager's base manager.
			campaignManagerContentManager = new ContentManager(Core.Singleton<DLCContentManager>.Instance.BaseContentManager.ServiceProvider, "Content");

			// Clearing lets LoadContent run again, but a name listed twice still makes Add throw.
			campaigns.Clear();

			foreach (string campaign in campaignString)
			{
				string campaignMetaDataPath = System.IO.Path.Combine(CampaignsPath, campaign);
				campaignMetaDataPath = Path.Combine(campaignMetaDataPath, "metadata");
				// For the list entry "lfod" the path is campaigns/lfod/metadata.
				DLCDataTypes.CampaignMetaData campaignMetaData = campaignManagerContentManager.Load<DLCDataTypes.CampaignMetaData>(campaignMetaDataPath);

				campaigns.Add(campaign, campaignMetaData);
			}
		}

		public void SetCampaign(string campaignName)
		{
			// Only these two names are recognised; any other name leaves currentCampaign as it
			// was, which may be null.
			switch (campaignName)
			{
				case "dlcquest":
					currentCampaign = new DLCQuestCampaign();
					break;
				case "lfod":
					currentCampaign = new LFODCampaign();
					break;
			}
		}

		public void LoadCampaign()
		{
			// Nothing loads until SetCampaign has matched a name.
			if (currentCampaign != null)
			{
				string path = Path.Combine(CampaignsPath, currentCampaign.RootFolder);
                // The DLC content manager is pointed at the campaign's root folder before the
                // campaign and its awardments load.
                Core.Singleton<DLCContentManager>.Instance.SetCampaign(path);
                currentCampaign.LoadContent();

				Awardments.AwardmentManager.Instance.LoadAwardments();
			}
		}
	}
}
