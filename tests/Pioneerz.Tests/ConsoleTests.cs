/*
 * Drives the console build, made with Play(false), through gamepad buttons. It covers a world
 * saved from the pause menu and loaded back from the main menu, the trial that saves nothing,
 * players joining and leaving a split screen, the guide holding play and music, and music chosen
 * from the ground in view. Saving and loading are watched through SaveManager flags, which the
 * tests poll with Wait instead of assuming they are done after a frame. Guide.IsTrialMode and
 * XDG_DATA_HOME are process-wide, so the save test sets them and restores them in finally. The
 * Game collection keeps xUnit from running these classes in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    /// <summary>
    /// The console build (PC false): pads, the storage device and the guide.
    /// </summary>
    [Collection("Game")]
    public class ConsoleTests
    {
        /// <summary>
        /// Polls up to 200 times with 25 ms sleeps, about five seconds, then returns one last
        /// evaluation, so a condition that turns true during the final sleep still passes; false
        /// means it timed out.
        /// </summary>
        private static bool Wait(Func<bool> test)
        {
            for (int i = 0; i < 200 && !test(); i++)
                Thread.Sleep(25);
            return test();
        }

        /// <summary>
        /// Builds one "position camp" string per town and sorts the list, so two worlds compare
        /// equal even if loading stores the towns in another order.
        /// </summary>
        private static List<string> Towns(Play p)
        {
            List<string> towns = new List<string>();
            Town t = p.D.getTown();
            for (int i = 0; i < t.getTownNb(); i++)
                towns.Add(t.getPos(i) + " " + t.getCamp(i));
            towns.Sort();
            return towns;
        }

        [Fact]
        public void SavedWorldLoadsBack()
        {
            // Play's own setting of the folder comes first, so this test's folder stays.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Play).TypeHandle);
            // A fresh folder for each run, so a save left by another run can never be the one
            // loaded.
            string folder = Path.Combine(Path.GetTempPath(), "pioneerz-" + Guid.NewGuid());
            // The previous value, possibly null, is put back in finally; setting null removes the
            // variable again.
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            // With trial mode off the game is paid, as the trial assert below checks; the unpaid
            // test shows that a trial game saves nothing.
            Guide.IsTrialMode = false;
            try
            {
                using (Play p = new Play(false))
                {
                    SaveManager sm = p.G.getSaveManager();
                    Assert.False(p.G.trial);
                    p.PadNewGame();
                    // The save device must exist before any save is asked for, and loading must
                    // have ended before the world is read.
                    Assert.NotNull(sm.device);
                    Assert.True(Wait(() => !sm.isLoading()));
                    Assert.False(p.G.inMenu);

                    Personnage h = p.D.getPerso();
                    // Distinct stat values make it visible if the load swaps or drops one of them.
                    h.setSTR(0, 17);
                    h.setDEX(0, 12);
                    h.setDEF(0, 15);
                    Point size = p.G.mapSize;
                    Point world = p.D.getWorld();
                    // Ground cells are stored row by row at x + y * size.X; on a 90 by 90 map,
                    // cell (3, 2) sits at 3 + 2 * 90 = 183.
                    Point[] ground = new Point[size.X * size.Y];
                    for (int x = 0; x < size.X; x++)
                        for (int y = 0; y < size.Y; y++)
                            ground[x + y * size.X] = p.D.getMap().getGround(new Point(x, y));
                    List<string> towns = Towns(p);

                    // From the pause menu, Down then A picks the second entry, the one that writes
                    // the save here.
                    p.G.setPause();
                    p.Pad(0, Buttons.DPadDown);
                    p.Pad(0, Buttons.A);
                    string file = Path.Combine(folder, "Pioneerz", p.G.gameName, p.G.gameName + ".sav");
                    // The file can appear before writing ends, so the wait also needs isSaving
                    // false and bigSave set; the sleep after it adds margin.
                    Assert.True(Wait(() => File.Exists(file) && !sm.isSaving() && sm.bigSave));
                    Thread.Sleep(200);

                    // Another world, then the main menu loads the saved one.
                    p.D.setWorld(0, 2);
                    // Loading world (0, 2) replaces the current one, so equal values later prove
                    // that the load restored the save and did not simply leave things untouched.
                    p.D.setGameInfo();
                    p.D.loadMap(p.G.Content);
                    p.Pad(0, Buttons.Back);
                    // Back from play returns to page 0 of the main menu; Right, Down and A then
                    // choose the load entry.
                    Assert.Equal(0, p.M.getPage(0));
                    p.Pad(0, Buttons.DPadRight);
                    p.Pad(0, Buttons.DPadDown);
                    p.Pad(0, Buttons.A);
                    Assert.True(Wait(() => !sm.isLoading()));

                    Assert.Equal(size, p.G.mapSize);
                    Assert.Equal(world, p.D.getWorld());
                    for (int x = 0; x < size.X; x++)
                        for (int y = 0; y < size.Y; y++)
                            Assert.Equal(ground[x + y * size.X], p.D.getMap().getGround(new Point(x, y)));
                    Assert.Equal(towns, Towns(p));
                    Assert.Equal(17, h.getSTR(0));
                    Assert.Equal(12, h.getDEX(0));
                    Assert.Equal(15, h.getDEF(0));
                    Assert.False(p.G.inMenu);

                    // A corrupt save from the menu, tried once more, and a load with no device
                    // both end the load.
                    File.WriteAllText(file, "corrupt");
                    // inMenu is set as if the main menu had asked for this load.
                    p.G.inMenu = true;
                    sm.charger(true);
                    // After loading ends, 300 ms pass, then twenty samples 10 ms apart check that
                    // it stays ended, so a retry that restarted the load would fail here.
                    Assert.True(Wait(() => !sm.isLoading()));
                    Thread.Sleep(300);
                    for (int i = 0; i < 20; i++)
                    {
                        Assert.False(sm.isLoading());
                        Thread.Sleep(10);
                    }
                    // With no device the load must still end, not wait forever.
                    sm.device = null;
                    sm.charger(false);
                    Assert.True(Wait(() => !sm.isLoading()));
                }
            }
            finally
            {
                // Restores trial mode, which the other tests expect on, and the environment even
                // when an assert failed, then deletes the folder with everything in it.
                Guide.IsTrialMode = true;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        // The unpaid console build stays in trial and saves nothing.
        [Fact]
        public void UnpaidConsoleStaysInTrial()
        {
            // Guide.IsTrialMode is left on here, so trial must stay true.
            using (Play p = new Play(false))
            {
                p.PadNewGame();
                Assert.True(p.G.trial);
                // The same Down and A that saves in the paid test; 100 ms later bigSave must still
                // be false.
                p.G.setPause();
                p.Pad(0, Buttons.DPadDown);
                p.Pad(0, Buttons.A);
                Thread.Sleep(100);
                Assert.False(p.G.getSaveManager().bigSave);
            }
        }

        [Fact]
        public void PlayersJoinSplitTheScreenAndLeave()
        {
            using (Play p = new Play(false))
            {
                p.G.secondes = 6;
                // Pad 0 goes through the main menu with A, Down, A and A before pad 1 joins with
                // Start.
                p.Pad(0, Buttons.A);
                p.Pad(0, Buttons.DPadDown);
                p.Pad(0, Buttons.A);
                p.Pad(0, Buttons.A);
                p.Pad(1, Buttons.Start);
                Assert.True(p.D.isPlaying(1));
                // Start again leaves the team page; B there sends player 0 back to the settings
                // alone.
                p.Pad(1, Buttons.Start);
                Assert.False(p.D.isPlaying(1));
                // Player 1 joins again, then B from player 0 returns to page 3, leaving only
                // player 0 playing and playerNb back at 1.
                p.Pad(1, Buttons.Start);
                p.Pad(0, Buttons.B);
                Assert.Equal(3, p.M.getPage(0));
                Assert.Equal(1, p.G.playerNb);
                Assert.True(p.D.isPlaying(0));
                Assert.False(p.D.isPlaying(1));
                // After a third join, Right on pad 1 moves that player to camp 1, and A from pad 0
                // starts the game, as getCamp(1) confirms.
                p.Pad(0, Buttons.A);
                p.Pad(1, Buttons.Start);
                Assert.True(p.D.isPlaying(1));
                p.Pad(1, Buttons.DPadRight);
                p.Pad(0, Buttons.A);
                Assert.False(p.G.inMenu);
                Personnage h = p.D.getPerso();
                Assert.Equal(1, h.getCamp(1));

                // Pads 2 and 3 can join during play; with four players masterScale is 3 and each
                // view half size, against 2 for a single player further down.
                p.Pad(2, Buttons.Start);
                p.Pad(3, Buttons.Start);
                Assert.Equal(4, p.G.playerNb);
                for (int i = 0; i < 4; i++)
                    Assert.Equal(0, h.getType(i));
                Assert.Equal(3f, p.G.masterScale);
                Assert.Equal(0.5f, p.G.viewportScale);
                // Four views with their minimaps (drawn on the keyboard's frames, as the pads here
                // are not connected).
                p.G.PC = true;
                // Pause and inMenu are cleared so the two frames draw the play views.
                p.G.pause = false;
                p.G.inMenu = false;
                p.Frames(2);
                p.G.PC = false;

                p.G.setPause();
                // Players leave from the last one down while paused, and each Back stops that
                // player at once.
                for (int i = 3; i > 0; i--)
                {
                    p.Pad(i, Buttons.Back);
                    Assert.False(p.D.isPlaying(i));
                }
                Assert.Equal(1, p.G.playerNb);
                Assert.Equal(2f, p.G.masterScale);
                // Back from the only player left ends the game: main menu page 0, inMenu set and
                // pause cleared.
                p.Pad(0, Buttons.Back);
                Assert.Equal(0, p.M.getPage(0));
                Assert.True(p.G.inMenu);
                Assert.False(p.G.pause);
            }
        }

        // The guide holds play and music.
        [Fact]
        public void GuidePausesPlayAndMusic()
        {
            using (Play p = new Play(false))
            {
                p.PadNewGame();
                Assert.False(p.G.inMenu);
                // One frame with the guide shown is enough to pause play, set inGuide and pause
                // the music.
                Guide.IsVisible = true;
                try
                {
                    p.Frames(1);
                    Assert.True(p.G.pause);
                    Assert.True(p.G.inGuide);
                    Assert.Equal(SoundState.Paused, MenuTests.Music(p).State);
                }
                finally
                {
                    // Reset in finally so a failed assert cannot leave later tests paused by the
                    // guide.
                    Guide.IsVisible = false;
                }
                // One frame after the guide closes, inGuide clears and the music plays again.
                p.Frames(1);
                Assert.False(p.G.inGuide);
                Assert.Equal(SoundState.Playing, MenuTests.Music(p).State);
            }
        }

        // The music follows the main ground in view.
        [Fact]
        public void MusicFollowsTheGround()
        {
            using (Play p = Play.World())
            {
                p.Frames(1);
                WindowManager wm = p.D.getWindowManager();
                // Counts ground kinds, taken from getGround().X, over the cells in player 0's view
                // that pass inBorder; kind 6 is then added into kind 5.
                int[] count = new int[8];
                for (int a = wm.getStartCase(0).X; a < wm.getEndCase(0).X; a++)
                    for (int b = wm.getStartCase(0).Y; b < wm.getEndCase(0).Y; b++)
                        if (p.D.getMap().inBorder(new Point(a, b)))
                            count[p.D.getMap().getGround(new Point(a, b)).X]++;
                count[5] += count[6];
                // The main kind is the first of 0 to 5 with the highest count, so ties go to the
                // lower index: counts 10, 30, 30 for kinds 0 to 2 give 1.
                int main = 0;
                for (int i = 1; i < 6; i++)
                    if (count[i] > count[main])
                        main = i;
                Assert.Equal(main, p.D.backGround);
                // A wrong value, such as 0 when main is 5, must be put back after one frame.
                p.D.backGround = (main + 1) % 6;
                p.Frames(1);
                Assert.Equal(main, p.D.backGround);
                // musicNum is private, so it is read by reflection; renaming that field breaks
                // this line.
                int track = (int)typeof(SoundManager).GetField("musicNum", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(p.D.getSoundManager());
                Assert.Equal(main, track);
            }
        }
    }
}
