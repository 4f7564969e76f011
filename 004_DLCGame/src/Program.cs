/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace DLCGame
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (DLCGame game = new DLCGame())
            {
                game.Run();
            }
        }
    }
}
