/*
 * Creates the game, runs its loop, and disposes it once Run returns.
 */
namespace Trashman
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (TrashmanGame game = new TrashmanGame())
            {
                game.Run();
            }
        }
    }
}
