using System;
using System.Collections.Generic;
using System.Reflection;
using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    /// <summary>
    /// MonoGame keeps one game on one GL thread: every test that makes a game runs here, one at
    /// a time.
    /// </summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }

    /// <summary>
    /// The game as Program.Main makes it, stepped frame by frame, with the keyboard of the
    /// desktop build pressed through MonoGame's own key list.
    /// </summary>
    internal class Play : IDisposable
    {
        internal Game1 G;
        internal Data D;

        internal Play(bool pc = true)
        {
            G = new Game1();
            G.PC = pc;
            G.FirstInit();
            D = (Data)typeof(Game1).GetField("D", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(G);
            Keys().Clear();
            G.RunOneFrame();
        }

        internal static List<Keys> Keys()
        {
            return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        internal Menu M
        {
            get { return G.getMenu(); }
        }

        internal void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                G.RunOneFrame();
        }

        /// <summary>
        /// One press: the key is down for a frame, then up for a frame.
        /// </summary>
        internal void Tap(Keys key)
        {
            Keys().Add(key);
            Frames(1);
            Keys().Remove(key);
            Frames(1);
        }

        internal void Hold(Keys key, int frames)
        {
            Keys().Add(key);
            Frames(frames);
            Keys().Remove(key);
        }

        /// <summary>
        /// Past the logos, A on the flag of the language opens the main menu.
        /// </summary>
        internal void Start(int langage = 0)
        {
            G.secondes = 6;
            for (int i = 0; i < langage; i++)
                Tap(Microsoft.Xna.Framework.Input.Keys.Right);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
        }

        /// <summary>
        /// Main menu, new game (page 3: size and difficulty), team choice (page 2), A: play.
        /// </summary>
        internal void NewGame(int size = 0, int difficulty = 1, int camp = 0)
        {
            Start();
            Tap(Microsoft.Xna.Framework.Input.Keys.Down);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
            while (M.getCurseur(0).X > size)
                Tap(Microsoft.Xna.Framework.Input.Keys.Left);
            while (M.getCurseur(0).X < size)
                Tap(Microsoft.Xna.Framework.Input.Keys.Right);
            Tap(Microsoft.Xna.Framework.Input.Keys.Down);
            while (D.getWorld().Y > difficulty)
                Tap(Microsoft.Xna.Framework.Input.Keys.Left);
            while (D.getWorld().Y < difficulty)
                Tap(Microsoft.Xna.Framework.Input.Keys.Right);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
            for (int i = 0; i < camp; i++)
                Tap(Microsoft.Xna.Framework.Input.Keys.Right);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
        }

        public void Dispose()
        {
            Keys().Clear();
            G.Dispose();
        }
    }
}
