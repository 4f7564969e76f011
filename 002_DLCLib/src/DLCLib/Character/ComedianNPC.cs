namespace DLCLib.Character
{
    /// <summary>
    /// A map NPC type with no behaviour beyond NPC; its data and conversations make it.
    /// </summary>
    public class ComedianNPC : NPC
    {
        public ComedianNPC(string fileName) : base(fileName)
        {
        }
    }
}
