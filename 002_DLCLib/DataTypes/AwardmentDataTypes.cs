namespace AwardmentDataTypes
{
    /// <summary>
    /// One awardment as the content describes it (data/awardments/*).
    /// </summary>
    public class AwardmentData
    {
        public string Name;
        public string DisplayName;
        public string TextureName;
        public string LockedDescription;
        public string UnlockedDescription;
    }

    /// <summary>
    /// Hidden and Locked awardments are not yet awarded; a hidden one shows no name.
    /// </summary>
    public enum AwardmentState
    {
        Hidden,
        Locked,
        Awarded
    }
}
