/*
 * Tests the rules beneath the jobs by calling p.D and the town, map, character and bullet objects
 * directly instead of through input. It covers world generation, villagers and food, ruins and
 * rebuilding, the hero's return, blows, bullets and heals, lairs, taking and planting, the
 * dialogue queue, badges and victories. Each test builds a world with Play.World and changes only
 * the cells and slots it needs. Results therefore follow from the rules and not from input timing.
 */
using System;
using System.Threading.Tasks;
using Diplomatie;
using Microsoft.Xna.Framework;
using Xunit;

namespace Pioneerz.Tests
{
    /// <summary>
    /// The rules under the jobs, through Data as the game calls it.
    /// </summary>
    [Collection("Game")]
    public class RulesTests
    {
        [Fact]
        public void GeneratedWorldIsSquareWithSeaTownsLairsAndBeasts()
        {
            // World(1) gives the 90 by 90 map asserted below, three blocks of 30 each way.
            using (Play p = Play.World(1))
            {
                Map map = p.D.getMap();
                Town t = p.D.getTown();
                Personnage h = p.D.getPerso();
                // Wild beasts on land: 3 x 3 champions, and eaters and hunters (guards come from
                // the lairs).
                int[] kinds = new int[4];
                // Slots from 4 on are scanned. Types of 16 and up whose type % 4 is not 2 are
                // counted by type % 4, so type 19 adds to kinds[3], the champions that the lambda
                // below also picks, while type 18 is left out.
                for (int i = 4; i < h.getNb(); i++)
                    if (h.isAlive(i) && h.getType(i) >= 16 && h.getType(i) % 4 != 2)
                    {
                        kinds[h.getType(i) % 4]++;
                        // Each such beast must stand on ground below 5, the kind the map edge is
                        // made of.
                        Assert.True(map.getGround(h.getCasePos(i)).X < 5);
                        // None in a block that holds a camp's town.
                        int b = t.getMiniMap(new Point(h.getCasePos(i).X / 30, h.getCasePos(i).Y / 30));
                        Assert.True(b == -1 || t.getCamp(b) >= 8);
                    }
                // Nine champions, one per block of the 3 by 3 map.
                Assert.Equal(9, kinds[3]);
                Assert.True(kinds[0] > 0 && kinds[1] > 0);
                Assert.Equal(new Point(90, 90), p.G.mapSize);
                // Every cell of row 0 and of column 89 must be ground 5.
                for (int i = 0; i < 90; i++)
                {
                    Assert.Equal(5, map.getGround(new Point(i, 0)).X);
                    Assert.Equal(5, map.getGround(new Point(89, i)).X);
                }
                // Every town cell maps back to its own town index and holds deco 16 for camps 8
                // and up, an HQ deco otherwise.
                for (int i = 0; i < t.getTownNb(); i++)
                {
                    Point c = t.getPos(i);
                    Assert.Equal(i, map.getTown(c));
                    if (t.getCamp(i) >= 8)
                        Assert.Equal(16, map.getDeco(c));
                    else
                        Assert.True(p.D.isQGDeco(map.getDeco(c)));
                }
                // One town a block at most.
                for (int i = 0; i < t.getTownNb(); i++)
                    Assert.Equal(i, t.getMiniMap(new Point(t.getPos(i).X / 30, t.getPos(i).Y / 30)));
                // Champions all slain: the slow step brings one back.
                Func<int, bool> champion = i => h.getType(i) >= 16 && h.getType(i) % 4 == 3;
                // Every living champion is removed, and one slow step must bring back exactly one.
                for (int i = 4; i < h.getNb(); i++)
                    if (h.isAlive(i) && champion(i))
                        p.D.deletePerso(i);
                p.D.updateLow();
                Assert.Equal(1, WorldTests.Count(p, champion));
            }
        }

