namespace DLCGame
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game when Run returns releases the graphics device and every component
            // added during Initialize.
            using (DLCGame game = new DLCGame())
            {
                game.Run();
            }
        }
    }
}
