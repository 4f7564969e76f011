namespace DLCDataTypes
{
    /// <summary>
    /// What a conversation does when it ends; ConversationManager.GetAction maps each value to its
    /// handler. None runs nothing.
    /// </summary>
    public enum ConversationActionEnum
    {
        None,
        OpenStore,
        UnlockDramaticCutscene,
        UnlockTopHat,
        ActivateGrindstone,
        GrantGun,
        HideRandomNPC,
        SignalNISContinue,
        ShopkeepIntroComplete,
        StopNISMusic,
        GrantWoodenSword,
        SpawnColoredTextPack,
        FetchQuestActivated,
        FetchQuestStart,
        FetchQuestComplete,
        GiveMattock
    }
}
