/*
 * Holds the tile grids of a game map: ground kind, shadow, decoration with a resource quantity,
 * the unit and town on each tile, the last attack on each tile, and which tiles have been seen.
 * reset must run first, because it sizes every grid from G.mapSize and fills in starting values
 * and the eight neighbours of each tile. After that, update runs each tick to count down attack
 * timers and sometimes grow or refill wood and food on one random tile. The other methods read and
 * write single tiles, test whether a tile can be entered, and measure distances between points.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Diplomatie
{
    /// <summary>
    /// None of the grids exist until reset is called, so every tile accessor throws before then.
    /// </summary>
    class Map
    {
        private Game1 G;
        private Data D;
        private Random R;
        /// <summary>
        /// X and Y are used as two separate values. setDeco, decoFree and isFreeWithDeco accept
        /// only tiles whose Y is 0, and setShadow treats Y 1 and 2 specially.
        /// </summary>
        private Point[,] ground;
        private Point[,] shadow;
        private int[,] deco;
        /// <summary>
        /// Holds -1 for an empty tile, otherwise the number of the unit on it.
        /// </summary>
        private int[,] perso;
        private int[,] quantity;
        private int[,] town;
        /// <summary>
        /// The third index is a direction from 0 to 7, laid out as 0 1 2 on the row above, 3 and 4
        /// to the left and right, and 5 6 7 on the row below. A direction that leaves the map holds
        /// (-1, -1).
        /// </summary>
        private Point[, ,] voisin;
        private bool[,] visibility;
        private int[,] attType;
        private int[,] attDegats;
        /// <summary>
        /// A tile's attack data is valid while this counter is 0 or more. setAttack sets it to 25,
        /// and update lowers it by one each tick down to -1.
        /// </summary>
        private int[,] attTemps;
        public Map(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            R = new Random();
        }
        internal void reset()
        {
            // Every size is read from G.mapSize now, so a later change of map size takes effect
            // only at the next reset. quantity and the three attack grids stay at C#'s default of
            // zero.
            ground = new Point[G.mapSize.X, G.mapSize.Y];
            shadow = new Point[G.mapSize.X, G.mapSize.Y];
            deco = new int[G.mapSize.X, G.mapSize.Y];
            perso = new int[G.mapSize.X, G.mapSize.Y];
            town = new int[G.mapSize.X, G.mapSize.Y];
            // init writes directions 0 to 7 directly, so D.dirNb must be at least 8 or those
            // writes go out of range.
            voisin = new Point[G.mapSize.X, G.mapSize.Y, D.dirNb];
            attType = new int[G.mapSize.X, G.mapSize.Y];
            attDegats = new int[G.mapSize.X, G.mapSize.Y];
            attTemps = new int[G.mapSize.X, G.mapSize.Y];
            quantity = new int[G.mapSize.X, G.mapSize.Y];
            visibility = new bool[G.mapSize.X, G.mapSize.Y];
            init();
        }
        private void init()
        {
            resetVisibility();
            for (int i = 0; i < G.mapSize.X; i++)
            {
                for (int j = 0; j < G.mapSize.Y; j++)
                {
                    // Every tile starts with no shadow, no unit, no town and no decoration. Each
                    // neighbour slot starts off map and is then filled only where the neighbour
                    // lies inside the grid. For example, on tile (0, 0) only directions 4, 6 and 7
                    // are set.
                    shadow[i, j] = new Point(-1, -1);
                    perso[i, j] = -1;
                    town[i, j] = -1;
                    deco[i, j] = 0;
                    ground[i, j] = new Point();
                    voisin[i, j, 0] = new Point(-1, -1);
                    voisin[i, j, 1] = new Point(-1, -1);
                    voisin[i, j, 2] = new Point(-1, -1);
                    voisin[i, j, 3] = new Point(-1, -1);
                    voisin[i, j, 4] = new Point(-1, -1);
                    voisin[i, j, 5] = new Point(-1, -1);
                    voisin[i, j, 6] = new Point(-1, -1);
                    voisin[i, j, 7] = new Point(-1, -1);
                    if (j > 0 && i > 0) voisin[i, j, 0] = new Point(i - 1, j - 1);
                    if (j > 0) voisin[i, j, 1] = new Point(i, j - 1);
                    if (j > 0 && i<G.mapSize.X-1) voisin[i, j, 2] = new Point(i + 1, j - 1);
                    if (i > 0) voisin[i, j, 3] = new Point(i - 1, j);
                    if (i < G.mapSize.X - 1) voisin[i, j, 4] = new Point(i + 1, j);
                    if (j < G.mapSize.Y - 1 && i>0) voisin[i, j, 5] = new Point(i - 1, j + 1);
                    if (j < G.mapSize.Y - 1) voisin[i, j, 6] = new Point(i , j + 1);
                    if (j < G.mapSize.Y - 1 && i<G.mapSize.X-1) voisin[i, j, 7] = new Point(i + 1, j + 1);
                }
            }
        }
        public void resetVisibility()
        {
            for (int i = 0; i < G.mapSize.X; i++)
            {
                for (int j = 0; j < G.mapSize.Y; j++)
                {
                    visibility[i, j] = false;
                }
            }
        }
        /// <summary>
        /// Only adds shadow values and never clears them, so it is meant to run once after the
        /// ground is set, on top of the (-1, -1) that init leaves. Off-map neighbours are (-1, -1),
        /// and inBorder rejects them.
        /// </summary>
        internal void setShadow()
        {
            for (int i = 0; i < G.mapSize.X; i++)
            {
                for (int j = 0; j < G.mapSize.Y; j++)
                {
                    Point pos = new Point();
                    if (ground[i, j].Y == 2 || ground[i, j].Y == 1)
                    {
                        pos = voisin[i, j, 3];
                        if (inBorder(pos) && ground[pos.X, pos.Y].Y == 0) shadow[pos.X, pos.Y].Y = 1;
                    }
                }
            }
            // This second pass writes only shadow.X, and the first pass wrote only shadow.Y. For a
            // raised tile, its right neighbour gets X = 2 when that neighbour has Y 0, but it gets
            // -1 if the tile above the raised one also has Y 0. A Y 2 tile next to a Y 1 tile to
            // its right sets X = 0 on that tile.
            for (int i = 0; i < G.mapSize.X; i++)
            {
                for (int j = 0; j < G.mapSize.Y; j++)
                {
                    Point pos = new Point();
                    if(ground[i, j].Y == 2 || ground[i, j].Y == 1)
                    {
                        pos = voisin[i, j, 4];
                        Point pos2 = voisin[i, j, 1];
                        if (inBorder(pos))
                        {
                            if (ground[pos.X, pos.Y].Y == 0) shadow[pos.X, pos.Y].X = 2;
                            if (inBorder(pos2) && ground[pos.X, pos.Y].Y == 0 && ground[pos2.X, pos2.Y].Y == 0) shadow[pos.X, pos.Y].X = -1;
                        }
                    }
                    if(ground[i, j].Y == 2 )
                    {
                        pos = voisin[i, j, 4];
                        if (inBorder(pos) && ground[pos.X, pos.Y].Y == 1) shadow[pos.X, pos.Y].X = 0;
                    }
                }
            }
        }
        internal void update()
        {
            for (int i = 0; i < G.mapSize.X; i++)
            {
                for (int j = 0; j < G.mapSize.Y; j++)
                {
                    // A timer that starts at zero also drops to -1 on the first tick.
                    if (attTemps[i, j] >= 0) attTemps[i, j]--;
                }
            }
            // Resource growth is tried on about half of the ticks.
            if(R.Next(2) == 0) croissanceDeco();
        }
        private void croissanceDeco()
        {
            int foodC = 0;
            int woodC = 0;
            // This local hides the voisin field. getVoisin still reads the field.
            Point voisin = new Point();
            Point pos = new Point(D.getRandom().Next(G.mapSize.X), D.getRandom().Next(G.mapSize.Y));
            // The growth chance is worldF out of 16. World X 0 gives 2 squared = 4, so 4/16. World
            // X 2 gives 16, so growth is tried on every call.
            int worldF = D.getWorld().X + 2;
            worldF = worldF * worldF;
            if (R.Next(16) < worldF)
            {
                if (getDeco(pos) == 0)
                {
                    // isFree also requires an empty tile with ground Y 0 and ground X other than
                    // 5, so growth never lands on a unit or on blocked ground.
                    if (isFree(pos))
                    {
                        for (int i = 0; i < D.dirNb; i++)
                        {
                            voisin = getVoisin(pos, i);
                            // Each neighbouring wood or food adds 2 to its count, so neighbours
                            // make more of the same resource grow.
                            if (voisin.X != -1 && getDeco(voisin) == 1) woodC += 2;
                            if (voisin.X != -1 && getDeco(voisin) == 2) foodC += 2;
                        }
                        if (ground[pos.X, pos.Y].X != 7)
                        {
                            // With no resource neighbours, r < 1 gives wood (1/64) and r < 2
                            // gives food (1/64). With one wood neighbour, woodC = 2, so wood
                            // needs r < 17, a 17/64 chance.
                            int r = R.Next(64);
                            if (r < woodC * 8 + 1)
                            {
                                setDeco(pos, 1);
                                return;
                            }
                            if (r < woodC * 8 + foodC * 8 + 2)
                            {
                                setDeco(pos, 2);
                                return;
                            }
                        }
                        else
                        {
                            // Ground type 7 always gets food when a free tile there is picked. Its
                            // quantity is 1 from setDeco plus 5, so 6.
                            setDeco(pos, 2);
                            addQuantity(pos, 5);
                            return;
                        }
                    }
                }
                else if (getDeco(pos) == 1)
                {
                    // Wood only regrows while no unit stands on it. On ground type 7 it gains 4
                    // instead of 2.
                    if (perso[pos.X, pos.Y] == -1)
                    {
                        addQuantity(pos, 2);
                        if (getGround(pos).X == 7)
                        {
                            addQuantity(pos, 2);
                            return;
                        }
                    }
                }
                else if (getDeco(pos) == 1 || getDeco(pos) == 2)
                {
                    // Only food tiles reach this branch, because deco 1 is handled above. A food
                    // tile with no unit on it gains 4, or 8 on ground type 7, and addQuantity caps
                    // it at 10.
                    if (perso[pos.X, pos.Y] == -1)
                    {
                        addQuantity(pos, 4);
                        if (getGround(pos).X == 7)
                        {
                            addQuantity(pos, 4);
                        }
                    }
                }
            }
        }
        internal Point getGround(Point pos)
        {
            return ground[pos.X, pos.Y];
        }
        internal Point getVoisin(Point pos, int dir)
        {
            return voisin[pos.X, pos.Y, dir];
        }
        internal void setGround(Point pos, Point val)
        {
            ground[pos.X, pos.Y] = new Point(val.X, val.Y);
        }
        internal void setDeco(Point pos, int val)
        {
            // Tiles with ground Y other than 0, or ground X 5, ignore the call without any change.
            // Values other than 0, 1 and 2 set deco but leave quantity as it was.
            if (ground[pos.X, pos.Y].Y == 0 && ground[pos.X, pos.Y].X != 5)
            {
                deco[pos.X, pos.Y] = val;
                // A new wood or food tile always starts with quantity 1.
                if (val == 1 || val == 2) quantity[pos.X, pos.Y] = 1;
                if (val == 0) resetQuantity(pos);
            }
        }
        internal void addQuantity(Point pos, int val)
        {
            quantity[pos.X, pos.Y] += val;
            // There is an upper cap of 10 and no lower bound. For example, 8 + 5 gives 10.
            if (quantity[pos.X, pos.Y] > 10) quantity[pos.X, pos.Y] = 10;
        }
        internal int getQuantity(Point pos)
        {
            return quantity[pos.X, pos.Y];
        }
        internal void resetQuantity(Point pos)
        {
            quantity[pos.X, pos.Y] = 0;
        }
        /// <summary>
        /// Each harvest takes one unit. When the count falls to 0 or below, the decoration is
        /// removed, so a tile at 1 is cleared by one use.
        /// </summary>
        internal void useRessource(Point pos)
        {
            quantity[pos.X, pos.Y]--;
            if (quantity[pos.X, pos.Y] <= 0)
            {
                deco[pos.X, pos.Y] = 0;
                quantity[pos.X, pos.Y] = 0;
            }
        }
        internal bool inBorder(Point pos)
        {
            if (pos.X < 0 || pos.Y < 0 || pos.X > G.mapSize.X - 1 || pos.Y > G.mapSize.Y - 1) return false;
            return true;
        }
        /// <summary>
        /// Out-of-map tiles are never free. A positive decoration blocks the tile except for value
        /// 24, while 0 and negative values do not block. Ground X 5 and any ground Y other than 0
        /// also block.
        /// </summary>
        internal bool decoFree(Point pos)
        {
            if (!inBorder(pos)) return false;
            if (deco[pos.X, pos.Y] > 0 && deco[pos.X, pos.Y] != 24) return false;
            if (ground[pos.X, pos.Y].X == 5) return false;
            if (ground[pos.X, pos.Y].Y != 0) return false;
            return true;
        }
        /// <summary>
        /// Unlike decoFree, this ignores decoration and ground X and checks only the map edge and
        /// ground Y.
        /// </summary>
        internal bool isFreeWithDeco(Point pos)
        {
            if (!inBorder(pos)) return false;
            if (ground[pos.X, pos.Y].Y != 0) return false;
            return true;
        }
        /// <summary>
        /// Free also when the unit standing here is numP itself, so a unit's own tile does not
        /// block it.
        /// </summary>
        public bool isFree(Point pos, int numP)
        {
            if (!decoFree(pos)) return false;
            if (perso[pos.X, pos.Y] != -1 && numP != perso[pos.X, pos.Y]) return false;
            return true;
        }
        /// <summary>
        /// Blocks only a different unit of the same camp. Enemy units, and units whose camp is -1,
        /// leave the tile free.
        /// </summary>
        public bool isFree(Point pos, int numP, int camp)
        {
            if (!decoFree(pos)) return false;
            int otherNum = perso[pos.X, pos.Y];
            if (otherNum != -1)
            {
                int otherCamp = D.getPerso().getCamp(otherNum);
                if (otherCamp != -1 && camp == otherCamp && numP != perso[pos.X, pos.Y]) return false;
            }
            return true;
        }
        public bool isFree(Point pos)
        {
            if (!decoFree(pos)) return false;
            if (perso[pos.X, pos.Y] != -1) return false;
            return true;
        }
        internal int getDeco(Point pos)
        {
            return deco[pos.X, pos.Y];
        }
        /// <summary>
        /// Returns the live grid rather than a copy, so writes by the caller change the map.
        /// </summary>
        internal Point[,] getGround()
        {
            return ground;
        }
        internal int[,] getDeco()
        {
            return deco;
        }
        internal int getPerso(Point pos)
        {
            return perso[pos.X, pos.Y];
        }
        internal void setPerso(Point pos, int numP)
        {
            perso[pos.X, pos.Y] = numP;
        }
        /// <summary>
        /// Gives the absolute difference on each axis separately. For example, (5, 2) and (3, 7)
        /// give (2, 5).
        /// </summary>
        public Point getDecalage(Point last, Point actual)
        {
            Point diff = new Point(last.X - actual.X, last.Y - actual.Y);
            if (diff.X < 0) diff.X = -diff.X;
            if (diff.Y < 0) diff.Y = -diff.Y;
            return diff;
        }
        /// <summary>
        /// Manhattan distance. For the same two points it is 2 + 5 = 7.
        /// </summary>
        public int getDistance(Point last, Point actual)
        {
            Point diff = new Point(last.X - actual.X, last.Y - actual.Y);
            if (diff.X < 0) diff.X = -diff.X;
            if (diff.Y < 0) diff.Y = -diff.Y;
            int distance = diff.X + diff.Y;
            return distance;
        }
        internal Point getShadow(Point pos)
        {
            return shadow[pos.X, pos.Y];
        }
        internal int getAttackedType(Point pos)
        {
            return attType[pos.X, pos.Y];
        }
        internal int getAttackedDegats(Point pos)
        {
            return attDegats[pos.X, pos.Y];
        }
        internal int getAttackedTemps(Point pos)
        {
            return attTemps[pos.X, pos.Y];
        }
        /// <summary>
        /// The tile records the attack even when no unit stands there. Effects apply to an enemy
        /// when degats is 0 or more, or to an ally when degats is negative, since &amp;&amp; binds
        /// tighter than ||.
        /// </summary>
        internal void setAttack(int numP, Point pos, int type, int degats, int special)
        {
            attType[pos.X, pos.Y] = type;
            attDegats[pos.X, pos.Y] = degats;
            attTemps[pos.X, pos.Y] = 25;
            int campA = D.getPerso().getCamp(numP);
            int numPC = perso[pos.X, pos.Y];
            if (numPC != -1)
            {
                int campC = D.getPerso().getCamp(numPC);
                if (campA != campC && degats >= 0 || campA == campC && degats < 0)
                {
                    // Special 9 skips the status effect and applies only the damage.
                    if (special != 9) D.getPerso().setSpecial(numPC, special, D.Wis);
                    int campP = D.getPerso().getCamp(numPC);
                    int tP = D.getPerso().getType(numPC);
                    bool dead = D.getPerso().attacked(numPC, degats);
                    // A kill is reported only when the attacker passes D.isPlaying.
                    if (dead && D.isPlaying(numP)) D.getTexte().addKill(campP, tP, numP);
                    // Strength grows only for real damage to an enemy. Zero damage and healing do
                    // not add it.
                    if (campA != campC && degats > 0) D.getPerso().addSTR(numP);
                    int tAgressor = D.getPerso().getType(numP);
                    // Attacker types 16 and above with type % 4 == 1, such as 17 or 21, gain carry
                    // on a coin flip.
                    if (tAgressor >= 16 && tAgressor % 4 == 1 && D.getRandom().Next(2) == 0) D.getPerso().addCarry(numP);
                }
            }
        }
        /// <summary>
        /// Steps within a local window of (2*sight+1) squared cells, not within the map. With sight
        /// 2, results must lie in 0 to 4 on both axes, or (-1, -1) is returned. A dir outside 0 to
        /// 7 returns pos unchanged if it fits in the window.
        /// </summary>
        internal Point getAbsoluteVoisin(Point pos, int dir, int sight)
        {
            Point result = new Point(pos.X, pos.Y);
            if (dir == 0) result = new Point(pos.X - 1, pos.Y - 1);
            if (dir == 1) result = new Point(pos.X, pos.Y - 1);
            if (dir == 2) result = new Point(pos.X + 1, pos.Y - 1);
            if (dir == 3) result = new Point(pos.X - 1, pos.Y);
            if (dir == 4) result = new Point(pos.X + 1, pos.Y);
            if (dir == 5) result = new Point(pos.X - 1, pos.Y + 1);
            if (dir == 6) result = new Point(pos.X, pos.Y + 1);
            if (dir == 7) result = new Point(pos.X + 1, pos.Y + 1);
            if (result.X < 0 || result.Y < 0 || result.X > 2 * sight || result.Y > 2 * sight) return new Point(-1, -1);
            return result;
        }
        /// <summary>
        /// Gives the unit step for each direction in the same layout as voisin. An unknown dir
        /// falls back to (-1, -1), the same as direction 0.
        /// </summary>
        internal Point getDirection(int dir)
        {
            if (dir == 0) return new Point(-1, -1);
            if (dir == 1) return new Point(0, -1);
            if (dir == 2) return new Point(1, -1);
            if (dir == 3) return new Point(-1, 0);
            if (dir == 4) return new Point(1, 0);
            if (dir == 5) return new Point(-1, 1);
            if (dir == 6) return new Point(0, 1);
            if (dir == 7) return new Point(1, 1);
            return new Point(-1, -1);
        }
        internal void setQuantity(Point pos, int val)
        {
            quantity[pos.X, pos.Y] = val;
        }
        /// <summary>
        /// Integer division by the tile width turns a Manhattan distance into whole tiles. For
        /// example, 70 with a caseSize.X of 32 gives 2.
        /// </summary>
        internal int getCaseDistance(Point last, Point actual)
        {
            int dist = getDistance(last, actual);
            dist /= G.caseSize.X;
            return dist;
        }
        /// <summary>
        /// Checks a square of side 2*((p-1)/2)+1 around pos, so p 3 and p 4 both check 3x3. Tiles
        /// off the map count as not free, because isFree uses inBorder.
        /// </summary>
        internal bool isSquareFree(Point pos, int p)
        {
            bool free = true;
            int pp = (p - 1) / 2;
            for (int i = pos.X - pp; i <= pos.X + pp; i++)
            {
                for (int j = pos.Y - pp; j <= pos.Y + pp; j++)
                {
                    Point posO = new Point(i, j);
                    if (!isFree(posO)) free = false;
                }
            }
            return free;
        }
        /// <summary>
        /// Returns (-1, -1) when 1000 tries find no free tile in the window.
        /// </summary>
        internal Point getTeleportPos(Point pos, int val)
        {
            bool free = false;
            Point result = new Point(-1, -1);
            Random r = new Random();
            for (int tries = 0; !free && tries < 1000; tries++)
            {
                // Offsets run from -val to val-1 on each axis. With val 3 that is -3 to 2.
                result = new Point(pos.X + (r.Next(val * 2) - val), pos.Y + (r.Next(val * 2) - val));
                if (D.getMap().isFree(result)) free = true;
            }
            if (!free)
                return new Point(-1, -1);
            return result;
        }
        internal bool hasRessources(Point pos, int dist)
        {
            int woodC = 0;
            int foodC = 0;
            Point posO;
            // Scans an 11x11 square around pos. Both wood and food must appear at least once.
            for (int i = pos.X - 5; i <= pos.X + 5; i++)
            {
                for (int j = pos.Y - 5; j <= pos.Y + 5; j++)
                {
                    posO = new Point(i, j);
                    if (!inBorder(posO)) continue;
                    // Counts deco values whose value % 8 is 1 (wood) or 2 (food) with value / 8
                    // below 4. For wood those are 1, 9, 17 and 25.
                    if (deco[posO.X, posO.Y] % 8 == 1 && deco[posO.X, posO.Y] / 8 < 4) woodC++;
                    if (deco[posO.X, posO.Y] % 8 == 2 && deco[posO.X, posO.Y] / 8 < 4) foodC++;
                }
            }
            if (foodC != 0 && woodC != 0) return true;
            return false;
        }
        internal int getTown(Point pos)
        {
            return town[pos.X, pos.Y];
        }
        internal void setTown(Point pos, int townNum)
        {
            town[pos.X, pos.Y] = townNum;
        }
        /// <summary>
        /// The inequalities are strict, so the area is the 19x19 square reaching 9 tiles from the
        /// town position of that unit.
        /// </summary>
        internal bool inQGArea(int perso, Point cible)
        {
            int town = D.getPerso().getTown(perso);
            Point pos = D.getTown().getPos(town);
            if (pos.X - 10 < cible.X && pos.Y - 10 < cible.Y && pos.X + 10 > cible.X && pos.Y + 10 > cible.Y) return true;
            return false;
        }
        /// <summary>
        /// A tile is counted by addVisibility only the first time it becomes visible. Later calls,
        /// and positions off the map, do nothing.
        /// </summary>
        internal void setVisibility(Point pos, bool val)
        {
            if (inBorder(pos) && !visibility[pos.X, pos.Y])
            {
                visibility[pos.X, pos.Y] = true;
                D.getTexte().addVisibility();
            }
        }
        internal bool isVisible(Point pos)
        {
            return (inBorder(pos) && visibility[pos.X, pos.Y]);
        }
        internal bool isBarrierOk(Point pos)
        {
            // isFree already rejects positive decorations. This also rejects deco -2, which
            // decoFree lets through.
            if (isFree(pos) && getDeco(pos) != -2) return true;
            return false;
        }

        /// <summary>
        /// Counts tiles in the 17x17 square around the town whose deco equals ress exactly. Unlike
        /// hasRessources, no % 8 grouping is done here.
        /// </summary>
        internal int getRemainingRessource(int town, int ress)
        {
            int res = 0;
            Point pos = D.getTown().getPos(town);
            for (int i = pos.X - 8; i <= pos.X + 8; i++)
            {
                for (int j = pos.Y - 8; j <= pos.Y + 8; j++)
                {
                    Point posO = new Point(i, j);
                    if (D.getMap().inBorder(posO))
                    {
                        int deco = D.getMap().getDeco(posO);
                        if (ress == deco) res++;
                    }
                }
            }
            return res;
        }
    }
}
