namespace DLCLib.Character
{
    /// <summary>
    /// Holds the mattock and hands it over through the GiveMattock conversation action.
    /// </summary>
    public class GrooveNPC : NPC
    {
        public GrooveNPC(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Gives the player the mattock; with showItem the pickup is presented.
        /// </summary>
        public static void GiveMattock(bool showItem)
        {
            Player player = SceneManager.Instance.CurrentScene.Player;
            player.Inventory.HasMattock = true;
            player.RefreshAnimations();

            if (showItem)
            {
                player.PerformZeldaItem("mattock_prop", "Mattock");
            }
        }
    }
}
