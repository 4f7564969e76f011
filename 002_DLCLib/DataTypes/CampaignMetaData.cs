namespace DLCDataTypes
{
    /// <summary>
    /// How a campaign is shown on the campaign select screen (campaigns/&lt;name&gt;/metadata).
    /// </summary>
    public class CampaignMetaData
    {
        public string Name;
        public string Description;
        public string IconName;
    }
}
