/*
 * Checks that a world left running grows towns, spreads resources and lair guards, and drains
 * villagers' life. Count scans every character slot but counts only living ones that pass a
 * predicate. Resources counts map cells whose deco is 1 or 2, so growth can be compared before and
 * after. FreeBlockTown picks the team town to fund, using CityPlace to test a neighbouring block
 * and Room to rank candidates. The map is reloaded until such a town exists, and then thousands of
 * update and updateLow calls run before the counts are compared.
 */
using System;
using Diplomatie;
using Microsoft.Xna.Framework;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class WorldTests
    {
        internal static int Count(Play p, Func<int, bool> test)
        {
            int n = 0;
            for (int i = 0; i < p.D.getPerso().getNb(); i++)
                if (p.D.getPerso().isAlive(i) && test(i))
                    n++;
            return n;
        }

        private static int Resources(Play p)
        {
            int n = 0;
            for (int x = 0; x < p.G.mapSize.X; x++)
                for (int y = 0; y < p.G.mapSize.Y; y++)
                {
                    int deco = p.D.getMap().getDeco(new Point(x, y));
                    if (deco == 1 || deco == 2)
                        n++;
                }
            return n;
        }

        /// <summary>
        /// The player town with the most room to build that has a free block beside it, where its
        /// market can found a colony; -1 when there is none.
        /// </summary>
        private static int FreeBlockTown(Play p)
        {
            Town t = p.D.getTown();
            // Blocks are 30 cells wide, and each side has world X + 2 blocks. For world 2 that is
            // 4 blocks, matching a 120 cell map.
            int size = p.D.getWorld().X + 2;
            int best = -1;
            int bestRoom = -1;
            for (int i = 0; i < t.getTownNb(); i++)
            {
                // Only team towns, with a camp from 0 to ennemyCamp, are candidates. Ruins at -2
                // and lairs are skipped.
                if (t.getCamp(i) < 0 || t.getCamp(i) > p.D.ennemyCamp)
                    continue;
                Point block = new Point(t.getPos(i).X / 30, t.getPos(i).Y / 30);
                for (int d = 0; d < 4; d++)
                {
                    Point v = p.D.getMap().getVoisin(block, p.D.dirPersoToDirMap(d));
                    // The neighbour must lie inside the map, have minimap value -1, and hold a
                    // city place. The comparison is strict, so on equal room the earlier town is
                    // kept.
                    if (v.X != -1 && v.Y != -1 && v.X < size && v.Y < size && t.getMiniMap(v) == -1 && CityPlace(p, v) && Room(p, i) > bestRoom)
                    {
                        best = i;
                        bestRoom = Room(p, i);
                    }
                }
            }
            return best;
        }

        private static int Room(Play p, int town)
        {
            int room = 0;
            Point c = p.D.getTown().getPos(town);
            // The window runs from c - 8 to c + 7 on each axis, so it covers 16 by 16 cells.
            for (int x = c.X - 8; x < c.X + 8; x++)
                for (int y = c.Y - 8; y < c.Y + 8; y++)
                    if (p.D.getMap().isSquareFree(new Point(x, y), 3) && p.D.getMap().getDeco(new Point(x, y)) != -2)
                        room++;
            return room;
        }

        private static bool CityPlace(Play p, Point block)
        {
            // Only offsets 7 to 22 inside the block are tried. For block (1, 2) that covers x 37
            // to 52 and y 67 to 82. The first cell with a free 5-square that also has resources is
            // enough.
            for (int x = 7; x < 23; x++)
                for (int y = 7; y < 23; y++)
                {
                    Point c = new Point(block.X * 30 + x, block.Y * 30 + y);
                    if (p.D.getMap().isSquareFree(c, 5) && p.D.getMap().hasRessources(c, 5))
                        return true;
                }
            return false;
        }

        [Fact]
        public void TownsGrowLairsSendWavesLifeDrains()
        {
            using (Play p = Play.World(2))
            {
                // A town with a free block beside it, where its market can found a colony.
                int rich = FreeBlockTown(p);
                // The map is reloaded at most ten times, until a team town has a free neighbouring
                // block.
                for (int k = 0; k < 10 && rich == -1; k++)
                {
                    p.D.loadMap(p.G.Content);
                    rich = FreeBlockTown(p);
                }
                Town t = p.D.getTown();
                Personnage h = p.D.getPerso();
                int town = h.getTown(0);
                int camp = h.getCamp(0);
                // The lairs' guards; the wild beasts live on their own.
                Func<int, bool> guard = i => h.getType(i) >= 16 && h.getType(i) % 4 == 2;
                int guards = Count(p, guard);
                int resources = Resources(p);
                int towns = t.getTownNb();
                // After the first updateLow, the team town of character 0 holds exactly one
                // habitant.
                p.D.updateLow();
                Assert.Equal(1, t.getHabitantNb(town));
                int villager = t.getHabitant(town, 0);
                float life = h.getLife(villager);
                p.D.updateLow();
                // Each updateLow takes exactly 1 life from the villager.
                Assert.Equal(life - 1, h.getLife(villager));

                // From here on the test follows the chosen town, not the player's starting town.
                town = rich;
                camp = t.getCamp(town);
                t.giveRessource(town, 0, 2000);
                t.giveRessource(town, 1, 2000);
                // 300 rounds of 20 update calls and one updateLow each, 6000 update calls in all,
                // let the funded town build.
                for (int k = 0; k < 300; k++)
                {
                    for (int u = 0; u < 20; u++)
                        p.D.update();
                    p.D.updateLow();
                }
                // Runs at most 2000 more updateLow calls and stops as soon as the town count
                // changes.
                for (int k = 0; k < 2000 && t.getTownNb() == towns; k++)
                    p.D.updateLow();
                Assert.Equal(8, t.getBuildingNb(town));
                Assert.Equal(16, t.getMaxHabitant(town));
                // Each of the six houses stands on the map.
                int houses = 0;
                // The count uses the same 16 by 16 window around the town as Room.
                for (int x = t.getPos(town).X - 8; x < t.getPos(town).X + 8; x++)
                    for (int y = t.getPos(town).Y - 8; y < t.getPos(town).Y + 8; y++)
                        if (p.D.getMap().getDeco(new Point(x, y)) == 12)
                            houses++;
                Assert.Equal(6, houses);
                Assert.True(t.getHabitantNb(town) > 4);
                Assert.Equal(1, t.getMarketNb(town));
                Assert.Equal(1, t.getMaxedTownNb(camp));
                // The market founds a colony in a free block: a ruin, that merchants may have
                // rebuilt already.
                Assert.True(t.getTownNb() > towns);
                // Town indices start at 0, so the first town founded afterwards has index towns.
                Assert.True(t.getCamp(towns) == -2 || t.getCamp(towns) >= 0 && t.getCamp(towns) <= p.D.ennemyCamp);
                Assert.True(Count(p, guard) > guards);
                Assert.True(Resources(p) > resources);
                // At least one living character of type 4 or 5 must have a target town set.
                Assert.True(Count(p, i => (h.getType(i) == 4 || h.getType(i) == 5) && h.getObjectifTown(i) != -1) > 0);
            }
        }
    }
}
