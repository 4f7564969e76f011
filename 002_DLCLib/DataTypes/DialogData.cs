namespace DLCDataTypes
{
    /// <summary>
    /// One line of a conversation. Speaker is the name of an NPC in the scene.
    /// </summary>
    public class DialogData
    {
        public string Speaker;
        public string Text;
    }
}
