/*
 * Builds a random tile map in working grids and then copies it into the Map taken from Data.
 * generate allocates the grids and runs a fixed chain of passes, each reading what earlier passes
 * wrote: a fill with type 4, then type 3 near the top, a sea border, mountain strips, caverns,
 * deserts, lakes, rivers, shallow water, raised levels, forests and a level/decoration clean-up.
 * Each ground cell is a Point whose X holds a ground type and whose Y holds a level, while deco
 * holds a decoration code per cell. generateArea, used by several passes, only changes the ground
 * type of cells still at 4, so the order of passes decides which feature keeps a contested cell.
 * setGround finally pushes every cell into the Map and asks it to build shadows.
 */
using Microsoft.Xna.Framework;
using System;

namespace Diplomatie
{
    class Generator
    {
        Game1 G;
        Data D;
        Map map;
        System.Random R;
        Point[,] ground;
        /// <summary>
        /// One sample per 10x10 block, taken from the block's centre cell (x*10+5, y*10+5); rebuilt
        /// by buildMini just before rivers are drawn.
        /// </summary>
        Point[,] mini;
        int[,] deco;
        int[,] walkable;
        int[,] blocked;
        /// <summary>
        /// Shared by generateIce and generateMountains: drawMountainLine stops as soon as count
        /// reaches wanted, so both must be set before it is called.
        /// </summary>
        int count, wanted;

        public Generator(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            map = D.getMap();

            // Unseeded, so each run yields a different map; launch20Area also draws directions
            // from D.getRandom(), a second source.
            R = new Random();
        }

        /// <summary>
        /// Reads G.mapSize, so it must be set first; the grids are reallocated on each call, giving
        /// a fresh map every time.
        /// </summary>
        internal void generate()
        {
            ground = new Point[G.mapSize.X, G.mapSize.Y];
            deco = new int[G.mapSize.X, G.mapSize.Y];
            walkable = new int[G.mapSize.X, G.mapSize.Y];
            blocked = new int[G.mapSize.X, G.mapSize.Y];

            // Every cell starts as Point(4, 0); later passes look for type 4 to decide where they
            // may still place a feature.
            generateEmpty(4);
            generateIce();
            generateSea();
            generateMountains();
            generateCavern();
            generateDeserts();
            generateLakes();
            generateRivers();
            // Runs after lakes and rivers so that every type 5 cell, including river cells, is
            // weighed.
            generateLowWater();
            generateLevelling();
            generateForests();
            // Must follow levelling and forests, because it lowers levels and clears decorations
            // those passes set.
            resetWallDeco();
            setGround(); 
        }

