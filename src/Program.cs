namespace Diplomatie
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// Programme principal.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.FirstInit();
                game.Run();
            }
        }
    }
#endif
}
