using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    /// <summary>
    /// Menu state for four local players: one page and one cursor per player, plus per-page button
    /// counts and text.
    /// </summary>
    class Menu
    {
        // game variable
        private Game1 G;
        // which page
        private int[] page;
        // where the curseur is for the page
        private Point[] curseur;
        // link between nextpage and page number.
        private Point[] buttonNb;
        // page number
        private int pageNb = 20;
        // type of game
        private int gameType;
        // character
        private int car;
        // race
        private Point race;
        // Texte take : topic y dataY
        private string[,] texte;
        // Data
        private Data D;
        /// <summary>
        /// Construct the menu engine.
        /// </summary>
        /// <param name="G">the game</param>
        /// <param name="D">the data</param>
        public Menu(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            // Per-player arrays hold exactly four entries, so player must be 0..3.
            page = new int[4];
            curseur = new Point[4];

            // buttonNb and texte are indexed by page number, so page must be below pageNb (20).
            buttonNb = new Point[pageNb];
            // page name texte topic datay
            texte = new string[pageNb,8];

            // Every player starts on page 9.
            for (int a = 0; a < 4; a++)
            {
                setPage(a, 9);
            }
        }
        /// <summary>
        /// Set the page for the player.
        /// </summary>
        /// <param name="player">player number, stop function if 0-3</param>
        /// <param name="page">page number, see the list in "loadTexte"</param>
        internal void setPage(int player, int page)
        {
            // Outside pause every player is moved to the new page; during pause only the calling
            // player is, by the assignment below.
            for (int a = 0; a < 4; a++)
            {
                if (!G.pause)
                {
                    this.page[a] = page;
                }
            }
            loadTexte();
            // The cursor is reset to (0,0) before the page-specific starting positions below
            // override it.
            setCurseur(player, new Point(0, 0));
            this.page[player] = page;
            // buttonnb valeur important du menu = xbutton, ybutton, nombre
            buttonNb[0] = new Point(2, 3);
            buttonNb[1] = new Point(5, 0);
            buttonNb[2] = new Point(8, 37);
            buttonNb[3] = new Point(3, 2);
            // This entry is overwritten further down with (2, 0), so page 9 ends up with that
            // value.
            buttonNb[9] = new Point(5, 4);
            // option menu
            if (page == 4)
            {
                int music = G.getSaveManager().getMusic();
                // On the options page the cursor starts with X on the stored music level.
                setCurseur(player, new Point(music, 0));
                buttonNb[4] = new Point(11, 3);
            }
            if (page == 3)
            {
                // On page 3 the cursor starts with X on the stored world X value.
                setCurseur(player, new Point(D.getWorld().X, 0));
            }
            buttonNb[6] = new Point(3, 0);
            buttonNb[7] = new Point(0, 0);
            buttonNb[8] = new Point(0, 0);
            buttonNb[9] = new Point(2, 0);
            buttonNb[10] = new Point(8, 6);
            buttonNb[14] = new Point(8, 1);
        }
        /// <summary>
        /// Load all the texte for page.
        /// </summary>
        public void loadTexte()
        {
            // Only pages 0, 4 and 10 get text; other pages keep null entries, which getTexte
            // returns as they are.
            texte[0, 3] = "";
            texte[0, 0] = D.getTexte().getTexte(0);
            texte[0, 1] = D.getTexte().getTexte(1);
            texte[0, 2] = D.getTexte().getTexte(2);
            texte[0, 4] = D.getTexte().getTexte(3);
            texte[0, 5] = D.getTexte().getTexte(4);
            texte[0, 6] = D.getTexte().getTexte(5);
            //befor game
            texte[4, 0] = D.getTexte().getTexte(6);
            texte[4, 1] = D.getTexte().getTexte(7);
            texte[4, 2] = D.getTexte().getTexte(9);
           
            //options
            texte[10, 0] = D.getTexte().getTexte(74);
            texte[10, 1] = D.getTexte().getTexte(75);
            texte[10, 2] = D.getTexte().getTexte(76);
            texte[10, 3] = D.getTexte().getTexte(73);
            texte[10, 4] = D.getTexte().getTexte(0);
            texte[10, 5] = D.getTexte().getTexte(3);
        }
        /// <summary>
        /// Return the page on which the player is.
        /// </summary>
        /// <param name="player">player, stop to 0-3</param>
        /// <returns>Page</returns>
        internal int getPage(int player)
        {
            return page[player];
        }
        /// <summary>
        /// Return the max of x and y for a page.
        /// </summary>
        /// <param name="pageNum">Page number</param>
        /// <returns>Nb x y</returns>
        internal Point getButtonNb(int pageNum)
        {
            return buttonNb[pageNum];
        }
        /// <summary>
        /// Return the written texte for a page.
        /// 0 : tipic, 1 : left texte, 2 : right texte, 3 : name y, 4 : name n, 5 : datanameY, 6 : dataNameN
        /// </summary>
        /// <param name="player"> Player stop to 0-3 </param>
        /// <param name="num">texte number 0-6</param>
        /// <returns>string</returns>
        internal string getTexte(int player, int num)
        {
            // Reads the text of the page the player is on; num must be below 8.
            return texte[page[player], num];
        }
        /// <summary>
        /// Return the point curseur of player.
        /// </summary>
        /// <param name="player">player stop at 0-3</param>
        /// <returns>point</returns>
        internal Point getCurseur(int player)
        {
            return curseur[player];
        }
        /// <summary>
        /// Move the curseur within y.
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="dec">decalage within y</param>
        internal void moveCurseurY(int player, int dec)
        {
            curseur[player].Y += dec;
            // On page 0 the cell at X 0, Y 3 is skipped by pushing X to 1.
            if (page[player] == 0 && curseur[player].X == 0 && curseur[player].Y == 3)
            {
                curseur[player].X = 1;
            }

            // On the options page, moving to a row places X on that row's current value: music,
            // sound, then language.
            if (page[player] == 4)
            {
                if (curseur[player].Y == 0)
                    curseur[player].X = G.getSaveManager().getMusic();
                if (curseur[player].Y == 1)
                    curseur[player].X = G.getSaveManager().getSound();
                if (curseur[player].Y == 2)
                    curseur[player].X = D.langage;
            }
            // On page 3, row 0 shows world X and row 1 world Y.
            if (page[player] == 3)
            {
                if (curseur[player].Y == 0)
                    curseur[player].X = D.getWorld().X;
                if (curseur[player].Y == 1)
                    curseur[player].X = D.getWorld().Y;
            }
        }
        /// <summary>
        /// Move the curseur within x.
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="dec">decalage within x</param>
        internal void moveCurseurX(int player, int dec)
        {
            // Before the game has started, horizontal moves shift all four cursors together and
            // skip the page rules.
            if (G.isStarted())
            {
                curseur[player].X += dec;
                if (page[player] == 0 && curseur[player].X == 0 && curseur[player].Y == 3)
                {
                    curseur[player].X = 1;
                }
                // The language row on the options page allows X of at most 1.
                if (page[player] == 4 && curseur[player].Y == 2 && curseur[player].X > 1)
                {
                    curseur[player].X = 1;
                }
                if (page[player] == 3)
                {
                    // On page 3 a horizontal move writes the new value straight into the world
                    // setting of the current row.
                    D.setWorld(curseur[player].Y, curseur[player].X);
                }
            }
            else
            {
                for (int a = 0; a < 4; a++)
                {
                    curseur[a].X += dec;
                }
            }
        }
        /// <summary>
        /// Set the curseur of a player.
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="pos">Position in x y</param>
        internal void setCurseur(int player, Point pos)
        {
            curseur[player] = pos;
        }
        /// <summary>
        /// Set the choosen game type to launch.
        /// </summary>
        /// <param name="val">gametype</param>
        internal void setGameType(int val)
        {
            gameType = val;
        }
        /// <summary>
        /// Return the choosen game type to launch.
        /// </summary>
        /// <returns>val</returns>
        internal int getGameType()
        {
            return gameType;
        }
        /// <summary>
        /// Set the race to launch.
        /// </summary>
        /// <param name="val">race</param>
        internal void setRace(Point val)
        {
            race = val;
        }
        /// <summary>
        /// Return the race to launch.
        /// </summary>
        /// <returns>race</returns>
        internal Point getRace()
        {
            return race;
        }
        /// <summary>
        /// Set the character to launch.
        /// </summary>
        /// <param name="val">character</param>
        internal void setCar(int val)
        {
            car = val;
        }
        /// <summary>
        /// Return the character to launch.
        /// </summary>
        /// <returns>car</returns>
        internal int getCar()
        {
            return car;
        }
    }
    
    /// <summary>
    /// Save data: map layers, settings and statistics.
    /// </summary>
    public class SaveInfo
    {
        // Default setting.
        public bool bigSave; // If there is a bigSave have to be see.
        /// <summary>
        /// These fixed lengths are expected to match the counts used elsewhere; the map arrays hold
        /// 14400 tiles until reset is called.
        /// </summary>
        public bool[] under = new bool[5];
        public bool[] legend = new bool[5];
        public bool[] best = new bool[5];
        public bool[] victory = new bool[5];
        public bool[] eventDone = new bool[68];
        public Point mapSize = new Point();
        public Point world = new Point();
        public Point[] ground = new Point[14400];
        public int[] deco = new int[14400];
        public int[] other = new int[14400];
        public int[] monster = new int[14400];

        public int[] food = new int[16];
        public int[] wood = new int[16];
        public int[] camp = new int[16];
        public int[] killM = new int[20]; // monster killed
        public int[] killP = new int[4];
        public int[] gatherP = new int[4];
        // player
        public int STR;
        public int DEX;
        public int DEF;
        public int team;
        public int music = 5;
        public int sound = 5;
        /// <summary>
        /// Save info.
        /// </summary>
        public SaveInfo()
        {
        }
        /// <summary>
        /// Reset the array for new map size.
        /// </summary>
        /// <param name="mapSize">mapSize</param>
        internal void reset(Point mapSize)
        {
            // Map layers are reallocated, and so cleared, to exactly X*Y tiles, for example 60 by
            // 40 gives 2400 entries.
            ground = new Point[mapSize.X * mapSize.Y];
            deco = new int[mapSize.X * mapSize.Y];
            other = new int[mapSize.X * mapSize.Y];
            monster = new int[mapSize.X * mapSize.Y];
        }
    }
}
