/*
 * Renders the tile map for one split-screen view and builds the minimap texture. highDraw walks
 * the tile range the window manager gives for screen SN and draws each in-map tile in layers:
 * ground or road, a town-area tint, borders against its four neighbours, decoration and building
 * overlays, shadows and an attack frame. Tiles beyond the map edge repeat the ground of the
 * nearest edge tile. highDrawAttack repeats only the attack layer over the same range.
 * generateMiniMap reads the visibility flags that highDraw sets and turns them into one coloured
 * pixel per tile. Most draws set DrawSlave's source rectangle just before they draw.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Diplomatie
{
    class MapDraw
    {
        // Game variable
        private Game1 G;
        // data
        private Data D;
        // where they are
        private WindowManager WM;
        // Map
        private Map map;
        // Variable like image
        private DrawSlave DS;
        /// <summary>
        /// Constructor.
        /// </summary>
        public MapDraw(Game1 G, Data D, DrawSlave DS) 
        {
            this.G = G;
            this.D = D;
            this.DS = DS;


            // The window manager and map are fetched once here, but highDraw also reads the map
            // through D.getMap() on several calls.
            WM = D.getWindowManager();
            map = D.getMap();
        }
        /// <summary>
        /// Sprite batch for the level draw.
        /// </summary>
        /// <param name="batch">sprite batch</param>
        internal void highDraw(SpriteBatch batch, int SN) 
        {
            // Setting variable
            Point sCase = WM.getStartCase( SN );
            // The tile loops below run from the start case up to, but not including, the end case
            // on each axis, so eCase is an exclusive bound.
            Point eCase = WM.getEndCase( SN );
            Point pos = WM.getPos( SN );
            Point mapPos;
            Vector2 screenPos = new Vector2();
            // champ counts how many in-map tiles of each ground type this call draws. ground.X is
            // used directly as the index, so ground types must stay within 0 to 7.
            int[] champ = new int[8];
            // Town variable
            int townNb = D.getPerso().getTown(SN);
            // The player's town position for screen SN is the centre of the cyan area overlay
            // drawn further down.
            Point pTown = D.getTown().getPos(townNb);
            for (int a = sCase.X; a < eCase.X; a++)
            {
                for (int b = sCase.Y; b < eCase.Y; b++)
                {
                    // Test if the mapPos is in the map.
                    // After that test we can use mapPos has a Point in the map.
                    mapPos = new Point(a, b);
                    // Every tile in the loop range is flagged visible here, before the in-map
                    // check. generateMiniMap later reads this flag through isVisible to decide
                    // which tiles it colours.
                    D.getMap().setVisibility(mapPos, true);
                    // Set the screen position.
                    screenPos = new Vector2(a * G.caseSize.X - pos.X,
                            b * G.caseSize.Y - pos.Y);
                    // screenPos is the tile's world pixel position minus the view offset. With a
                    // 32-pixel tile, a = 3 and pos.X = 40 give 3 × 32 − 40 = 56.
                    if (D.getMap().inBorder(mapPos))
                    {
                        // Get the current deco an ground of the tile we are lokking

                        Point ground = map.getGround(mapPos);
                        int deco = map.getDeco(mapPos);
                        // The count happens before the deco test, so road tiles (deco −2) also add
                        // to their ground type's tally.
                        champ[ground.X]++;
                        // The ground, farm, area and road images on this tile are all drawn with a
                        // source rectangle sized from IGround[0,0].
                        DS.setRectangle(DS.IGround[0, 0]);
                        // A deco of −2 draws the road image in place of the ground and skips the
                        // town-area tint. Any other value draws the ground first.
                        if (deco != -2)
                        {
                            // Draw the ground
                            // neige/terre/rock
                            if (ground.X < 5)
                            {
                                // Ground types 0 to 4 use ground.Y as the image column.
                                DS.draw(batch, DS.IGround[ground.X, ground.Y], screenPos, Color.White, 1, 0);
                            }
                            // deep water/water
                            else if (ground.X < 7) 
                            {
                                // Types 5 and 6 ignore ground.Y and take their column from
                                // D.pasWater, remapped 0→0, 1→1, 2→0, 3→2. A counter stepping 0,
                                // 1, 2, 3 therefore shows columns 0, 1, 0, 2.
                                int pas = D.pasWater;
                                if (pas == 2)
                                {
                                    pas = 0;
                                }
                                if (pas == 3)
                                {
                                    pas = 2;
                                }
                                DS.draw(batch, DS.IGround[ground.X, pas], screenPos, Color.White, 1, 0);
                            }
                            else if (ground.X == 7)
                            {
                                // Type 7 draws the farm image. Types above 7 draw no ground in
                                // this branch.
                                DS.draw(batch, DS.IFarm, screenPos, Color.White, 1, 0);
                            }
                            // Tiles within 9 cases of the town on both axes get the cyan overlay
                            // on top of their ground. This covers a 19 × 19 square centred on the
                            // town.
                            if (a >= pTown.X - 9 && a <= pTown.X + 9 && b >= pTown.Y - 9 && b <= pTown.Y + 9)
                            {
                                DS.draw(batch, DS.IArea, 
                                    screenPos, Color.Cyan, 1, 0);
                            }
                        }
                        else
                        {
                            DS.draw(batch, DS.IRoad, screenPos, Color.White, 1, 0);
                        }
                        // Border
                        // In Draw class : 0 Up,1 right,2 down,3 left.
                        int bo, tMap;
                        Point vMap, groundv;
                        int decov;
                        // bo runs over the four sides in the order up, right, down, left.
                        // D.getBorderNum turns bo into the neighbour index that getVoisin takes,
                        // and IBorder[bo] is the matching edge image.
                        for (bo = 0; bo < 4; bo++)
                        {
                            tMap = D.getBorderNum(bo);
                            vMap = D.getMap().getVoisin(mapPos, tMap);
                            // A neighbour X of −1 means that side has no neighbour, so no border
                            // is drawn there.
                            if (vMap.X != -1)
                            {
                                // The two nested tests skip a pair of ground types 5 and 6, in
                                // either order, so that pair never gets a border. Otherwise a
                                // border is drawn when the ground types differ and neither tile is
                                // a road. A border is also drawn when exactly one of the two tiles
                                // is a road. These two cases exclude each other, so each side gets
                                // at most one border image.
                                groundv = map.getGround(vMap);
                                decov = map.getDeco(vMap);
                                // Force the border when there is not water
                                if (ground.X != 5 || groundv.X != 6)
                                {
                                    // Force the border when the water and the deep water are in contact.
                                    if (ground.X != 6 || groundv.X != 5)
                                    {
                                        // When there is two tile for different type(exept the floor)
                                        if (ground.X != groundv.X && deco != -2 && decov != -2)
                                        {
                                            // Change the type of border.
                                            DS.draw(batch, DS.IBorder[bo], screenPos);
                                        }
                                        // Street have to be borderer by a big border.
                                        if (deco != decov)
                                        {
                                            if (deco == -2 || decov == -2)
                                            {
                                                DS.draw(batch, DS.IBorder[bo], screenPos);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // second part
                        deco = map.getDeco(mapPos);
                        // Deco is read again after the border pass. The quantity uses integer
                        // division, so a stored 7 gives 2. Only decos 1 and 2 use it, as their
                        // image row.
                        int quantity = D.getMap().getQuantity(mapPos) / 3;
                        // Tree / Town / Ruine / etc ...
                        if (deco != -1)
                        {
                            // Every deco other than −1 is drawn here, roads included. The building
                            // overlay is then tried for the same value.
                            drawDeco(batch, screenPos, deco, quantity);
                            // build deco
                            drawBuildingDeco(batch, screenPos, deco, mapPos);
                        }
                        // shadow
                        Point shadow = D.getMap().getShadow(mapPos);
                        // If either shadow component is not −1, drawShadow is called, and it
                        // checks each component on its own.
                        if (shadow.X != -1 || shadow.Y != -1)
                        {
                            drawShadow(batch, screenPos, shadow);
                        }
                        // Spell
                        int tempsAttack = map.getAttackedTemps(mapPos);
                        // Attacks are drawn here under later layers, and drawn again on top by
                        // highDrawAttack.
                        if (tempsAttack >= 0)
                        {
                            // A negative tempsAttack means no running attack. A value of 0 or more
                            // selects the animation frame inside drawAttack.
                            int graphNum = map.getAttackedType(mapPos);
                            drawAttack(batch, screenPos, graphNum, tempsAttack);
                        }
                    }
                    else
                    {
                        // Outside the map, the coordinates are clamped to the nearest edge tile so
                        // that edge ground is repeated. On a 120-wide map, a = 125 reads column
                        // 119 and a = −3 reads column 0. Only ground is drawn for these tiles, and
                        // they are not added to champ.
                        Point bMapPos = new Point(a, b);
                        if (a >= G.mapSize.X)
                        {
                            bMapPos.X = G.mapSize.X - 1;
                        }
                        if (b >= G.mapSize.Y)
                        {
                            bMapPos.Y = G.mapSize.Y - 1;
                        }
                        if (a < 0)
                        {
                            bMapPos.X = 0;
                        }
                        if (b < 0)
                        {
                            bMapPos.Y = 0;
                        }
                        DS.setRectangle(DS.IGround[0, 0]);
                        Point ground = map.getGround(bMapPos);
                        if (ground.X < 5)
                        {
                            DS.draw(batch, DS.IGround[ground.X, ground.Y],
                                screenPos, Color.White, 1, 0);
                        }
                        else
                        {
                            // Here every ground type from 5 up, including 7, takes the water path
                            // with the same pasWater remap.
                            int pas = D.pasWater;
                            if (pas == 2)
                            {
                                pas = 0;
                            }
                            if (pas == 3)
                            {
                                pas = 2;
                            }
                            DS.draw(batch, DS.IGround[ground.X, pas],
                                screenPos, Color.White, 1, 0);
                        }
                    }
                }
            }
            // Only the first player's screen passes its ground counts to chooseMusic. The counts
            // built on other screens are dropped.
            if (D.getFirstPlayer() == SN) 
            {
                D.chooseMusic(champ);
            }
        }
        /// <summary>
        /// Generate the mini map.
        /// </summary>
        public void generateMiniMap()
        {
            // Builds one pixel per tile; the texture is rebuilt entirely on every call, and the old
            // one is released.
            if (DS.IMiniMap != null)
                DS.IMiniMap.Dispose();
            // The texture has the same size as the map, one pixel per tile. It is filled in a
            // single SetData call at the end.
            DS.IMiniMap = new Texture2D(G.getGraphics(), G.mapSize.X, G.mapSize.Y);
            // Pixels are stored row by row: tile (x, y) is at index x + y × width. For example,
            // (3, 2) on a 120-wide map is index 243.
            Color[] minimap = new Color[G.mapSize.X * G.mapSize.Y];
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    Point pos = new Point(x, y);
                    // Test if the player discover the place on the map.
                    if (map.isVisible(pos))
                    {
                        // Environment    
                        // deco first
                        if (map.getDeco(pos) > 0)
                        {
                            // The tests run in priority order. Any positive deco overrides the
                            // ground, then a −2 deco, then the ground type. For ground types 0 to
                            // 3, ground.Y chooses between two colours.
                            minimap[x + y * G.mapSize.X] = Color.MediumSeaGreen;
                        }
                        // town
                        else if (map.getDeco(pos) == -2) 
                        {
                            minimap[x + y * G.mapSize.X] = Color.Gray;
                        }
                        // water and deepwater
                        else if (map.getGround(pos).X == 6)
                        {
                            minimap[x + y * G.mapSize.X] = Color.CornflowerBlue;
                        }
                        else if (map.getGround(pos).X == 5)
                        {
                            minimap[x + y * G.mapSize.X] = Color.DarkBlue;
                        }
                        else if (map.getGround(pos).X == 4)
                        {
                            // Ground types with no branch here, such as 7, leave the pixel at the
                            // array's default Color, with every channel zero.
                            minimap[x + y * G.mapSize.X] = Color.LightGreen;
                        }
                        // snow and ice
                        else if (map.getGround(pos).X == 3)
                        {
                            if (map.getGround(pos).Y == 0)
                            {
                                minimap[x + y * G.mapSize.X] = Color.White;
                            }
                            else
                            {
                                minimap[x + y * G.mapSize.X] = Color.DarkGray;
                            }
                        }
                        // sand and rock
                        else if (map.getGround(pos).X == 2)
                        {
                            if (map.getGround(pos).Y == 0)
                            {
                                minimap[x + y * G.mapSize.X] = Color.DarkGoldenrod;
                            }
                            else
                            {
                                minimap[x + y * G.mapSize.X] = Color.DimGray;
                            }
                        }
                        // floor and wood
                        else if (map.getGround(pos).X == 1)
                        {
                            if (map.getGround(pos).Y == 0)
                            {
                                minimap[x + y * G.mapSize.X] = Color.Moccasin;
                            }
                            else
                            {
                                minimap[x + y * G.mapSize.X] = Color.DarkGray;
                            }
                        }
                        // normal and stone
                        else if (map.getGround(pos).X == 0)
                        {
                            if (map.getGround(pos).Y == 0)
                            {
                                minimap[x + y * G.mapSize.X] = Color.DarkGray;
                            }
                            else
                            {
                                minimap[x + y * G.mapSize.X] = Color.DimGray;
                            }
                        }
                    }
                    else
                    {
                        // Tiles that highDraw never marked visible are dim grey, the same colour
                        // some seen ground variants get.
                        minimap[x + y * G.mapSize.X] = Color.DimGray;
                    }
                }
            }
            // minimapDone is raised only after the whole array has been uploaded to the texture.
            DS.IMiniMap.SetData(minimap);
            D.minimapDone = true;
        }
        /// <summary>
        /// Draw deco for building.
        /// </summary>
        /// <param name="batch">sprite Batch</param>
        /// <param name="screenPos">Screen position</param>
        /// <param name="deco">Deco number</param>
        /// <param name="pos">Position in the map</param>
        private void drawBuildingDeco(SpriteBatch batch, Vector2 screenPos, int deco, Point pos)
        {
            // Buildings are tinted with the camp colour of the nearest town. When getNearestTown
            // returns −1, the tile gets no overlay.
            int townNb = D.getNearestTown(pos);
            if (townNb != -1)
            {
                int camp = D.getTown().getCamp(townNb);
                Color col = DS.getCampColor(camp);
                // Building overlays sit 48 entries later in the deco sheet, eight entries per row.
                // For example, deco 10 becomes entry 58, which is column 58 % 8 = 2, row 58 / 8 =
                // 7. The headquarters test only applies to decos below 29.
                if (D.isQGDeco(deco) && deco < 29)
                {
                    int num = deco + 48;
                    DS.setDecoRectangle(num % 8, num / 8);
                    DS.draw(batch, DS.IDeco, screenPos, col, 1, 0);
                }
                if (D.isHouseDeco(deco))
                {
                    int num = deco + 48;
                    DS.setDecoRectangle(num % 8, num / 8);
                    DS.draw(batch, DS.IDeco, screenPos, col, 1, 0);
                }
                // Deco 46 also shows town resource 1 above the tile as text in the form value/45,
                // with an icon from the icon sheet to its left.
                if (deco == 46)
                {
                    int food = D.getTown().getRessource(townNb, 1);
                    // The text starts a quarter tile left of and 1.25 tiles above the tile's
                    // top-left corner. The icon sits 0.8 tile to the left at the same height,
                    // drawn at 0.75 scale.
                    DS.DrawTexte(batch, food + "/45", new Vector2(screenPos.X - 0.25f * G.caseSize.X, screenPos.Y - G.caseSize.Y * 1.25f), Color.Black, 0.4f);
                    DS.setRectangle(DS.IIcon, 9, 10, 16, 16);
                    DS.draw(batch, DS.IIcon, new Vector2(screenPos.X - 0.8f * G.caseSize.X, screenPos.Y - G.caseSize.Y * 1.25f), Color.White, 0.75f, 0);
                }
            }
        }
        /// <summary>
        /// Sprite batch of the attacks.
        /// </summary>
        /// <param name="batch">batch</param>
        /// <param name="SN">Screen number</param>
        internal void highDrawAttack(SpriteBatch batch, int SN)
        {
            // Setting variable
            Point sCase = WM.getStartCase(SN);
            // This uses the same tile range and screen offset as highDraw, but only checks in-map
            // tiles for a running attack.
            Point eCase = WM.getEndCase(SN);
            Point pos = WM.getPos(SN);
            Point mapPos;
            Vector2 screenPos = new Vector2();
            for (int a = sCase.X; a < eCase.X; a++)
            {
                for (int b = sCase.Y; b < eCase.Y; b++)
                {
                    // Test if the mapPos is in the map.
                    // After that test we can use mapPos has a Point in the map.
                    mapPos = new Point(a, b);
                    // Set the screen position.
                    screenPos = new Vector2(a * G.caseSize.X - pos.X,
                            b * G.caseSize.Y - pos.Y);
                    if (D.getMap().inBorder(mapPos))
                    {
                        int tempsAttack = map.getAttackedTemps(mapPos);
                        if (tempsAttack >= 0)
                        {
                            int graphNum = map.getAttackedType(mapPos);
                            drawAttack(batch, screenPos, graphNum, tempsAttack);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draw attack.
        /// </summary>
        /// <param name="batch">sprite batch</param>
        /// <param name="screenPos">screen posiiton</param>
        /// <param name="graph">graph number</param>
        /// <param name="temps">temps of the action</param>
        private void drawAttack(SpriteBatch batch, Vector2 screenPos, int graph, int temps)
        {
            // The attack image is drawn at one sixth scale.
            float vit = 1 / (float)6;
            // The frame index rises as temps counts down: 25 gives 0, 20 gives 1, 10 gives 3 and 0
            // gives 5. Integer division means each frame lasts five consecutive temps values, such
            // as 25 to 21 for frame 0.
            int num = (25 - temps) / 5;
            DS.setRectangle(DS.IAttack[graph], num, 0, 5, 1);
            DS.draw(batch, DS.IAttack[graph], screenPos, Color.White, vit, 0);
        }
        /// <summary>
        /// Draw the deco on the batch position (x,y,w,h)px.
        /// </summary>
        /// <param name="batch">sprite batch </param>
        /// <param name="screenPos">screen posiiton</param>
        /// <param name="deco">number of the deco on the textdeco</param>
        /// <param name="quantity">quantity/3 (take only 0-3) of the deco</param>
        private void drawDeco(SpriteBatch batch, Vector2 screenPos, int deco, int quantity)
        {
            // Rectangle
            if (deco == 1 || deco == 2)
            {
                // Decos 1 and 2 take their row from quantity, so quantity 2 selects row 2 of
                // column 1 or 2.
                DS.setDecoRectangle(deco, quantity);
            }
            else
            {
                // All other decos are laid out eight per row, so deco 13 is column 5, row 1.
                DS.setDecoRectangle(deco% 8, deco / 8);
            }
            DS.draw(batch, DS.IDeco, screenPos);
        }
        /// <summary>
        /// Draw shadow.xy
        /// </summary>
        /// <param name="batch">sprite batch</param>
        /// <param name="screenPos">screen posiiton</param>
        /// <param name="shadow">shadow</param>
        private void drawShadow(SpriteBatch batch, Vector2 screenPos, Point shadow)
        {
            // Rectangle
            if (shadow.X != -1)
            {
                // Each shadow component is an index into IShadow, with −1 meaning none. Both
                // components can be drawn on the same tile, X first. Each uses a source rectangle
                // sized from IShadow[0].
                DS.setRectangle(DS.IShadow[0]);
                DS.draw(batch, DS.IShadow[shadow.X], screenPos);
            }
            if (shadow.Y != -1)
            {
                DS.setRectangle(DS.IShadow[0]);
                DS.draw(batch, DS.IShadow[shadow.Y], screenPos);
            }
        }
    }
}
