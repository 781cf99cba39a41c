using System;

namespace Evade
{
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Disposes the game once Run returns, after the window closes or Exit is called.
            using (var game = new Game1())
                game.Run();
        }
    }
}