        [Fact]
        public void VillagersCostFoodAndDyingEmptiesTheTown()
        {
            using (Play p = Play.World())
            {
                Town t = p.D.getTown();
                Personnage h = p.D.getPerso();
                int town = h.getTown(0);
                // Spending all the food but 20 leaves exactly 20 in the town.
                t.useRessource(town, 1, t.getRessource(town, 1) - 20);
                // One slow step leaves 5 food, 15 less, with one villager; a second step at 5 food
                // adds none.
                t.updateLow();
                Assert.Equal(5, t.getRessource(town, 1));
                Assert.Equal(1, t.getHabitantNb(town));
                t.updateLow();
                Assert.Equal(1, t.getHabitantNb(town));

                // The last villager gone, the town is a ruin, rebuilt by 45 food brought to it.
                int v = t.getHabitant(town, 0);
                Point c = h.getCasePos(v);
                p.D.deletePerso(v);
                Assert.False(h.isAlive(v));
                Assert.Equal(-1, p.D.getMap().getPerso(c));
                Assert.Equal(-2, t.getCamp(town));
                Assert.Equal(38, p.D.getMap().getDeco(t.getPos(town)));
                // Food is given to the ruin first. The hero, two cells east of it, then drops a
                // load of 2, and the town takes the hero's camp and deco 14.
                t.giveRessource(town, 1, 40);
                p.Put(0, new Point(t.getPos(town).X + 2, t.getPos(town).Y));
                h.setCarry(0, 2);
                p.D.dropRessources(0);
                Assert.Equal(h.getCamp(0), t.getCamp(town));
                Assert.Equal(14, p.D.getMap().getDeco(t.getPos(town)));

                // A runner of a town with one barrack has the high paladin's stats, even in a slot
                // last held by a unit of no town.
                t.addBarrack(town, p.Free(new Point(30, 30), x => true));
                int w = p.D.addPerso(5, h.getCamp(0), p.Free(new Point(30, 30), x => true), -1);
                p.D.deletePerso(w);
                int runner = p.D.addPerso(5, h.getCamp(0), p.Free(new Point(30, 30), x => true), town);
                Assert.Equal(w, runner);
                Assert.Equal(15, h.getSTR(runner));

                // With no free cell by the town, no villager comes and no food is spent.
                Point q = t.getPos(town);
                // Every free cell from q - 5 to q + 4 on each axis is filled with the runner, so
                // the 10 by 10 area around the town has no free cell left.
                for (int x = q.X - 5; x < q.X + 5; x++)
                    for (int y = q.Y - 5; y < q.Y + 5; y++)
                        if (p.D.getMap().isFree(new Point(x, y)))
                            p.D.getMap().setPerso(new Point(x, y), runner);
                t.giveRessource(town, 1, 100);
                int food = t.getRessource(town, 1);
                // updateLow runs on a task with a five second limit, so a step that never finds a
                // cell fails instead of hanging the suite.
                Assert.True(Task.Run(() => t.updateLow()).Wait(5000));
                Assert.Equal(food, t.getRessource(town, 1));
            }
        }

