namespace DLCLib.Character
{
    /// <summary>
    /// A map NPC type with no behaviour beyond NPC; its data and cutscenes make it.
    /// </summary>
    public class BadguyNPC : NPC
    {
        public BadguyNPC(string fileName) : base(fileName)
        {
        }
    }
}
