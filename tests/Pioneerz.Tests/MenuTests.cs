/*
 * Drives the menus from the keyboard on a game made with new Play(): the options page with its
 * volumes and language, the awards and market pages, and the trial that ends on the buy screen.
 * Music reads SoundManager's private playing field by reflection and is shared with ConsoleTests.
 * Both classes therefore depend on that field's name and type.
 */
using System.Reflection;
using Diplomatie;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        internal static SoundEffectInstance Music(Play p)
        {
            return (SoundEffectInstance)typeof(SoundManager).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.D.getSoundManager());
        }

        [Fact]
        public void OptionsSetVolumesAndLanguage()
        {
            using (Play p = new Play())
            {
                // Right and X open page 4 with the cursor at 5, matching a master volume of 0.5.
                p.Start();
                p.Tap(Keys.Right);
                p.Tap(Keys.X);
                Assert.Equal(4, p.M.getPage(0));
                Assert.Equal(5, p.M.getCurseur(0).X);
                Assert.Equal(0.5f, SoundEffect.MasterVolume, 3);
                p.Tap(Keys.Right);
                // Settings go in tenths: one Right sets music to 6 and the playing instance to
                // 0.6, and Left on the next row sets sound to 4 and MasterVolume to 0.4.
                Assert.Equal(6, p.G.getSaveManager().getMusic());
                Assert.Equal(0.6f, Music(p).Volume, 3);
                Assert.Equal(SoundState.Playing, Music(p).State);
                p.Tap(Keys.Down);
                p.Tap(Keys.Left);
                Assert.Equal(4, p.G.getSaveManager().getSound());
                Assert.Equal(0.4f, SoundEffect.MasterVolume, 3);
                p.Tap(Keys.Down);
                Assert.Equal(0, p.M.getCurseur(0).X);
                // On the third row, Right sets langage 1. Menu texts and dialogues switch at once
                // and stay switched after C returns to page 0.
                p.Tap(Keys.Right);
                Assert.Equal(1, p.D.langage);
                Assert.Equal("Musique", p.M.getTexte(0, 0));
                Assert.Equal("Bienvenue dans Pioneerz.", p.D.getTexte().getDialogue(0, 0));
                p.Tap(Keys.C);
                Assert.Equal(0, p.M.getPage(0));
                Assert.Equal("Aide", p.M.getTexte(0, 0));
            }
        }

        [Fact]
        public void AwardsAndMarketPages()
        {
            using (Play p = new Play())
            {
                p.Start();
                // Down, Down and X open page 9; a medal set there is still set after a frame.
                p.Tap(Keys.Down);
                p.Tap(Keys.Down);
                p.Tap(Keys.X);
                Assert.Equal(9, p.M.getPage(0));
                p.G.getSaveManager().setMedal(1, 2);
                p.Frames(1);
                Assert.True(p.G.getSaveManager().getMedal(1, 2));
                p.Tap(Keys.C);
                Assert.Equal(0, p.M.getPage(0));

                // Right, Down, Down and X open page 6, where two X taps move the cursor to 2 and a
                // third goes back to page 0.
                p.Tap(Keys.Right);
                p.Tap(Keys.Down);
                p.Tap(Keys.Down);
                p.Tap(Keys.X);
                Assert.Equal(6, p.M.getPage(0));
                p.Tap(Keys.X);
                p.Tap(Keys.X);
                Assert.Equal(2, p.M.getCurseur(0).X);
                p.Tap(Keys.X);
                Assert.Equal(0, p.M.getPage(0));
            }
        }

        [Fact]
        public void TrialEndsOnTheBuyScreen()
        {
            using (Play p = Play.World())
            {
                Assert.True(p.G.trial);
                // One frame with secondes at 445 ends the trial: the buy screen shows and play
                // pauses. X keeps it open; only C closes it.
                p.G.secondes = 445;
                p.Frames(1);
                Assert.True(p.G.buying);
                Assert.True(p.G.pause);
                p.Tap(Keys.X);
                Assert.True(p.G.buying);
                p.Tap(Keys.C);
                Assert.False(p.G.buying);
                Assert.Equal(0, p.M.getPage(0));

                // In the trial, Load asks the marketplace instead of loading.
                p.Tap(Keys.Right);
                p.Tap(Keys.Down);
                p.Tap(Keys.X);
                Assert.False(p.G.getSaveManager().isLoading());
            }
        }
    }
}
