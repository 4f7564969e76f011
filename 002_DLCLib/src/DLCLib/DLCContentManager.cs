/*
 * Loads assets through two content managers: a base one created by Initialize and an optional
 * campaign one that SetCampaign replaces. Each manager's manifest lists the asset names it holds.
 * Load sends a name to the campaign manager only when that manifest lists it, and falls back to
 * the base manager otherwise.
 */
using Core;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DLCLib
{
    public class DLCContentManager : Singleton<DLCContentManager>
    {
        protected bool isInitialized;
        protected ContentManager baseContentManager;
        protected ContentManager campaignContentManager;

        protected List<string> baseAssetList;
        protected List<string> campaignAssetList;

        public ContentManager BaseContentManager
        {
            get
            {
                return baseContentManager;
            }
        }

        public ContentManager CampaignContentManager
        {
            get
            {
                return campaignContentManager;
            }
        }

        public DLCContentManager()
        {

        }

        public void Initialize(IServiceProvider serviceProvider, string rootDirectory)
        {
            baseContentManager = new ContentManager(serviceProvider, rootDirectory);
            isInitialized = true;
            // Only the base manifest is read here. campaignAssetList stays null until SetCampaign,
            // so HasCampaignAsset depends on SetCampaign having run.
            baseAssetList = ContentUtils.LoadContentManifest(baseContentManager, "manifest");
        }

        //Used for DLC packs
        public void SetCampaign(string rootDirectory)
        {
            // Unload releases everything the previous campaign manager loaded before the new
            // manager replaces it.
            if (campaignContentManager != null)
            {
                campaignContentManager.Unload();
                campaignContentManager = null;
            }

            // The campaign root is rootDirectory joined under "Content", and the manager borrows
            // the base manager's service provider, so Initialize must have run first.
            campaignContentManager = new ContentManager(baseContentManager.ServiceProvider, Path.Combine("Content", rootDirectory));
            campaignAssetList = ContentUtils.LoadContentManifest(campaignContentManager, "manifest");
        }

        public bool HasCampaignAsset(string assetName)
        {
            return campaignAssetList.Contains(assetName);
        }

        public T Load<T>(string assetName)
        {
            if (campaignContentManager != null)
            {
                if (campaignAssetList.Contains(assetName))
                {
                    return campaignContentManager.Load<T>(assetName);
                }
                else
                {
                    return baseContentManager.Load<T>(assetName);
                }
            }
            else
            {
                return baseContentManager.Load<T>(assetName);
            }
        }
    }
}
