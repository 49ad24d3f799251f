/*
 * Builds the game from the command-line arguments, runs it, then disposes it.
 */
namespace SSGame
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (SSMain game = new SSMain(args))
            {
                game.Run();
            }
        }
    }
}
