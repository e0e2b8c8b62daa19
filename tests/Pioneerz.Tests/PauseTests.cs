/*
 * Checks what interrupts play in a generated world. Gathering raises a badge and queues a dialogue
 * that the world waits on. The pause menu has its rows and a camp change, and the victory page
 * pauses until C.
 */
using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class PauseTests
    {
        [Fact]
        public void EventsQueueDialoguesAndBadges()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                // Finds a cell near the hero's town with a free cell to its right. Food is put
                // back there before each take and the load emptied with setCarry(0, -1), so all
                // twenty takes succeed.
                Point c = p.Free(p.D.getTown().getPos(h.getTown(0)), x => p.D.getMap().isFree(new Point(x.X + 1, x.Y)));
                Point food = new Point(c.X + 1, c.Y);
                p.Put(0, c);
                for (int i = 0; i < 20; i++)
                {
                    p.D.getMap().setDeco(food, 2);
                    h.setCarry(0, -1);
                    Assert.True(p.D.takeRessources(0));
                }
                // Twenty takes bring getBadgeRessource to 100, raise badge 1 to level 1 and put
                // dialogue 35 first in the queue.
                Assert.Equal(1, p.D.getBadge(0, 1));
                Assert.Equal(100, p.D.getBadgeRessource(0));
                Assert.Equal(35, p.D.dialogue[0]);

                // The world waits for B.
                Point pos = h.getPos(0);
                p.Hold(Keys.Left, 10);
                Assert.Equal(pos, h.getPos(0));
                p.Tap(Keys.C);
                Assert.NotEqual(35, p.D.dialogue[0]);
            }
        }

        [Fact]
        public void PausePagesAndJoiningAnotherCamp()
        {
            using (Play p = Play.World())
            {
                // Enter opens pause page 10; Down walks the cursor through rows 1 to 3, and C
                // resumes.
                p.Tap(Keys.Enter);
                Assert.True(p.G.pause);
                Assert.Equal(10, p.M.getPage(0));
                for (int row = 1; row < 4; row++)
                {
                    p.Tap(Keys.Down);
                    Assert.Equal(row, p.M.getCurseur(0).Y);
                }
                p.Tap(Keys.C);
                Assert.False(p.G.pause);
                Assert.False(p.G.inMenu);

                // Row 2, Right and X change the hero's camp to 1, and its town follows; the map
                // cell still holds the hero.
                p.Tap(Keys.Enter);
                p.Tap(Keys.Down);
                p.Tap(Keys.Down);
                p.Tap(Keys.Right);
                p.Tap(Keys.X);
                Assert.False(p.G.pause);
                Personnage h = p.D.getPerso();
                Assert.Equal(1, h.getCamp(0));
                Assert.Equal(1, p.D.getTown().getCamp(h.getTown(0)));
                Assert.Equal(0, p.D.getMap().getPerso(h.getCasePos(0)));
            }
        }

        [Fact]
        public void VictoryPageThenPlayOn()
        {
            using (Play p = Play.World())
            {
                Town t = p.D.getTown();
                t.deleteTown(t.searchAlliedTown(1));
                // Dialogues are dismissed with C and frames run otherwise, at most 200 steps, so a
                // victory that never comes fails instead of hanging.
                for (int i = 0; i < 200 && p.M.getPage(0) != 7; i++)
                {
                    if (p.D.noDialogue())
                        p.Frames(1);
                    else
                        p.Tap(Keys.C);
                }
                // The victory page 7 pauses play, shows dialogue 62 and sets medal (3, 3); C then
                // returns to play.
                Assert.Equal(7, p.M.getPage(0));
                Assert.True(p.G.pause);
                Assert.Equal(62, p.D.dialogue[0]);
                Assert.True(p.G.getSaveManager().getMedal(3, 3));
                p.Tap(Keys.C);
                Assert.False(p.G.inMenu);
                Assert.False(p.G.pause);
            }
        }
    }
}
