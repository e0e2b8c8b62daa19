/*
 * Manages every town on the map: its cell on a mini-map grid of 30-tile cells, its camp, wood and
 * food stock, inhabitants and buildings, and a per-town distance field that ends up holding only
 * its road tiles. addTown draws the town, fills its distance field with a list-driven flood fill
 * from the centre, then rebuilds roads toward neighbouring player towns, and recomputes those
 * neighbours' fields as well. updateLow drives growth on each slow tick: monsters spawn around
 * monster towns, food is spent on villagers, and wood is spent on buildings, walls and new towns
 * in empty neighbouring cells. Camp values carry state: 0 to 7 are player camps, 8 and above
 * monster towns, -1 deleted, and -2 ruined until rebuildTown gives the town to a camp.
 */
using System;
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    /// <summary>
    /// All per-town arrays are indexed by the town number that addTown returns and are sized
    /// maxTown, so the class holds at most 25 towns.
    /// </summary>
    class Town
    {

        private Game1 G;
        private Data D;

        /// <summary>
        /// One entry per 30x30 cell of the map, holding the number of the town in that cell or -1;
        /// its side is world X plus 2, and neighbour lookups reject that value as an index.
        /// </summary>
        private int[,] miniMap;

        /// <summary>
        /// Absolute tile coordinates of each town centre; deleteTown sets the entry to (-1, -1).
        /// </summary>
        private Point[] pos;
        private int[] camp;
        /// <summary>
        /// Second index 0 is wood and 1 is food, as getCampWood and getCampFood read them;
        /// addVillager spends index 1 and the building code spends index 0.
        /// </summary>
        private int[,] ressource;
        private int[] HP;
        private int townNb;
        /// <summary>
        /// 4 + 2 * house reaches 16 after six houses, and addBuilding places at most six, so
        /// getMaxHabitant never exceeds this slot count.
        /// </summary>
        private int maxHabitant = 16;
        private int maxTown = 25;

        /// <summary>
        /// Perso number stored in each inhabitant slot, or -1 for a free slot; the slot index also
        /// picks the job in getJob.
        /// </summary>
        private int[,] habitant;
        private int[] habitantNb;
        private int[] building;
        private int[] house;
        /// <summary>
        /// Per-town distance in steps from the town centre, -1 where unreached; after setPath it
        /// only keeps values on road tiles.
        /// </summary>
        private int[,,] path;
        /// <summary>
        /// Scratch layers filled by setRoad, one per neighbour direction 0 to 3, merged into path
        /// by roadToPath.
        /// </summary>
        private int[,,] road;
        /// <summary>
        /// Work list for the flood fill: listVal is -1 on an empty slot, and listSize is one past
        /// the last slot in use.
        /// </summary>
        private Point[] listPos;
        private int[] listVal;
        private int listSize;

        /// <summary>
        /// Counts addMonsterWait calls until the next monster wave.
        /// </summary>
        private int monsterWait;

        private int[] farmNb;
        private int[] barrackNb;
        private int[] marketNb;
        /// <summary>
        /// Set once the first wall piece is placed; getMaxedTownNb counts towns that have it.
        /// </summary>
        private bool[] wall;

        public Town(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            reset();
        }

        /// <summary>
        /// Clears all towns, fills the sentinel -1 into the mini-map, inhabitant slots, path and
        /// work list, and allocates the road layers; the constructor calls it, so G and D must be
        /// set before.
        /// </summary>
        public void reset()
        {
            townNb = 0;

            // The mini-map gets world X plus 2 cells per side, so index values from 0 to world X
            // plus 1 are valid.
            int size = D.getWorld().X + 2;
            miniMap = new int[size, size];

            camp = new int[maxTown];
            pos = new Point[maxTown];
            ressource = new int[maxTown, 2];
            HP = new int[maxTown];
            habitant = new int[maxTown, maxHabitant];
            habitantNb = new int[maxTown];
            building = new int[maxTown];
            house = new int[maxTown];

            farmNb = new int[maxTown];
            barrackNb = new int[maxTown];
            marketNb = new int[maxTown];
            wall = new bool[maxTown];

            for (int townNum = 0; townNum < maxTown; townNum++)
            {
                for (int ha = 0; ha < maxHabitant; ha++)
                {
                    habitant[townNum, ha] = -1;
                }

                farmNb[townNum] = 0;
                barrackNb[townNum] = 0;
                marketNb[townNum] = 0;
                wall[townNum] = false;
            }

            path = new int[G.mapSize.X, G.mapSize.Y, maxTown];
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    for (int n = 0; n < maxTown; n++)
                    {
                        path[x, y, n] = -1;
                    }
                }
            }
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    miniMap[x, y] = -1;
                }
            }
            // The work list has a fixed capacity of 10000 entries, shared by every flood fill.
            listVal = new int[10000];
            listPos = new Point[10000];
            for (int i = 0; i < 10000; i++)
            {
                listVal[i] = -1;
            }

            resetRoad();
        }

        /// <summary>
        /// Allocates road with maxTown layers but only sets layers 0 to 3 to -1, the ones setRoad
        /// writes and roadToPath reads.
        /// </summary>
        private void resetRoad()
        {
            road = new int[G.mapSize.X, G.mapSize.Y, maxTown];
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        road[x, y, n] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Permet de créer une ville à partir des coordonées Absolues du centre de la ville et retourne son numéro.
        /// </summary>
        internal int addTown(Point pos, int camp)
        {
            // Integer division by 30 gives the mini-map cell: a centre at (67, 112) lands in cell
            // (2, 3).
            Point miniMapPos = new Point(pos.X / 30, pos.Y / 30);
            miniMap[miniMapPos.X, miniMapPos.Y] = townNb;
            this.pos[townNb] = pos;
            this.camp[townNb] = camp;
            // HP is set here and is not read anywhere else in this class.
            HP[townNb] = 100;

            // Monster towns (camp 8 or more) get one deco tile at the centre, camp -2 gets the 3x3
            // pattern that deleteHabitant also draws, and every other camp gets the pattern that
            // rebuildTown draws.
            if (camp >= 8)
            {
                D.getMap().setDeco(pos, 16);
            }
            else if (camp == -2)
            { //QG

                D.getMap().setDeco(new Point(pos.X - 1, pos.Y - 1), 29);
                D.getMap().setDeco(new Point(pos.X, pos.Y - 1), 30);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y - 1), 31);
                D.getMap().setDeco(new Point(pos.X - 1, pos.Y), 37);
                D.getMap().setDeco(new Point(pos.X, pos.Y), 38);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y), 39);
                D.getMap().setDeco(new Point(pos.X - 1, pos.Y + 1), 45);
                D.getMap().setDeco(new Point(pos.X, pos.Y + 1), 46);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y + 1), 47);
            }
            else
            {
                D.getMap().setDeco(new Point(pos.X - 1, pos.Y - 1), 5);
                D.getMap().setDeco(new Point(pos.X, pos.Y - 1), 6);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y - 1), 7);
                D.getMap().setDeco(new Point(pos.X - 1, pos.Y), 13);
                D.getMap().setDeco(new Point(pos.X, pos.Y), 14);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y), 15);
                D.getMap().setDeco(new Point(pos.X - 1, pos.Y + 1), 21);
                D.getMap().setDeco(new Point(pos.X, pos.Y + 1), 22);
                D.getMap().setDeco(new Point(pos.X + 1, pos.Y + 1), 23);
            }

            // Every tile of the 3x3 footprint is marked on the map as belonging to this town.
            for (int posX = pos.X - 1; posX <= pos.X + 1; posX++)
            {
                for (int posY = pos.Y - 1; posY <= pos.Y + 1; posY++)
                {
                    Point position = new Point(posX, posY);
                    D.getMap().setTown(position, townNb);
                }
            }

            // townNb is still the new town's index here, so the new town's path is computed before
            // the counter moves on.
            setPath(townNb);

            // A neighbour cell equal to world X plus 2 lies outside the mini-map array, so it is
            // skipped along with -1.
            int border = D.getWorld().X + 2;
            for (int dir = 0; dir < 4; dir++)
            {
                int mapDir = D.dirPersoToDirMap(dir);
                miniMapPos = new Point(this.pos[townNb].X / 30, this.pos[townNb].Y / 30);
                // Each existing neighbour's paths are rebuilt because setPath only lays roads
                // toward towns present in the mini-map at that moment, and this town has just been
                // added.
                Point voisPos = D.getMap().getVoisin(miniMapPos, mapDir);

                if (voisPos.X != -1 && voisPos.Y != -1 && voisPos.X != border && voisPos.Y != border)
                {
                    int voisNum = miniMap[voisPos.X, voisPos.Y];
                    if (voisNum != -1)
                    {
                        setPath(voisNum);
                    }
                }
            }

            // Preconditions: fewer than maxTown towns exist and the centre is at least one tile
            // from the map edge, since the arrays and the 3x3 writes do not check either.
            townNb++;
            return townNb - 1;
        }

        /// <summary>
        /// Walks from actual toward the centre of town QGNum, always stepping to a neighbour whose
        /// distance is smaller, and turns each tile it passes into road. Each step lowers the
        /// distance, so recursion depth is bounded by the flood fill's limit of 50. Returns true
        /// once a neighbour is the town centre, which stops the caller's loop; nb is the layer of
        /// road to write.
        /// </summary>
        private bool setRoad(Point actual, int QGNum, int nb)
        {
            bool isBuilding = false;

            int buffer = path[actual.X, actual.Y, QGNum];

            // Only tiles whose deco value modulo 8 is below 3 and whose ground X is not 7, the
            // value addFarm writes, become road; other tiles are still walked through but not
            // marked.
            if (D.getMap().getDeco(actual) % 8 < 3 && D.getMap().getGround(actual).X != 7)
            {
                D.getMap().setDeco(actual, -2);
                road[actual.X, actual.Y, nb] = path[actual.X, actual.Y, QGNum];
                // Widens the road by one tile, trying map direction 3 and falling back to 4, then
                // 1 and falling back to 6.
                if (!setVoisinRoad(actual, 3))
                {
                    setVoisinRoad(actual, 4);
                }

                if (!setVoisinRoad(actual, 1))
                {
                    setVoisinRoad(actual, 6);
                }
            }

            for (int a = 0; a < 4; a++)
            {
                int dir = D.dirPersoToDirMap(a);
                Point post = D.getMap().getVoisin(actual, dir);

                if (post.X != -1)
                {
                    int numType = path[post.X, post.Y, QGNum];

                    // Only strictly smaller distances are followed, so the walk cannot loop back
                    // on itself.
                    if (numType != -1 && numType < buffer)
                    {
                        if (post != pos[QGNum])
                        {
                            isBuilding = setRoad(post, QGNum, nb);
                        }
                    }

                    if (isBuilding || post == pos[QGNum])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Marks the neighbour in map direction dir as road (deco -2) when its ground X is neither
        /// 5 nor 7, its ground Y is 0 and its deco modulo 8 is below 3; returns whether it did.
        /// </summary>
        private bool setVoisinRoad(Point actual, int dir)
        {
            Point post = D.getMap().getVoisin(actual, dir);

            Point ground = D.getMap().getGround(post);
            int deco = D.getMap().getDeco(post);

            if (ground.X != 5 && ground.X != 7 && ground.Y == 0 && deco % 8 < 3)
            {
                D.getMap().setDeco(post, -2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the full road network of town num in three stages: a flood fill of distances from
        /// the centre, roads laid from each neighbouring player town back down that field, and a
        /// final pass that keeps only road tiles in path.
        /// </summary>
        private void setPath(int num)
        {
            Point start = pos[num];

            //definit le plus court chemin de la ville à partir de son QG
            setPath(num, start, -1);
            // Repeatedly takes the first filled entry of the work list, expands it, and removes
            // it, until searchList finds nothing left.
            int front = searchList();
            while (front != -1)
            {
                setPath(num, listPos[front], listVal[front]);

                deleteList(front);
                front = searchList();
            }

            // Road layers are cleared here, so only roads toward this town's current neighbours
            // survive.
            resetRoad();

            //definit les routes entre la ville et ses voisins + l'infrastructure
            int border = D.getWorld().X + 2;
            for (int dir = 0; dir < 4; dir++)
            {
                int mapDir = D.dirPersoToDirMap(dir);
                Point miniMapPos = new Point(pos[num].X / 30, pos[num].Y / 30);
                Point voisPos = D.getMap().getVoisin(miniMapPos, mapDir);

                if (voisPos.X != -1 && voisPos.Y != -1 && voisPos.X != border && voisPos.Y != border)
                {
                    int voisNum = miniMap[voisPos.X, voisPos.Y];
                    if (voisNum != -1)
                    {
                        Point voisAbsPos = D.getTown().getPos(voisNum);
                        // A road is laid only if both towns are player towns: the neighbour's camp
                        // is neither -1 nor 8 or more, and this town's camp is below 8. Ruined
                        // towns (-2) do qualify.
                        if (camp[voisNum] != -1&&camp[voisNum]<8&&camp[num]<8)
                        {
                            // setRoad starts at the neighbour's centre and descends this town's
                            // distance field, so the road joins the two centres and is written
                            // into layer dir.
                            setRoad(voisAbsPos, num, dir);
                        }
                    }
                }
            }

            roadToPath(num);
        }

        /// <summary>
        /// Overwrites path for town num with the road layers: layer 0 wins, and layers 1 to 3 fill
        /// only tiles still -1. Tiles on no road become -1, so the flood-fill distances are
        /// discarded except where a road was laid.
        /// </summary>
        private void roadToPath(int num)
        {
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    path[x, y, num]=road[x, y, 0];

                    for (int dir = 1; dir < 4; dir++)
                    {
                        if (path[x, y, num] == -1 && road[x, y, dir] != -1)
                        {
                            path[x, y, num] = road[x, y, dir];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry at index actual by shifting every later entry down one slot, then
        /// shrinks listSize.
        /// </summary>
        private void deleteList(int actual)
        {
            for (int i = actual; i < listSize; i++)
            {
                listVal[i] = listVal[i + 1];
                listPos[i] = listPos[i + 1];
            }
            listSize--;
        }

        /// <summary>
        /// Expands one flood-fill step from start, whose distance is val. The first call passes -1,
        /// so the centre's neighbours get 0. A neighbour gets val + 1 when it is unreached or has a
        /// larger distance, its ground Y is 0, its ground X is not 5, and its deco is free (modulo
        /// 8 below 3), -1, or a QG deco; it is then queued.
        /// </summary>
        private void setPath(int num, Point start, int val)
        {
            for (int dir = 0; dir < 4; dir++)
            {
                int mapDir = D.dirPersoToDirMap(dir);
                Point n1 = D.getMap().getVoisin(start, mapDir);

                // Expansion stops from tiles at distance 50, so distances never exceed 50 and the
                // field covers only the area around the town.
                if (val < 50)
                {
                    if (n1.X != -1)
                    {
                        if (path[n1.X, n1.Y, num] == -1 || path[n1.X, n1.Y, num] > val + 1)
                        {
                            Point ground = D.getMap().getGround(n1);
                            int deco = D.getMap().getDeco(n1);
                            if (ground.Y == 0 && ground.X != 5)
                            {
                                if (deco % 8 < 3 || deco == -1 || D.isQGDeco(deco))
                                {
                                    path[n1.X, n1.Y, num] = val + 1;
                                    addList(n1, val + 1);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first slot below listSize whose value is not -1, or -1 when
        /// there is none.
        /// </summary>
        private int searchList()
        {
            int i = 0;
            while (listVal[i] == -1 && i < listSize)
            {
                i++;
            }
            if (i == listSize)
                return -1;
            else
                return i;
        }

        /// <summary>
        /// Queues pos with distance val. If pos is already queued with a value greater than or
        /// equal to val, nothing is added. If it is queued with a smaller value, that slot is
        /// overwritten with val. Otherwise val goes into the first slot whose value is -1, and
        /// listSize grows only when that slot is at the current end.
        /// </summary>
        private void addList(Point pos, int val)
        {
            int i = 0;
            bool canceled = false;
            bool changed = false;
            while (!changed && !canceled && i < 10000 && listVal[i] != -1)
            {
                if (listPos[i] == pos)
                {
                    if (listVal[i] >= val)
                    {
                        changed = true;
                    }
                    else
                    {
                        canceled = true;
                    }
                }
                if (!canceled)
                    i++;
            }

            if (!changed)
            {
                listVal[i] = val;
                listPos[i] = pos;
                if (listSize == i)
                {
                    listSize++;
                }
            }
        }

        /// <summary>
        /// Permet d'ajouter une ville aléatoirement sur la map
        /// </summary>
        internal bool addTown(bool human, int camp)
        {
            // Tries up to 100 random mini-map cells; success needs an empty cell, a centre
            // accepted by isCityPos within ten retries, and ground X below 5 at that centre.
            bool isOk = false;
            int cave = -1;
            int size = D.getWorld().X + 2;
            Point pos = new Point(D.getRandom().Next(size), D.getRandom().Next(size));

            Point townPos = new Point(-1, -1);
            int h = 0;

            while (h < 100 && (miniMap[pos.X, pos.Y] != -1 || !isOk))
            {
                pos = new Point(D.getRandom().Next(size), D.getRandom().Next(size));
                if (miniMap[pos.X, pos.Y] == -1)
                {
                    isOk = false;
                    int i = 0;
                    int decalage = 7;
                    int square = 2 * 8;
                    // The centre lies 7 to 22 tiles into the cell on each axis: cell (2, 3) gives
                    // X from 67 to 82 and Y from 97 to 112.
                    townPos = new Point(D.getRandom().Next(square) + decalage + pos.X * 30, D.getRandom().Next(square) + decalage + pos.Y * 30);
                    while (!isCityPos(townPos, human) && i < 10)
                    {
                        townPos = new Point(D.getRandom().Next(square) + decalage  + pos.X * 30, D.getRandom().Next(square) + decalage  + pos.Y * 30);

                        i++;
                    }
                    // The ground X at the chosen centre is kept, because a monster town's camp is
                    // built from it.
                    cave = D.getMap().getGround(townPos).X;
                    if (i < 10 && cave < 5)
                    {
                        isOk = true;
                    }
                }
                h++;
            }
            if (isOk)
            {
                int townNum = -1;
                if (!human)
                {
                    // Monster towns take camp 8 plus the ground X, so 8 to 12, and start with two
                    // monsters.
                    townNum = addTown(townPos, 8 + cave);
                    for (int m = 0; m < 2; m++)
                    {
                        addMonster(townNum);
                    }
                }
                else
                {
                    townNum = addTown(townPos, camp);
                    // A human town starts with 30 food and no wood.
                    ressource[townNum, 1] = 30;
                    ressource[townNum, 0] = 0;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Human towns need a free 5-tile square with resources around the centre; monster towns
        /// only need the centre tile to be free.
        /// </summary>
        private bool isCityPos(Point pos, bool human)
        {
            if (human)
                return D.getMap().isSquareFree(pos, 5) && D.getMap().hasRessources(pos, 5);
            else
                return D.getMap().isFree(pos);
        }

        /// <summary>
        /// Every 20 * (3 - world Y) calls, with world Y = 1 every 40, each monster town spawns one
        /// more monster and the counter restarts.
        /// </summary>
        internal void addMonsterWait()
        {
            int a = D.getWorld().Y;
            a = 3 - a;
            monsterWait++;
            if (monsterWait == 20 * a)
            {
                monsterWait = 0;
                for (int i = 0; i < townNb; i++)
                {
                    if (camp[i] >= 8)
                    {
                        addMonster(i);
                    }
                }
            }
        }

        /// <summary>
        /// Up to ten attempts at a random tile next to the town centre; the first free one gets a
        /// monster. Monster type is 16 + (camp - 8) * 4 + 2, so camp 9 spawns type 22. The monster
        /// is added with town -1, so it fills no inhabitant slot. No monster appears if all ten
        /// attempts fail.
        /// </summary>
        private void addMonster(int townNum)
        {
            bool isOk = false;
            for (int l = 0; !isOk && l < 10; l++)
            {
                int dir = D.getRandom().Next(4);
                dir = D.dirPersoToDirMap(dir);
                Point monsterPos = D.getMap().getVoisin(pos[townNum], dir);
                if (monsterPos.X != -1)
                {
                    if (D.getMap().isFree(monsterPos))
                    {
                        int t = 16 + (camp[townNum] - 8) * 4 + 2;
                        D.addPerso(t, camp[townNum], monsterPos, -1);
                        isOk = true;
                    }
                }
            }
        }

        internal Point getPos(int num)
        {
            return pos[num];
        }

        internal int getRessource(int num, int ress)
        {
            return ressource[num, ress];
        }

        /// <summary>
        /// No check against going negative; callers compare the stock before spending.
        /// </summary>
        internal void useRessource(int num, int ress, int val)
        {
            ressource[num, ress] -= val;
        }

        internal void giveRessource(int num, int ress, int val)
        {
            ressource[num, ress] += val;
        }

        /// <summary>
        /// Adds one unit and also reports it through the text display, unlike giveRessource.
        /// </summary>
        internal void addRessource(int num, int ress)
        {
            ressource[num, ress] += 1;
            D.getTexte().addRessource(num, ress);
        }

        /// <summary>
        /// For each player town (camp 0 to 7) with enough food, fills the first free inhabitant
        /// slot below the current maximum. The slot index picks the job, and the villager appears
        /// near the centre. If getTeleportPos finds no tile, the town is skipped and no food is
        /// spent.
        /// </summary>
        internal void addVillager()
        {
            for (int i = 0; i < maxTown; i++)
            {
                if (camp[i] > -1 && camp[i] < 8)
                {
                    int max = getMaxHabitant(i);

                    if (ressource[i, 1] >= D.villagerCost)
                    {
                        int j = 0;
                        while (j < max && habitant[i, j] != -1)
                        {
                            j++;
                        }
                        if (j < max && habitant[i, j] == -1)
                        {
                            int t = getJob(j);
                            Point p = getPos(i);
                            p = D.getMap().getTeleportPos(p, 5);
                            if (p.X == -1)
                                continue;
                            int persoNum = D.addPerso(t, camp[i], p, i);
                            ressource[i, 1] -= D.villagerCost;

                            habitant[i, j] = persoNum;
                            habitantNb[i]++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps inhabitant slot 0 to 15 to a perso type, so the jobs of a town depend on its
        /// filling order; any other slot gives -1.
        /// </summary>
        private int getJob(int num)
        {
            if (num == 0)
                return 1;

            if (num == 1)
                return 1;

            if (num == 2)
                return 3;

            if (num == 3)
                return 2;

            if (num == 4)
                return 5;

            if (num == 5)
                return 4;

            if (num == 6)
                return 3;

            if (num == 7)
                return 2;

            if (num == 8)
                return 1;

            if (num == 9)
                return 2;

            if (num == 10)
                return 4;

            if (num == 11)
                return 5;

            if (num == 12)
                return 3;

            if (num == 13)
                return 5;

            if (num == 14)
                return 5;

            if (num == 15)
                return 5;

            return -1;
        }

        /// <summary>
        /// Frees every slot holding persoNum. When the count reaches zero, the centre gets the same
        /// 3x3 pattern as a camp -2 town and the camp becomes -2, which rebuildTown can later
        /// reclaim.
        /// </summary>
        internal void deleteHabitant(int num, int persoNum)
        {
            for (int i = 0; i < maxHabitant; i++)
            {
                if (habitant[num, i] == persoNum)
                {
                    habitant[num, i] = -1;
                    habitantNb[num]--;
                }
            }

            if (habitantNb[num] == 0)
            {
                D.getTexte().addDestroy(camp[num]);
                Point p = pos[num];
                D.getMap().setDeco(new Point(p.X - 1, p.Y - 1), 29);
                D.getMap().setDeco(new Point(p.X, p.Y - 1), 30);
                D.getMap().setDeco(new Point(p.X + 1, p.Y - 1), 31);
                D.getMap().setDeco(new Point(p.X - 1, p.Y), 37);
                D.getMap().setDeco(new Point(p.X, p.Y), 38);
                D.getMap().setDeco(new Point(p.X + 1, p.Y), 39);
                D.getMap().setDeco(new Point(p.X - 1, p.Y + 1), 45);
                D.getMap().setDeco(new Point(p.X, p.Y + 1), 46);
                D.getMap().setDeco(new Point(p.X + 1, p.Y + 1), 47);
                camp[num] = -2;
            }
        }

        /// <summary>
        /// Order per slow tick: monster waves first, then villagers from food, then buildings,
        /// walls and colonies from wood.
        /// </summary>
        internal void updateLow()
        {
            addMonsterWait();
            addVillager();
            addBuilding();
        }

        /// <summary>
        /// For each town with enough wood and fewer than 8 buildings, picks a random spot offset -8
        /// to 7 tiles from the centre on each axis and builds there. A town with exactly 8
        /// buildings and at least 5 wood spends it on walls instead. Separately, any town with a
        /// market and at least buildingCost - 5 wood tries to found a town.
        /// </summary>
        private void addBuilding()
        {
            int d = 8;
            int s = 2 * d;

            for (int i = 0; i < maxTown; i++)
            {
                if (ressource[i, 0] >= D.buildingCost && building[i] < d && camp[i] > -1)
                {
                    Random r = D.getRandom();
                    int t = 0;
                    Point BPos = new Point(pos[i].X + r.Next(s) - d, pos[i].Y + r.Next(s) - d);
                    // Dec is made absolute below, so only the distance from the centre on each
                    // axis matters.
                    Point Dec = D.getMap().getDecalage(BPos, pos[i]);
                    if (Dec.X < 0)
                    {
                        Dec.X = -Dec.X;
                    }
                    if (Dec.Y < 0)
                    {
                        Dec.Y = -Dec.Y;
                    }

                    // Retries at most ten times, and only while the square is not free and both
                    // offsets exceed 4.
                    while (t < 10 && (!D.getMap().isSquareFree(BPos, 3) && (Dec.X > 4 && Dec.Y > 4)))
                    {
                        BPos = new Point(pos[i].X + r.Next(s) - d, pos[i].Y + r.Next(s) - d);
                        Dec = D.getMap().getDecalage(BPos, pos[i]);
                        if (Dec.X < 0)
                        {
                            Dec.X = -Dec.X;
                        }
                        if (Dec.Y < 0)
                        {
                            Dec.Y = -Dec.Y;
                        }
                        t++;
                    }
                    if (D.getMap().isSquareFree(BPos, 3))
                    {
                        int n1 = D.getMap().getDeco(new Point(BPos.X - 1, BPos.Y - 1));
                        int n2 = D.getMap().getDeco(new Point(BPos.X, BPos.Y - 1));
                        int n3 = D.getMap().getDeco(new Point(BPos.X - 1, BPos.Y));
                        int n4 = D.getMap().getDeco(new Point(BPos.X, BPos.Y));

                        // The 2x2 block from BPos - 1 to BPos must hold no road tile (deco -2), so
                        // buildings never cover roads.
                        if (n1 != -2 && n2 != -2 && n3 != -2 && n4 != -2)
                        {
                            addBuilding(i, BPos);
                        }
                    }
                }
                else if (building[i] == 8 && ressource[i, 0] >= 5)
                {
                    D.getTexte().addMaxedTown(i);
                    Point p = pos[i];
                    // Corner pieces sit 9 tiles diagonally from the centre, making a 19x19 square
                    // of walls.
                    addBarrier(new Point(p.X - 9, p.Y - 9), 32, i);
                    addBarrier(new Point(p.X + 9, p.Y - 9), 34, i);
                    addBarrier(new Point(p.X - 9, p.Y + 9), 48, i);
                    addBarrier(new Point(p.X + 9, p.Y + 9), 50, i);
                    for (int x = p.X - 9 + 1; x <= p.X + 9 - 1; x++)
                    {
                        // The three tiles facing the centre on each side are left open: with
                        // centre X 50, wall tiles run from 42 to 58 except 49, 50 and 51.
                        if (x != p.X - 1 && x != p.X && x != p.X + 1)
                        {
                            addBarrier(new Point(x, p.Y - 9), 33, i);
                            addBarrier(new Point(x, p.Y + 9), 49, i);
                        }
                    }
                    for (int y = p.Y - 9 + 1; y <= p.Y + 9 - 1; y++)
                    {
                        if (y != p.Y - 1 && y != p.Y && y != p.Y + 1)
                        {
                            addBarrier(new Point(p.X - 9, y), 40, i);
                            addBarrier(new Point(p.X + 9, y), 42, i);
                        }
                    }
                }
                if (ressource[i, 0] >= D.buildingCost - 5 && marketNb[i] > 0)
                {
                    tryColonize(i);
                }
            }
        }

        /// <summary>
        /// Picks one random neighbouring mini-map cell; if it holds no town and a centre passes
        /// isCityPos for a human town within eleven tries, buildingCost - 5 wood is spent and a new
        /// town is added with camp -2, so it starts as a ruin to be claimed through rebuildTown.
        /// </summary>
        private void tryColonize(int num)
        {
            Point miniMapPos = new Point(pos[num].X / 30, pos[num].Y / 30);
            int dir = D.getRandom().Next(4);
            dir = D.dirPersoToDirMap(dir);
            Point voisPos = D.getMap().getVoisin(miniMapPos, dir);

            int border = D.getWorld().X + 2;

            if (voisPos.X != -1 &&voisPos.Y!=-1&&voisPos.X!=border&&voisPos.Y!=border)
            {
                if (miniMap[voisPos.X, voisPos.Y] == -1)
                {
                    int i = 0;
                    int decalage = 7;
                    int square = 2 * 8;
                    Point townPos = new Point(D.getRandom().Next(square) + decalage + voisPos.X * 30, D.getRandom().Next(square) + decalage + voisPos.Y * 30);
                    while (!isCityPos(townPos, true) && i < 10)
                    {
                        townPos = new Point(D.getRandom().Next(square) + decalage + voisPos.X * 30, D.getRandom().Next(square) + decalage + voisPos.Y * 30);
                        i++;
                    }
                    if (i != 10)
                    {
                        ressource[num, 0] -= D.buildingCost - 5;
                        addTown(townPos, -2);
                    }
                }
            }
        }

        /// <summary>
        /// Each piece needs 5 wood and a spot accepted by isBarrierOk; the first piece placed sets
        /// wall and sends the maxed-town message once.
        /// </summary>
        private void addBarrier(Point pos, int val, int townNum)
        {
            if (ressource[townNum, 0] >= 5)
            {
                if (D.getMap().isBarrierOk(pos))
                {
                    D.getMap().setDeco(pos, val);
                    ressource[townNum, 0] -= 5;

                    if (!wall[townNum])
                    {
                        D.getTexte().addMaxedTown(townNum);
                    }
                    wall[townNum] = true;
                }
            }
        }

        /// <summary>
        /// Building count picks the kind: counts 0, 1, 3, 4, 6 and 7 give houses, and counts 2 and
        /// 5 give a special building. With one enemy neighbour, food at or above the villager cost,
        /// and no market, the branches fall through to a market. The wood cost is charged for every
        /// call.
        /// </summary>
        private void addBuilding(int i, Point BPos)
        {
            if (building[i] != 2 && building[i] != 5 && building[i] != 8)
            {
                addHouse(i, BPos);
            }
            else if (building[i] == 2 || building[i] == 5)
            {
                // n counts neighbouring towns of other camps; zero favours a market, more than one
                // favours a barracks.
                int n = checkEnnemyNeighbor(i);
                if (n == 0 && marketNb[i] == 0)
                {
                    addMarket(i, BPos);
                }
                else if (n > 1 && barrackNb[i] == 0)
                {
                    addBarrack(i, BPos);
                }
                else if (ressource[i, 1] < D.villagerCost && farmNb[i] == 0)
                {
                    addFarm(i, BPos);
                }
                else if (marketNb[i] == 0)
                {
                    addMarket(i, BPos);
                }
                else
                {
                    addBarrack(i, BPos);
                }
            }
            ressource[i, 0] -= D.buildingCost;
        }

        /// <summary>
        /// Counts the four neighbouring mini-map cells holding a town whose camp differs from this
        /// one and is not negative, so monster towns count but deleted and ruined ones do not.
        /// </summary>
        private int checkEnnemyNeighbor(int num)
        {
            int nb = 0;
            int border = D.getWorld().X + 2;
            for (int dir = 0; dir < 4; dir++)
            {

                int mapDir = D.dirPersoToDirMap(dir);
                Point miniMapPos = new Point(pos[num].X / 30, pos[num].Y / 30);
                Point voisPos = D.getMap().getVoisin(miniMapPos, mapDir);

                if (voisPos.X != -1 && voisPos.Y != -1 && voisPos.X != border && voisPos.Y != border)
                {
                    int voisNum = miniMap[voisPos.X, voisPos.Y];
                    if (voisNum != -1)
                    {
                        if (camp[voisNum] != camp[num] && camp[voisNum] > -1)
                        {
                            nb++;
                        }
                    }
                }
            }
            return nb;
        }

        /// <summary>
        /// A farm changes the ground of its 2x2 block to (7, 0) instead of placing a deco, and
        /// setRoad and setVoisinRoad refuse that ground.
        /// </summary>
        public void addFarm(int num, Point BPos)
        {
            D.getMap().setGround(new Point(BPos.X - 1, BPos.Y - 1), new Point(7, 0));
            D.getMap().setGround(new Point(BPos.X, BPos.Y - 1), new Point(7, 0));
            D.getMap().setGround(new Point(BPos.X - 1, BPos.Y), new Point(7, 0));
            D.getMap().setGround(new Point(BPos.X, BPos.Y), new Point(7, 0));
            farmNb[num]++;
            building[num]++;
            D.getTexte().addFarm(num);
        }

        public void addHouse(int num, Point BPos)
        {
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y - 1), 3);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y - 1), 4);
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y), 11);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y), 12);
            house[num]++;
            building[num]++;
        }

        public void addMarket(int num, Point BPos)
        {
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y - 1), 19);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y - 1), 20);
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y), 27);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y), 28);
            marketNb[num]++;
            building[num]++;
            D.getTexte().addMarket(num);
        }

        public void addBarrack(int num, Point BPos)
        {
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y - 1), 35);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y - 1), 36);
            D.getMap().setDeco(new Point(BPos.X - 1, BPos.Y), 43);
            D.getMap().setDeco(new Point(BPos.X, BPos.Y), 44);
            barrackNb[num]++;
            building[num]++;
            D.getTexte().addBarrack(num);
        }

        internal int getHabitantNb(int town)
        {
            return habitantNb[town];
        }

        internal int getMaxHabitant(int town)
        {
            // Two extra inhabitants per house on top of a base of 4, as getMaxCampPopulation also
            // computes.
            return 4 + house[town] * 2;
        }

        internal int getTownNb()
        {
            return townNb;
        }

        internal int getCamp(int num)
        {
            return camp[num];
        }

        /// <summary>
        /// Returns the distance stored for town val, -1 away from its roads, as left by roadToPath.
        /// </summary>
        internal int getPath(Point pos, int val)
        {
            return path[pos.X, pos.Y, val];
        }

        /// <summary>
        /// townNb is not lowered, so the slot stays in use and loops over towns still visit it with
        /// camp -1.
        /// </summary>
        internal void deleteTown(int num)
        {
            miniMap[pos[num].X / 30, pos[num].Y / 30] = -1;
            camp[num] = -1;
            pos[num] = new Point(-1, -1);
        }

        /// <summary>
        /// Only a ruined town (camp -2) with at least 45 food can be taken; it passes to the camp
        /// of perso numP and gets the standard town pattern again.
        /// </summary>
        internal void rebuildTown(int num, int numP)
        {
            if (camp[num] == -2 && ressource[num, 1] >= 45)
            {
                D.getTexte().rebuild(numP);
                camp[num] = D.getPerso().getCamp(numP);
                Point p = pos[num];
                D.getMap().setDeco(new Point(p.X - 1, p.Y - 1), 5);
                D.getMap().setDeco(new Point(p.X, p.Y - 1), 6);
                D.getMap().setDeco(new Point(p.X + 1, p.Y - 1), 7);
                D.getMap().setDeco(new Point(p.X - 1, p.Y), 13);
                D.getMap().setDeco(new Point(p.X, p.Y), 14);
                D.getMap().setDeco(new Point(p.X + 1, p.Y), 15);
                D.getMap().setDeco(new Point(p.X - 1, p.Y + 1), 21);
                D.getMap().setDeco(new Point(p.X, p.Y + 1), 22);
                D.getMap().setDeco(new Point(p.X + 1, p.Y + 1), 23);
            }
        }

        internal int getMiniMap(Point pos)
        {
            return miniMap[pos.X, pos.Y];
        }

        /// <summary>
        /// True when vois lies within 10 tiles of the centre on both axes, a 21x21 box.
        /// </summary>
        internal bool inQGBorder(Point vois, int num)
        {
            Point po = pos[num];
            if (vois.X >= po.X - 10 && vois.Y >= po.Y - 10 && vois.X <= po.X + 10 && vois.Y <= po.Y + 10)
            {
                return true;
            }
            return false;
        }

        internal int getBuildingNb(int num)
        {
            return building[num];
        }

        internal int getCampPopulation(int campNum)
        {
            int habitant = 0;
            for (int a = 0; a < townNb; a++)
            {
                if (campNum == camp[a])
                {
                    habitant += habitantNb[a];
                }
            }
            return habitant;
        }

        internal int getMaxCampPopulation(int campNum)
        {
            int max = 0;
            for (int a = 0; a < townNb; a++)
            {
                if (campNum == camp[a])
                {
                    max += house[a] * 2 + 4;
                }
            }
            return max;
        }

        /// <summary>
        /// num is a town index; the sum is over every town sharing that town's camp.
        /// </summary>
        internal int getCampFood(int num)
        {
            int food = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[num] == camp[i])
                {
                    food += ressource[i, 1];
                }
            }
            return food;
        }

        internal int getCampWood(int num)
        {
            int wood = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[num] == camp[i])
                {
                    wood += ressource[i, 0];
                }
            }
            return wood;
        }

        /// <summary>
        /// Returns the first town of the camp, or -1 when the camp has none.
        /// </summary>
        internal int searchAlliedTown(int camp1)
        {
            for (int i = 0; i < townNb; i++)
            {
                if (camp[i] == camp1)
                {
                    return i;
                }
            }
            return -1;
        }

        internal int getBarrackNb(int num)
        {
            return barrackNb[num];
        }

        internal int getMarketNb(int num)
        {
            return marketNb[num];
        }

        internal int getAlliedTownNb(int camp2)
        {
            int nb = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[i] == camp2)
                {
                    nb++;
                }
            }
            return nb;
        }

        internal int getMaxedTownNb(int camp2)
        {
            int nb = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[i] == camp2)
                {
                    if (wall[i])
                    {
                        nb++;
                    }
                }
            }
            return nb;
        }

        /// <summary>
        /// Counts player towns (camp 0 to 7) whose camp differs from camp2; monster, ruined and
        /// deleted towns are not counted.
        /// </summary>
        internal int getEnnemyTownNb(int camp2)
        {
            int nb = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[i] != camp2&&camp[i]>-1&&camp[i]<8)
                {
                    nb++;
                }
            }
            return nb;
        }

        /// <summary>
        /// Counts every town with camp 8 or more; camp2 does not affect the result.
        /// </summary>
        internal int getScarNb(int camp2)
        {
            int nb = 0;
            for (int i = 0; i < townNb; i++)
            {
                if (camp[i] >= 8)
                {
                    nb++;
                }
            }
            return nb;
        }

        /// <summary>
        /// Sums the power of every perso not in the town's camp standing within 8 tiles of the
        /// centre on both axes, a 17x17 box, skipping tiles outside the map.
        /// </summary>
        internal int getThreat(int num)
        {
            int threat=0;
            Point townPos = D.getTown().getPos(num);
            for (int x = townPos.X-8; x <= townPos.X + 8; x++)
            {
                for (int y = townPos.Y - 8; y <= townPos.Y + 8; y++)
                {
                    Point testPos = new Point(x, y);
                    if (D.getMap().inBorder(testPos))
                    {
                        int numPerso = D.getMap().getPerso(testPos);
                        if (numPerso != -1)
                        {
                            int otherCamp = D.getPerso().getCamp(numPerso);
                            if (camp[num] != otherCamp)
                            {
                                threat += D.getPerso().getPower(numPerso);
                            }
                        }
                    }
                }
            }
            return threat;
        }

        internal int getHabitant(int num, int numH)
        {
            return habitant[num, numH];
        }

        internal void setWall(int num, bool val)
        {
            wall[num] = val;
        }
    }
}
