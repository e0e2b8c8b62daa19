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

        static Play()
        {
            // The storage stand-in of the console build writes under the local application data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pioneerz-tests"));
        }

        internal Play(bool pc = true)
        {
            // A disposed game shuts OpenAL down; the next game of the run needs it again.
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController")
                .GetMethod("EnsureInitialized", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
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
        /// Main menu, new game (page 3: the world size), team choice (page 2), A: play.
        /// </summary>
        internal void NewGame(int size = 0)
        {
            Start();
            Tap(Microsoft.Xna.Framework.Input.Keys.Down);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
            while (M.getCurseur(0).X > size)
                Tap(Microsoft.Xna.Framework.Input.Keys.Left);
            while (M.getCurseur(0).X < size)
                Tap(Microsoft.Xna.Framework.Input.Keys.Right);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
            Tap(Microsoft.Xna.Framework.Input.Keys.X);
        }

        /// <summary>
        /// A new game in a world of that size, its first dialogues read.
        /// </summary>
        internal static Play World(int size = 0)
        {
            Play p = new Play();
            p.NewGame(size);
            p.Read();
            return p;
        }

        /// <summary>
        /// B until the dialogue queue is empty.
        /// </summary>
        internal void Read()
        {
            for (int i = 0; i < 80 && !D.noDialogue(); i++)
                Tap(Microsoft.Xna.Framework.Input.Keys.C);
            Assert.True(D.noDialogue());
        }

        /// <summary>
        /// Puts unit num on a cell, as the game's own moves do.
        /// </summary>
        internal void Put(int num, Point cell)
        {
            Point old = D.getPerso().getCasePos(num);
            if (D.getMap().getPerso(old) == num)
                D.getMap().setPerso(old, -1);
            D.getPerso().setPos(num, cell);
            D.getMap().setPerso(cell, num);
        }

        /// <summary>
        /// The nearest free cell around a point that also passes the test.
        /// </summary>
        internal Point Free(Point near, Func<Point, bool> test)
        {
            for (int r = 0; r < 30; r++)
                for (int x = near.X - r; x <= near.X + r; x++)
                    for (int y = near.Y - r; y <= near.Y + r; y++)
                    {
                        Point c = new Point(x, y);
                        if (D.getMap().inBorder(c) && D.getMap().isFree(c) && test(c))
                            return c;
                    }
            throw new InvalidOperationException("no free cell");
        }

        /// <summary>
        /// True when one of the four cells beside c passes the test ((-1, -1) off the map).
        /// </summary>
        internal bool Beside(Point c, Func<Point, bool> test)
        {
            for (int i = 0; i < 4; i++)
                if (test(D.getMap().getVoisin(c, D.dirPersoToDirMap(i))))
                    return true;
            return false;
        }

        /// <summary>
        /// A cell whose four neighbours are open ground with nothing on them.
        /// </summary>
        internal bool Open(Point c)
        {
            return !Beside(c, v => v.X == -1 || !D.getMap().isFree(v) || D.getMap().getDeco(v) != 0);
        }

        /// <summary>
        /// Frames until the condition holds; B moves on any dialogue that stops the world.
        /// </summary>
        internal bool Until(Func<bool> test, int frames)
        {
            for (int i = 0; i < frames && !test(); i++)
            {
                if (D.noDialogue())
                    Frames(1);
                else
                    Tap(Microsoft.Xna.Framework.Input.Keys.C);
            }
            return test();
        }

        internal GameControl GC
        {
            get { return (GameControl)typeof(Game1).GetField("GControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(G); }
        }

        /// <summary>
        /// One press of a pad of the console build, handled by GameControl as on a frame.
        /// </summary>
        internal void Pad(int player, Buttons b)
        {
            GameControl gc = GC;
            ButtonState up = b.HasFlag(Buttons.DPadUp) ? ButtonState.Pressed : ButtonState.Released;
            ButtonState down = b.HasFlag(Buttons.DPadDown) ? ButtonState.Pressed : ButtonState.Released;
            ButtonState left = b.HasFlag(Buttons.DPadLeft) ? ButtonState.Pressed : ButtonState.Released;
            ButtonState right = b.HasFlag(Buttons.DPadRight) ? ButtonState.Pressed : ButtonState.Released;
            gc.padOld[player] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(0), new GamePadDPad());
            gc.padNew[player] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(b), new GamePadDPad(up, down, left, right));
            if (G.inMenu)
                gc.checkMenuPress(player);
            else if (D.isPlaying(player))
                typeof(GameControl).GetMethod("checkGamePress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gc, new object[] { player });
            else
                typeof(GameControl).GetMethod("checkJoin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gc, new object[] { player });
            gc.padOld[player] = gc.padNew[player];
        }

        /// <summary>
        /// The console build, from the title to a new world, with the pad of player 0.
        /// </summary>
        internal void PadNewGame()
        {
            G.secondes = 6;
            Pad(0, Buttons.A);
            Pad(0, Buttons.DPadDown);
            Pad(0, Buttons.A);
            Pad(0, Buttons.A);
            Pad(0, Buttons.A);
        }

        public void Dispose()
        {
            Keys().Clear();
            G.Dispose();
        }
    }
}