        [Fact]
        public void HeroesComeBackAtTheirTown()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                // A hero with 1 life, far from its town, takes 5. attacked returns true, yet the
                // hero lives on at full life inside its HQ border, with its map cell pointing back
                // at slot 0.
                Point far = p.Free(new Point(30, 30), x => true);
                p.Put(0, far);
                h.setLife(0, 1);
                Assert.True(h.attacked(0, 5));
                Assert.True(h.isAlive(0));
                Assert.Equal(h.getMaxLife(0), h.getLife(0));
                Assert.True(p.D.getTown().inQGBorder(h.getCasePos(0), h.getTown(0)));
                Assert.Equal(0, p.D.getMap().getPerso(h.getCasePos(0)));
            }
        }

        [Fact]
        public void BlowsSpareFriendsHealsSpareFoesBulletsPassFriends()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                int camp = h.getCamp(0);
                // The cell needs two free cells to the right: the friend goes at X + 1, and the
                // foe, of camp 12 and no town, at X + 2.
                Point c = p.Free(p.D.getTown().getPos(h.getTown(0)), x => p.D.getMap().isFree(new Point(x.X + 1, x.Y)) && p.D.getMap().isFree(new Point(x.X + 2, x.Y)));
                p.Put(0, c);
                h.setDirection(0, 2);
                int friend = p.D.addPerso(1, camp, new Point(c.X + 1, c.Y), h.getTown(0));
                int foe = p.D.addPerso(18, 12, new Point(c.X + 2, c.Y), -1);
                float life = h.getLife(friend);
                // Blow 0 at the friend in front must leave its life unchanged.
                p.D.launchAction(0, 0);
                Assert.Equal(life, h.getLife(friend));

                // A bullet goes through the friend and stops on the foe.
                float foeLife = h.getLife(foe);
                p.D.launchAction(0, 1);
                Bullet b = p.D.getBullet();
                // The new bullet is the last slot. Up to 20 updates run while it lives, so a
                // bullet that never stops still ends the loop.
                int n = b.getNB() - 1;
                for (int i = 0; i < 20 && b.isAlive(n); i++)
                    b.update();
                Assert.Equal(life, h.getLife(friend));
                // The friend is passed and the foe loses half the hero's STR, so STR 20 takes 10.
                Assert.Equal(foeLife - h.getSTR(0) / 2, h.getLife(foe));
                Assert.False(b.isAlive(n));

                // A heal does nothing to a foe; an immune foe takes nothing.
                h.setDirection(0, 3);
                p.Put(foe, new Point(c.X, c.Y - 1));
                foeLife = h.getLife(foe);
                p.D.launchAction(0, 2);
                Assert.Equal(foeLife, h.getLife(foe));
                h.setSpecial(foe, 6, 100);
                p.D.launchAction(0, 0);
                Assert.Equal(foeLife, h.getLife(foe));
            }
        }

        [Fact]
        public void HeroBlowDestroysALair()
        {
            using (Play p = Play.World())
            {
                Town t = p.D.getTown();
                // lair ends as the highest index of a town whose camp is 8 or more.
                int lair = -1;
                for (int i = 0; i < t.getTownNb(); i++)
                    if (t.getCamp(i) >= 8)
                        lair = i;
                int scars = t.getScarNb(0);
                Point l = t.getPos(lair);
                Point c = new Point(l.X - 1, l.Y);
                // The cell west of the lair is emptied before the hero is put there facing east,
                // so the blow lands on the lair.
                p.D.getMap().setPerso(c, -1);
                p.Put(0, c);
                p.D.getPerso().setDirection(0, 2);
                p.D.launchAction(0, 0);
                // The lair gets camp -1 and deco 0, and getScarNb(0) drops by one.
                Assert.Equal(-1, t.getCamp(lair));
                Assert.Equal(0, p.D.getMap().getDeco(l));
                Assert.Equal(scars - 1, t.getScarNb(0));
            }
        }

        [Fact]
        public void TakingAndPlanting()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                Map map = p.D.getMap();
                Point c = p.Free(p.D.getTown().getPos(h.getTown(0)), x => Open(p, x));
                p.Put(0, c);
                Point right = new Point(c.X + 1, c.Y);
                // Nothing beside: nothing taken.
                Assert.False(p.D.takeRessources(0));
                Assert.Equal(-1, h.getCarry(0));
                // With deco 1 and quantity 2 to the right, getRessource finds kind 1 but not kind
                // 2, and the take loads 1.
                map.setDeco(right, 1);
                map.addQuantity(right, 2);
                Assert.False(p.D.getRessource(0, 2));
                Assert.True(p.D.getRessource(0, 1));
                Assert.Equal(2, map.getQuantity(right));
                Assert.True(p.D.takeRessources(0));
                Assert.Equal(1, h.getCarry(0));

                // Planting needs a free cell in front: the hero keeps the load.
                h.setDirection(0, 2);
                p.D.dropRessources(0);
                Assert.Equal(1, h.getCarry(0));
                map.useRessource(right);
                Assert.Equal(0, map.getDeco(right));
                p.D.dropRessources(0);
                Assert.Equal(-1, h.getCarry(0));
                Assert.Equal(1, map.getDeco(right));
            }
        }

        /// <summary>
        /// Open, and no HQ two steps away, so nothing can be left at a town from there.
        /// </summary>
        private static bool Open(Play p, Point c)
        {
            // A cell with X of -1 also counts as blocking, so cells within two steps of any
            // neighbour Beside reports that way are rejected too.
            return p.Open(c) && !p.Beside(c, v => p.Beside(v, w => w.X == -1 || p.D.isQGDeco(p.D.getMap().getDeco(w))));
        }

        [Fact]
        public void DialogueQueueKeepsOrderShowsEachOnceAndSoloOnly()
        {
            using (Play p = Play.World())
            {
                Texte texte = p.D.getTexte();
                // setDialogue returns false for a number already queued. 13 stands behind the two,
                // and -1 marks the first empty slot.
                Assert.True(texte.setDialogue(24));
                Assert.True(texte.setDialogue(7));
                Assert.False(texte.setDialogue(24));
                Assert.Equal(new int[] { 24, 7, 13, -1 }, new int[] { p.D.dialogue[0], p.D.dialogue[1], p.D.dialogue[2], p.D.dialogue[3] });
                // checkDialogue drops the front entry, so 7 moves up.
                p.D.checkDialogue();
                Assert.Equal(7, p.D.dialogue[0]);
                // A new language keeps what was shown.
                p.D.setLangage(1);
                // 24 stays refused after the language change, and two more checks empty the queue.
                Assert.False(texte.setDialogue(24));
                p.D.checkDialogue();
                p.D.checkDialogue();
                Assert.True(p.D.noDialogue());
                // With two players only the victories speak.
                p.G.addPlayer(1);
                // With a second player, 25 is refused, while 60, in the 59 to 63 range the victory
                // test watches, is accepted.
                Assert.False(texte.setDialogue(25));
                Assert.True(texte.setDialogue(60));
            }
        }

        [Fact]
        public void BadgesKeepTheirBestLevelAndStarsFollowPower()
        {
            using (Play p = Play.World())
            {
                // Setting a lower level after a higher one keeps 2, giving a fight badge of 25;
                // player 1's badge stays 0.
                p.D.setBadge(0, 3, 2);
                p.D.setBadge(0, 3, 1);
                Assert.Equal(2, p.D.getBadge(0, 3));
                Assert.Equal(25, p.D.getBadgeFight(0));
                Assert.Equal(0, p.D.getBadge(1, 3));
                Personnage h = p.D.getPerso();
                Assert.Equal(0, p.D.getStar(0));
                Assert.Equal(0, p.D.getBadgeLevel(0, 4));
                // STR and DEX of 20 each give star 4, badge 4 at level 2 and a next star of 5.
                h.setSTR(0, 20);
                h.setDEX(0, 20);
                Assert.Equal(4, p.D.getStar(0));
                Assert.Equal(2, p.D.getBadge(0, 4));
                Assert.Equal(5, p.D.getNextStar(0));
            }
        }

        [Fact]
        public void VictoriesFollowTheirConditionsOnce()
        {
            using (Play p = Play.World())
            {
                Town t = p.D.getTown();
                int camp = p.D.getPerso().getCamp(0);
                // With no condition met, no dialogue from 59 to 63 is queued.
                p.D.updateLow();
                Assert.DoesNotContain(p.D.dialogue, d => d >= 59 && d <= 63);
                // A world of 2 x 2 blocks wants two walled towns.
                t.setWall(t.searchAlliedTown(camp), true);
                p.D.updateLow();
                Assert.DoesNotContain(p.D.dialogue, d => d >= 59 && d <= 63);
                // Removing camp 1's town queues 62 and opens page 7.
                t.deleteTown(t.searchAlliedTown(1));
                p.D.updateLow();
                Assert.Contains(62, p.D.dialogue);
                Assert.Equal(7, p.M.getPage(0));
                // Once the queue is drained, another slow step does not queue 62 again, so each
                // victory fires only once.
                while (!p.D.noDialogue())
                    p.D.checkDialogue();
                p.D.updateLow();
                Assert.DoesNotContain(62, p.D.dialogue);
            }
        }
    }
}
