namespace DLCDataTypes
{
    /// <summary>
    /// One pack for sale in the store (data/dlc/*). PurchaseEvent names a static method of
    /// DLCPurchaseEventUtil; IsBossDLC packs are paid with boss coins.
    /// </summary>
    public class DLCPackData
    {
        public string Name;
        public string DisplayName;
        public string Description;
        public string IconName;
        public string ImageName;
        public string PurchaseEvent;
        public int Cost;
        public bool IsBossDLC;
    }
}
