/*
 * Drives the game through key taps on a Play harness and checks the start screens: the language
 * choice, the help pages, the settings page and the team choice that builds the world. Each test
 * opens its own Play in a using block, so it is disposed even when an assertion fails. The Game
 * collection keeps these tests from running in parallel with other tests in that collection. Taps
 * take effect in order, so each key sequence is also the menu path the test walks.
 */
using System.Reflection;
using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TitleThenLanguageOpensMainMenuAndBackQuits()
        {
            using (Play p = new Play())
            {
                // PC must already be true before any input.
                Assert.True(p.G.PC);
                p.Tap(Keys.X);
                // The flags come after 6 s: A does nothing before.
                Assert.False(p.G.isStarted());
                // With argument 1 the test expects langage 1, whose first text is "Aide" both in
                // the text table and in entry 0 of page 0.
                p.Start(1);
                Assert.True(p.G.isStarted());
                Assert.Equal(0, p.M.getPage(0));
                Assert.Equal(1, p.D.langage);
                Assert.Equal("Aide", p.D.getTexte().getTexte(0));
                Assert.Equal("Aide", p.M.getTexte(0, 0));

                p.Tap(Keys.Escape);
                // The exit request is read through reflection: the non-public Platform field of
                // Game, then its _isExiting counter, which must be positive after Escape.
                object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.G);
                int exiting = (int)platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform);
                Assert.True(exiting > 0);
            }
        }

        [Fact]
        public void HelpShowsFiveTopicsThenGoesBack()
        {
            using (Play p = new Play())
            {
                p.Start();
                p.Tap(Keys.X);
                Assert.Equal(1, p.M.getPage(0));
                // Opening help shows topic 0. Each further X tap moves the cursor X to topics 1
                // through 4, and the fifth tap returns to page 0.
                for (int topic = 1; topic < 5; topic++)
                {
                    p.Tap(Keys.X);
                    Assert.Equal(topic, p.M.getCurseur(0).X);
                }
                p.Tap(Keys.X);
                Assert.Equal(0, p.M.getPage(0));
            }
        }

        [Fact]
        public void SettingsChooseWorldSizeAndDifficulty()
        {
            using (Play p = new Play())
            {
                p.Start();
                p.Tap(Keys.Down);
                p.Tap(Keys.X);
                Assert.Equal(3, p.M.getPage(0));
                // The first Right raises world X to 2. The second Right leaves it at 2, so 2 is
                // the upper bound.
                p.Tap(Keys.Right);
                Assert.Equal(2, p.D.getWorld().X);
                p.Tap(Keys.Right);
                Assert.Equal(2, p.D.getWorld().X);
                p.Tap(Keys.Down);
                p.Tap(Keys.Left);
                Assert.Equal(0, p.D.getWorld().Y);
                p.Tap(Keys.X);
                Assert.Equal(2, p.M.getPage(0));
                // World X 2 gives a 120 by 120 map: (2 + 2) blocks of 30 cells, the same rule
                // FreeBlockTown uses for the block count.
                Assert.Equal(new Point(120, 120), p.G.mapSize);
                Assert.Equal(3, p.D.ennemyCamp);
            }
        }

        [Fact]
        public void TeamChoiceBuildsTheWorld()
        {
            using (Play p = new Play())
            {
                p.Start();
                p.Tap(Keys.Down);
                // The second X confirms the settings unchanged and lands on page 2. Right, Down,
                // Down and X then choose the team and start the game.
                p.Tap(Keys.X);
                p.Tap(Keys.X);
                Assert.Equal(2, p.M.getPage(0));
                p.Tap(Keys.Right);
                p.Tap(Keys.Down);
                p.Tap(Keys.Down);
                p.Tap(Keys.X);

                Assert.False(p.G.inMenu);
                Assert.Equal(new Point(90, 90), p.G.mapSize);
                Town t = p.D.getTown();
                int towns = 0, lairs = 0;
                for (int i = 0; i < t.getTownNb(); i++)
                {
                    // A camp from 0 to ennemyCamp counts as a team town, and a camp of 8 or more
                    // as a lair.
                    if (t.getCamp(i) >= 0 && t.getCamp(i) <= p.D.ennemyCamp)
                        towns++;
                    if (t.getCamp(i) >= 8)
                        lairs++;
                }
                Assert.Equal(3, towns);
                Assert.Equal(3, lairs);
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(p.D.getPerso().isAlive(i));
                    Assert.Equal(0, p.D.getPerso().getType(i));
                    // The map must record each of the four characters by its own index at the cell
                    // it stands on.
                    Assert.Equal(i, p.D.getMap().getPerso(p.D.getPerso().getCasePos(i)));
                }
                Assert.Equal(1, p.D.getPerso().getCamp(0));
                Assert.Equal(2, p.D.getPerso().getHead(0));
                Assert.Equal(1, t.getCamp(p.D.getPerso().getTown(0)));
                // The sea runs all around the world.
                Assert.Equal(5, p.D.getMap().getGround(new Point(0, 45)).X);
                p.Frames(2);
                Assert.True(p.D.minimapDone);
            }
        }
    }
}