        /// <summary>
        /// Interior type 5 cells with fewer than 5 neighbours of type 5 or 6 become type 6; for
        /// example a river cell with only 2 water neighbours gets count 2 and turns into 6. The
        /// grid is changed in place, so cells already turned to 6 earlier in the scan still count
        /// as water. Cells on the outer ring are never changed.
        /// </summary>
        private void generateLowWater()
        {
            for (int x = 1; x < G.mapSize.X - 1; x++)
            {
                for (int y = 1; y < G.mapSize.Y - 1; y++)
                {
                    if (ground[x, y].X == 5)
                    {
                        int count = 0;
                        for (int i = 0; i < D.dirNb; i++)
                        {
                            Point temp;

                            temp = map.getVoisin(new Point(x, y), i);
                            if (ground[temp.X, temp.Y].X == 5 || ground[temp.X, temp.Y].X == 6)
                            {
                                count++;
                            }
                        }
                        if (count < 5)
                        {
                            ground[x, y].X = 6;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks an eighth of the cells as type 3, scanning row by row from the top until count
        /// reaches wanted. Every type 4 cell in the top tenth of rows converts; below that, a cell
        /// converts when its number of type 3 neighbours in directions 0 to 2 is at least
        /// R.Next(5), a value from 0 to 4. A cell with 2 such neighbours therefore converts when
        /// the limit is 0, 1 or 2, a 3 in 5 chance, and even a cell with none converts 1 time in 5.
        /// </summary>
        private void generateIce()
        {
            count = 0;
            // For a 100x100 map this is 1250 cells.
            wanted = G.mapSize.X * G.mapSize.Y / 8; 

            for (int x = 0, y = 0; count < wanted; )
            {

                if (ground[x, y].X == 4)
                {
                    if (y < G.mapSize.Y / 10)
                    {
                        ground[x, y].X = 3;
                        count++;
                    }
                    else
                    {
                        Point temp;

                        int nb = 0;
                        for (int i = 0; i < 3; i++)
                        {

                            temp = map.getVoisin(new Point(x, y), i);
                            if (temp.X != -1 && ground[temp.X, temp.Y].X == 3)
                            {
                                nb++;
                            }
                        }
                        int limit = R.Next(5);

                        if (nb >= limit)
                        {
                            ground[x, y].X = 3;
                            count++;
                        }
                    }
                }
                x++;
                if (x == G.mapSize.X - 1)
                {
                    x = 0;
                    y++;
                }
            }
        }

        /// <summary>
        /// Places (world.X + 1) squared type 1 regions, giving up after 100 tries. Centres are
        /// block centres in the lower half of the block rows: for a 100x100 map maxX is 8 and maxY
        /// is (10 - 2) / 2 = 4, so X lies in 15..85 and Y in (5..8)*10+5 = 55..85.
        /// </summary>
        private void generateDeserts()
        {
            int count = 0;
            Point temp;

            temp = new Point();

            int num = D.getWorld().X + 1;
            num = num * num;

            for (int i = 0; count < num && i < 100; i++)
            {
                int maxX = G.mapSize.X / 10 - 2;
                int maxY = (G.mapSize.Y / 10 - 2) / 2;

                temp.X = (R.Next(maxX) + 1) * 10 + 5;
                temp.Y = (R.Next(maxY) + 1 + maxY) * 10 + 5;

                // A centre already taken by an earlier feature is rejected and the try is spent.
                if (ground[temp.X, temp.Y].X == 4)
                {
                    // Stamps an 11x11 square of type 1 on the type 4 cells, sets level 0 and deco
                    // 0, then grows 20 blobs outward from its edge.
                    generateArea(temp, 1, 0, 0, 5);
                    launch20Area(temp, 1, -1);
                    count++;
                }
            }
        }


        /// <summary>
        /// Same scheme as generateDeserts with type 2, but centres sit higher: with maxY 4,
        /// R.Next(4)+2 gives block rows 2..5, so Y lies in 25..55.
        /// </summary>
        private void generateCavern()
        {
            int count = 0;
            Point temp;

            temp = new Point();

            int num = D.getWorld().X + 1;
            num = num * num;

            for (int i = 0; count < num && i < 100; i++)
            {
                int maxX = G.mapSize.X / 10 - 2;
                int maxY = (G.mapSize.Y / 10 - 2) / 2;

                temp.X = (R.Next(maxX) + 1) * 10 + 5;
                temp.Y = (R.Next(maxY) + 2) * 10 + 5;

                if (ground[temp.X, temp.Y].X == 4)
                {
                    generateArea(temp, 2, 0, 0, 5);
                    launch20Area(temp, 2, -1);
                    count++;
                }
            }
        }

        /// <summary>
        /// Draws rivers between blocks whose centre sample is 5 and blocks whose centre sample is
        /// 0. For a block that is itself type 5 the closest type 5 block is itself at distance 0,
        /// so drawRiver gets equal ends and draws nothing. mini is a snapshot taken before any
        /// river, so river cells drawn here never become lake targets for later searches.
        /// </summary>
        private void generateRivers()
        {
            buildMini();

            for (int x = 0; x < G.mapSize.X / 10; x++)
            {
                for (int y = 0; y < G.mapSize.Y / 10; y++)
                {
                    if (mini[x, y].X == 5)
                    {
                        searchNearLake(new Point(x, y));
                    }
                }
            }

            for (int x = 0; x < G.mapSize.X / 10; x++)
            {
                for (int y = 0; y < G.mapSize.Y / 10; y++)
                {
                    if (mini[x, y].X == 0)
                    {
                        searchNearLake(new Point(x, y));
                    }
                }
            }
        }

        private void buildMini()
        {
            mini = new Point[G.mapSize.X / 10, G.mapSize.Y / 10];

            for (int x = 0; x < G.mapSize.X / 10; x++)
            {
                for (int y = 0; y < G.mapSize.Y / 10; y++)
                {
                    mini[x, y] = ground[x * 10 + 5, y * 10 + 5];
                }
            }
        }

        /// <summary>
        /// The local mini shadows the field and holds the best squared distance, with 99 meaning
        /// none found. Only type 5 blocks within squared distance 16, four blocks, qualify, and
        /// ties keep the first found in x-then-y order. For example a source at (3,3) and a lake at
        /// (5,4) give 4 + 1 = 5, which qualifies.
        /// </summary>
        private void searchNearLake(Point mountain)
        {
            int mini = 99;
            int dist;
            Point winner;

            winner = new Point();

            for (int x = 0; x < G.mapSize.X / 10; x++)
            {
                for (int y = 0; y < G.mapSize.Y / 10; y++)
                {
                    if (this.mini[x, y].X == 5)
                    {
                        dist = (mountain.X - x) * (mountain.X - x) + (mountain.Y - y) * (mountain.Y - y);
                        if (dist <= 16 && dist < mini)
                        {
                            mini = dist;
                            winner = new Point(x, y);
                        }
                    }
                }
            }
            if (mini != 99)
            {
                drawRiver(mountain, winner);
            }
        }

        /// <summary>
        /// Converts both block coordinates to cell centres, then walks one cell per step toward the
        /// end, marking each visited cell as type 5. Each candidate move is taken with chance 2 in
        /// 3 and they are tried in the order -X, +X, -Y, +Y, so steps along X come first while X
        /// still differs. When X already matches, the walk may drift sideways by -1, 0 or +1. A
        /// step with no move repeats the same cell; the end cell itself is not written here.
        /// </summary>
        private void drawRiver(Point start, Point end)
        {
            Point dir;
            dir = new Point();

            start.X = start.X * 10 + 5;
            start.Y = start.Y * 10 + 5;
            end.X = end.X * 10 + 5;
            end.Y = end.Y * 10 + 5;


            while (start.X != end.X || start.Y != end.Y)
            {
                bool suiv = false;

                ground[start.X, start.Y].X = 5;

                dir.X = end.X - start.X;
                dir.Y = end.Y - start.Y;

                if (dir.X < 0)
                {
                    if (R.Next(3) < 2)
                    {
                        start.X -= 1;
                        suiv = true;
                    }
                }
                if (!suiv)
                {
                    if (dir.X > 0)
                    {
                        if (R.Next(3) < 2)
                        {
                            start.X += 1;
                            suiv = true;
                        }
                    }
                }
                if (!suiv)
                {
                    if (dir.Y < 0)
                    {
                        if (R.Next(3) < 2)
                        {
                            start.Y -= 1;
                            suiv = true;
                        }
                    }
                }
                if (!suiv)
                {
                    if (dir.Y > 0)
                    {
                        if (R.Next(3) < 2)
                        {
                            start.Y += 1;
                            suiv = true;
                        }
                    }
                }
                if (!suiv)
                {
                    if (dir.X == 0)
                    {
                        if (R.Next(3) < 2)
                        {
                            start.X += R.Next(3) - 1;
                            suiv = true;
                        }
                    }
                }
                if (!suiv)
                {
                    if (dir.Y == 0)
                    {
                        if (R.Next(3) < 2)
                        {
                            start.Y += R.Next(3) - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places world.X squared type 5 regions (no +1, unlike deserts and caverns), up to 100
        /// tries. For a 100x100 map maxX and maxY are 6, so centres range over 15..65 on both axes.
        /// </summary>
        private void generateLakes()
        {
            int count = 0;
            Point temp;

            temp = new Point();

            int num = D.getWorld().X;
            num = num*num;

            for (int i = 0; count < num && i < 100; i++)
            {
                int maxX = G.mapSize.X / 10 - 4;
                int maxY = G.mapSize.Y / 10 - 4;

                temp.X = (R.Next(maxX) + 1) * 10 + 5;
                temp.Y = (R.Next(maxY) + 1) * 10 + 5;

                if (ground[temp.X, temp.Y].X == 4)
                {
                    // Level and deco are -1, so existing levels and decorations inside the 11x11
                    // square are kept.
                    generateArea(temp, 5, -1, -1, 5);
                    launch20Area(temp, 5, -1);
                    count++;
                }
            }
        }

        /// <summary>
        /// Fires 20 rays from points scattered up to 4 cells around the centre, each with a random
        /// direction, to grow the region raggedly.
        /// </summary>
        private void launch20Area(Point temp, int sol, int deco)
        {
            for (int i = 0; i < 20; i++)
            {
                int dirNum = D.getRandom().Next(D.dirNb);
                Point dir = D.getMap().getDirection(dirNum);

                Point dec;
                dec = new Point();

                dec.X = R.Next(9) - 4;
                dec.Y = R.Next(9) - 4;

                launchArea(new Point(temp.X + dec.X, temp.Y + dec.Y), dir, sol, deco);
            }
        }

        /// <summary>
        /// Walks along dir while the cell is still of type sol, then, if the first cell past the
        /// region is type 4, stamps a 3x3 patch of sol there with level unchanged. With sol -1 the
        /// walk does not move. If the walk leaves the map or stops on another type, nothing is
        /// stamped.
        /// </summary>
        private void launchArea(Point pos, Point dir, int sol, int deco)
        {
            while (D.getMap().inBorder(pos) && sol != -1 && ground[pos.X, pos.Y].X == sol)
            {
                pos.X += dir.X;
                pos.Y += dir.Y;
            }
            if (D.getMap().inBorder(pos) && ground[pos.X, pos.Y].X == 4)
            {
                generateArea(pos, sol, -1, deco, 1);
            }
        }

        /// <summary>
        /// Draws straight mountain strips of type 0 until a tenth of the cells have been written.
        /// Start points are block centres in 15..105 on each axis and the direction comes from the
        /// Map. count rises on every write, including cells already 0, so it counts writes rather
        /// than distinct cells.
        /// </summary>
        private void generateMountains()
        {
            count = 0;
            wanted = G.mapSize.X * G.mapSize.Y / 10;

            Point pos;
            pos = new Point();

            Point direction;

            while (count < wanted)
            {
                pos.X = (R.Next(10) + 1) * 10 + 5;
                pos.Y = (R.Next(10) + 1) * 10 + 5;

                int i = R.Next(D.dirNb);
                direction = D.getMap().getDirection(i);

                drawMountainLine(pos, direction);
            }
        }

        /// <summary>
        /// Each step paints a 27-cell strip across the direction of travel: the inner 25 cells
        /// always and the two end cells with a 1 in 2 chance, skipping type 5 cells. A vertical
        /// move gets a horizontal strip; any move with an X part gets a vertical strip. The line
        /// ends at the map border or when count reaches wanted.
        /// </summary>
        private void drawMountainLine(Point pos, Point direction)
        {
            Point width;

            if (direction.X == 0)
            {
                width = new Point(1, 0);

            }
            else
            {
                width = new Point(0, 1);
            }

            while (count < wanted && D.getMap().inBorder(new Point(pos.X, pos.Y)))
            {
                for (int i = -13; i <= 13; i++)
                {
                    Point temp;
                    temp = new Point();

                    temp.X = pos.X + width.X * i;
                    temp.Y = pos.Y + width.Y * i;

                    if (D.getMap().inBorder(temp) && ground[temp.X, temp.Y].X != 5)
                    {
                        if (i > -13 && i < 13)
                        {
                            ground[temp.X, temp.Y].X = 0;
                            count++;
                        }
                        else
                        {
                            if (R.Next(2) == 0)
                            {
                                ground[temp.X, temp.Y].X = 0;
                                count++;
                            }
                        }
                    }
                }
                pos.X += direction.X;
                pos.Y += direction.Y;
            }
        }
        /// <summary>
        /// Sets the outermost ring to (5, 0), then makes 10 passes; pass w looks at the ring w
        /// cells in from the edge, and each sea cell there spreads to each of its four neighbours
        /// from D.getBorderNum with a 1 in 2 chance. Each pass can push the sea one ring further
        /// in, giving a ragged coast. Runs after generateIce, so it overwrites type 3 cells at the
        /// edges.
        /// </summary>
        private void generateSea()
        {
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    if (x == 0 || y == 0 || x == G.mapSize.X - 1 || y == G.mapSize.Y - 1)
                    {
                        ground[x, y] = new Point(5, 0); // mer
                    }
                }
            }

            Point temp;

            for (int width = 0; width < 10; width++)
            {
                for (int x = 0; x < G.mapSize.X; x++)
                {
                    for (int y = 0; y < G.mapSize.Y; y++)
                    {
                        if (x == width || y == width || x == G.mapSize.X - (width + 1) || y == G.mapSize.Y - (width + 1))
                        {
                            if (ground[x, y].X == 5)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    int dirNum = D.getBorderNum(i);

                                    temp = map.getVoisin(new Point(x, y), dirNum);
                                    // The Point comparison checks both X and Y, so a type 5 cell
                                    // with a non-zero level still counts as different and is
                                    // rewritten.
                                    if (temp.X != -1 && ground[temp.X, temp.Y] != new Point(5, 0) && R.Next(2) == 0)
                                    {
                                        ground[temp.X, temp.Y] = new Point(5, 0); // mer
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void generateEmpty(int type)
        {
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    ground[x, y] = new Point(type, 0);
                }
            }
        }

        /// <summary>
        /// Tries a tenth of the cell count random positions, repeats allowed. The chance of raising
        /// depends on the centre cell's type: 0 gives 70 percent, 1 gives 20, 2 gives 50, 3 gives
        /// 40, any other type never. A raised spot sets level 2 on the 3x3 square around it,
        /// keeping type and deco.
        /// </summary>
        private void generateLevelling()
        {
            int nb = G.mapSize.X * G.mapSize.Y / 10;
            for (int i = 0; i < nb; i++)
            {
                bool pass = false;
                Point pos = new Point(R.Next(G.mapSize.X), R.Next(G.mapSize.Y));

                int groundType = -1;
                int groundLevel = 2;
                int decoType = -1;

                int part = R.Next(10);

                if (ground[pos.X, pos.Y].X == 0 && part < 7)
                    pass = true;
                if (ground[pos.X, pos.Y].X == 1 && part < 2)
                    pass = true;
                if (ground[pos.X, pos.Y].X == 2 && part < 5)
                    pass = true;
                if (ground[pos.X, pos.Y].X == 3 && part < 4)
                    pass = true;

                if (pass)
                {
                    generateArea(pos, groundType, groundLevel, decoType, 1);
                }
            }
        }

        /// <summary>
        /// Each chosen spot sets deco 1 or 2, equally likely, on the 3x3 square around it whatever
        /// the neighbours' types; resetWallDeco later clears it on type 5 and level 1 cells.
        /// </summary>
        private void generateForests()
        {
            int nb = G.mapSize.X * G.mapSize.Y / 50; // 2%
            for (int i = 0; i < nb; i++)
            {
                bool pass = false;
                Point pos = new Point(R.Next(G.mapSize.X), R.Next(G.mapSize.Y));

                int groundType = -1;
                int groundLevel = -1;
                int decoType = R.Next(2) + 1;

                int part = R.Next(10);

                if (ground[pos.X, pos.Y].X == 0 && part < 4)
                    pass = true; // 40%
                if (ground[pos.X, pos.Y].X == 1 && part < 2)
                    pass = true; // 20%
                if (ground[pos.X, pos.Y].X == 2 && part < 8)
                    pass = true; // 80%
                if (ground[pos.X, pos.Y].X == 3 && part < 6)
                    pass = true; // 60%
                if (ground[pos.X, pos.Y].X == 4 && part < 10)
                    pass = true; // 100%

                if (pass)
                {
                    generateArea(pos, groundType, groundLevel, decoType, 1);
                }

            }
        }

        /// <summary>
        /// Applies to the (2*dist+1) square centred on pos, clipped to the map, so dist 5 covers
        /// 121 cells and dist 1 covers 9. A value of -1 leaves that component alone, and groundType
        /// only replaces type 4 cells.
        /// </summary>
        private void generateArea(Point pos, int groundType, int groundLevel, int decoType, int dist)
        {
            for (int x = pos.X - dist; x <= pos.X + dist; x++)
            {
                for (int y = pos.Y - dist; y <= pos.Y + dist; y++)
                {
                    Point pos2 = new Point(x, y);

                    if (map.inBorder(pos2))
                    {
                        if (groundType != -1 && ground[x, y].X == 4)
                        {
                            ground[x, y].X = groundType;
                        }
                        if (groundLevel != -1)
                        {
                            ground[x, y].Y = groundLevel;
                        }
                        if (decoType != -1)
                        {
                            deco[x, y] = decoType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All three passes skip the last row.
        /// </summary>
        private void resetWallDeco()
        {

            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y - 1; y++)
                {
                    if (ground[x, y].X > 3)
                    {
                        ground[x, y].Y = 0;
                    }

                    bool check = true;
                    for (int i = 0; i < D.dirNb; i++)
                    {
                        Point temp = D.getMap().getVoisin(new Point(x, y), i);
                        if (temp.X != -1 && ground[temp.X, temp.Y].X != ground[x, y].X)
                        {
                            check = false;
                        }
                    }
                    if (!check)
                    {
                        ground[x, y].Y = 0;
                    }
                }

            }
            // Second pass runs top to bottom, so a change in row y is seen as the row above when
            // row y+1 is checked. A column with levels 0,2,2,0 becomes 0,2,1,0: the lowest raised
            // cell becomes level 1. A lone row 0,2,0 drops to 0,0,0.
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y - 1; y++)
                {
                    if (ground[x, y].Y == 2 //niveau 2
                        && y != 0 && ground[x, y - 1].Y == 0 //au dessus aussi est niveau 0
                        && ground[x, y + 1].Y == 0) //au dessou aussi est niveau 0
                    {
                        ground[x, y].Y = 0; //niveau 0
                    }

                    if (ground[x, y].Y == 2 //niveau 2
                        &&
                        ground[x, y + 1].Y == 0) //au dessou est niveau 0
                    {
                        if (y != 0)
                        {
                            ground[x, y].Y = 1; //niveau 1
                        }
                        else
                        {
                            ground[x, y].Y = 0; //niveau 0
                        }
                    }
                }
            }
            // Third pass clears decorations on level 1 cells and on type 5 cells.
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y - 1; y++)
                {
                    if (ground[x, y].Y == 1 || ground[x, y].X == 5)
                    {
                        deco[x, y] = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Forest decorations add a quantity to their cell: 3 for deco 1 and 6 for deco 2.
        /// setShadow is called once, after every cell has been written.
        /// </summary>
        private void setGround()
        {
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    Point pos;
                    pos = new Point(x, y);
                    map.setGround(pos, ground[x, y]);
                    map.setDeco(pos, deco[x, y]);
                    if (deco[x, y] == 1)
                    {
                        map.addQuantity(pos, 3); // forest
                    }
                    if (deco[x, y] == 2)
                    {
                        map.addQuantity(pos, 6); // forest
                    }
                }
            }
            map.setShadow();
        }

        /// <summary>
        /// Maps 0, 1, 2, 3 to 1, 3, 4, 6; any other index gives -1.
        /// </summary>
        public int getDir(int i)
        {
            if (i == 0)
            { return 1; }
            if (i == 1)
            { return 3; }
            if (i == 2)
            { return 4; }
            if (i == 3)
            { return 6; }

            return -1;
        }
    }
}
