using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Diplomatie
{
    /// <summary>
    /// The game's hub: it holds every manager (map, units, towns, texts, bullets, AI...) and the
    /// shared settings, and joins them for the moves, the gathering, the attacks and the rules.
    /// Slots 0 to 3 of the units are the four heroes of the players.
    /// </summary>
    class Data
    {
        private Game1 G;
        private Random R;
        private Point world;
        private Map map;
        private Personnage perso;
        private IA ia;
        private Town town;
        private Texte texte;
        private Bullet bullet;
        private AttackInfo attackInfo;
        private WindowManager WM;
        private Generator generator;
        private SoundManager SM;

        private bool[] playing;
        private bool miniMap = true;
        // badge[player, badge] : niveau atteint 0..4 pour la chasse, la récolte, l'exploration et
        // le combat.
        private int[,] badge;

        // File des dialogues terminée par -1 (68 dialogues au plus, plus la case libre).
        public int[] dialogue;
        public int langage = 0;
        public int backGround = 0;
        public int pas;
        public int pasWater;
        public bool minimapDone;
        public int[] head;
        public int villagerCost = 15;
        public int buildingCost = 50;
        public int dirNb = 8;
        public int ennemyCamp;
        public int history = -1;
        // Durée d'un état spécial en mises à jour.
        public int Wis = 300;

        private int dialogueNb = 68;
        // Seuils des badges : récolte, exploration (%), combat, chasse (par espèce), étoiles.
        private int[] badgeRessource = { 20, 100, 500, 1000 };
        private int[] badgeExploration = { 25, 50, 75, 95 };
        private int[] badgeFight = { 2, 10, 25, 50 };
        private int[] badgeBeast = { 1, 3, 6, 10 };
        private int[] badgeStar = { 1, 3, 5, 7 };

        /// <summary>
        /// The managers are made in the order in which they read each other.
        /// </summary>
        public Data(Game1 G)
        {
            this.G = G;
            R = new Random();
            world = new Point(1, 1);
            ennemyCamp = world.X + 1;
            playing = new bool[4];
            head = new int[4];
            badge = new int[4, 4];
            dialogue = new int[dialogueNb + 2];
            clearDialogue();

            map = new Map(G, this);
            perso = new Personnage(G, this);
            ia = new IA(G, this);
            town = new Town(G, this);
            texte = new Texte(G, this);
            bullet = new Bullet(G, this);
            attackInfo = new AttackInfo();
            WM = new WindowManager(G, this);
            generator = new Generator(G, this);
            SM = new SoundManager();
        }

        /// <summary>
        /// The tracks, with the volumes of the settings, and the music starts.
        /// </summary>
        internal void load(ContentManager content)
        {
            SM.load(content);
            SM.setMusicVolume(G.getSaveManager().getMusic());
            SM.setSoundVolume(G.getSaveManager().getSound());
            SM.setMusic(backGround);
        }

        #region Accesseurs

        internal Personnage getPerso() { return perso; }
        internal Map getMap() { return map; }
        internal Texte getTexte() { return texte; }
        internal Town getTown() { return town; }
        internal IA getIA() { return ia; }
        internal Bullet getBullet() { return bullet; }
        internal AttackInfo getAttackInfo() { return attackInfo; }
        internal WindowManager getWindowManager() { return WM; }
        internal SoundManager getSoundManager() { return SM; }
        internal Random getRandom() { return R; }

        /// <summary>
        /// Any unit number may be asked: only the heroes 0 to 3 can be playing.
        /// </summary>
        internal bool isPlaying(int player)
        {
            return player < 4 && playing[player];
        }

        internal void setPlaying(int player, bool val)
        {
            playing[player] = val;
        }

        /// <summary>
        /// Lowest playing slot, or -1 when nobody plays.
        /// </summary>
        internal int getFirstPlayer()
        {
            for (int i = 0; i < 4; i++)
                if (playing[i])
                    return i;
            return -1;
        }

        /// <summary>
        /// X is the world size 0..2 and Y the difficulty 0..2.
        /// </summary>
        internal Point getWorld()
        {
            return world;
        }

        internal void setWorld(int axis, int val)
        {
            if (axis == 0)
                world.X = val;
            else
                world.Y = val;
        }

        internal bool getMiniMap()
        {
            return miniMap;
        }

        internal void inverseMiniMap()
        {
            miniMap = !miniMap;
        }

        #endregion

        #region Partie

        /// <summary>
        /// The map is square, 30 tiles a side per block and X + 2 blocks a side; the camps that a
        /// player may choose grow with it.
        /// </summary>
        internal void setGameInfo()
        {
            int size = (world.X + 2) * 30;
            G.mapSize = new Point(size, size);
            ennemyCamp = world.X + 1;
            WM.reset();
        }

        /// <summary>
        /// Clears the world for the current G.mapSize.
        /// </summary>
        internal void reset()
        {
            map.reset();
            perso.reset();
            ia.reset();
            town.reset();
            bullet.reset();
            texte.reset();
            texte.resetVisibility();
            WM.reset();
            clearDialogue();
            badge = new int[4, 4];
            minimapDone = false;
        }

        /// <summary>
        /// A new world: one town per camp 0..ennemyCamp, the four heroes in slots 0..3 (a playing
        /// hero in the camp of its page-2 cursor, the others with the first player), then the
        /// lairs and the wild beasts. A world where a camp finds no place for its town is generated
        /// again.
        /// </summary>
        internal void loadMap(ContentManager content)
        {
            bool done = false;
            while (!done)
            {
                reset();
                generator.generate();
                done = true;
                for (int camp = 0; camp <= ennemyCamp; camp++)
                    if (!town.addTown(true, camp))
                        done = false;
            }
            int first = getFirstPlayer();
            int firstCamp = G.getMenu().getCurseur(first).X;
            for (int i = 0; i < 4; i++)
            {
                if (playing[i])
                    addHero(i, G.getMenu().getCurseur(i).X);
                else
                    addHero(i, firstCamp);
            }
            for (int i = 0; i < world.X + 2; i++)
                town.addTown(false, 0);
            // The wild beasts: n x n eaters, hunters and champions.
            int n = world.X + 2;
            for (int i = 0; i < n * n * 3; i++)
                addBeast(i % 3 == 2 ? 3 : i % 3);
            minimapDone = false;
        }

        /// <summary>
        /// Places one wild beast of a kind (0 eater, 1 hunter, 3 champion) on a free land cell
        /// whose block holds no camp's town, typed and camped by its ground as the lairs'
        /// monsters are.
        /// </summary>
        private void addBeast(int kind)
        {
            for (int l = 0; l < 100; l++)
            {
                Point p = new Point(R.Next(G.mapSize.X), R.Next(G.mapSize.Y));
                int g = map.getGround(p).X;
                int t = town.getMiniMap(new Point(p.X / 30, p.Y / 30));
                if (g < 5 && map.isFree(p) && (t == -1 || town.getCamp(t) >= 8))
                {
                    addPerso(16 + 4 * g + kind, 8 + g, p, -1);
                    return;
                }
            }
        }

        /// <summary>
        /// The last player has left: the game ends and the menu is shown again.
        /// </summary>
        internal void endGame()
        {
            G.inMenu = true;
            G.pause = false;
        }

        /// <summary>
        /// Heroes are added before any other unit, so each one takes the slot asked for.
        /// </summary>
        internal void addHero(int slot, int camp)
        {
            int t = town.searchAlliedTown(camp);
            addPerso(0, camp, nearTown(t), t);
        }

        /// <summary>
        /// A player joins: its hero starts again at its town. Before the world exists the heroes
        /// come from loadMap.
        /// </summary>
        internal void createNewHero(int player)
        {
            if (town.getTownNb() == 0)
                return;
            int t = perso.getTown(player);
            int camp = perso.getCamp(player);
            Point p = nearTown(t);
            if (p.X == -1)
                return;
            placePerso(player, p);
            perso.setPerso(0, camp, p, t, player);
            perso.setCarac(player);
        }

        /// <summary>
        /// The hero joins the town of another camp, if that camp has one.
        /// </summary>
        internal void setPerso(int player, int camp)
        {
            int t = town.searchAlliedTown(camp);
            if (t == -1)
                return;
            Point p = nearTown(t);
            if (p.X == -1)
                return;
            placePerso(player, p);
            perso.setPerso(perso.getType(player), camp, p, t, player);
        }

        internal int addPerso(int type, int camp, Point pos, int townNum)
        {
            int num = perso.addPerso(type, camp, pos, townNum);
            map.setPerso(pos, num);
            if (townNum != -1 && type < 6)
                texte.addPerso(type, townNum);
            return num;
        }

        /// <summary>
        /// A dead unit leaves the map and its town; a hero comes back to life at its town.
        /// </summary>
        internal void deletePerso(int num)
        {
            if (num < 4)
            {
                perso.restoreLife(num);
                reSpawn(num);
                return;
            }
            Point p = perso.getCasePos(num);
            if (map.getPerso(p) == num)
                map.setPerso(p, -1);
            int t = perso.getTown(num);
            if (t != -1)
                town.deleteHabitant(t, num);
            perso.delete(num);
        }

        /// <summary>
        /// Moves the unit from its cell to pos; (-1, -1) leaves it where it is.
        /// </summary>
        private void placePerso(int num, Point pos)
        {
            if (pos.X == -1)
                return;
            Point old = perso.getCasePos(num);
            if (map.getPerso(old) == num)
                map.setPerso(old, -1);
            perso.setPos(num, pos);
            map.setPerso(pos, num);
        }

        /// <summary>
        /// Returns true when the unit moved; a player's new ground counts for exploration.
        /// </summary>
        internal bool movePerso(int num, Point dec)
        {
            Point old = perso.getCasePos(num);
            perso.setDirection(num, dec);
            Point newCase = perso.move(num, dec);
            if (newCase.X == -1)
                return false;
            perso.setMoving(num, true);
            if (newCase != old)
            {
                if (map.getPerso(old) == num)
                    map.setPerso(old, -1);
                map.setPerso(newCase, num);
                if (isPlaying(num))
                    texte.addGround(map.getGround(newCase).X);
            }
            return true;
        }

        /// <summary>
        /// A stuck unit goes back to a free cell by its town.
        /// </summary>
        internal void reSpawn(int num)
        {
            placePerso(num, nearTown(perso.getTown(num)));
        }

        /// <summary>
        /// A free cell close to the centre of town t, or (-1, -1) when there is none.
        /// </summary>
        private Point nearTown(int t)
        {
            return map.getTeleportPos(town.getPos(t), 5);
        }

        /// <summary>
        /// A new unit of the same kind on a free cell beside the unit.
        /// </summary>
        internal void addBaby(int num)
        {
            Point p = perso.getCasePos(num);
            for (int i = 0; i < dirNb; i++)
            {
                Point v = map.getVoisin(p, i);
                if (v.X != -1 && map.isFree(v))
                {
                    addPerso(perso.getType(num), perso.getCamp(num), v, perso.getTown(num));
                    return;
                }
            }
        }

        #endregion

        #region Ressources

        /// <summary>
        /// Takes one unit of res (deco % 8 == res, deco / 8 < 4) from a cell next to the unit.
        /// </summary>
        internal bool getRessource(int num, int res)
        {
            Point p = perso.getCasePos(num);
            for (int i = 0; i < 4; i++)
            {
                Point v = map.getVoisin(p, dirPersoToDirMap(i));
                if (v.X != -1)
                {
                    int deco = map.getDeco(v);
                    if (deco > 0 && deco % 8 == res && deco / 8 < 4)
                    {
                        map.useRessource(v);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A hero with empty hands carries what grows next to it (1 or 2).
        /// </summary>
        internal bool takeRessources(int player)
        {
            for (int res = 1; res <= 2; res++)
            {
                if (getRessource(player, res))
                {
                    perso.setCarry(player, res);
                    texte.addGatherP(player);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Next to an HQ of its camp, or a ruin, the load goes into that town; elsewhere it is
        /// planted on the free cell in front of the hero.
        /// </summary>
        internal void dropRessources(int player)
        {
            int carry = perso.getCarry(player);
            int t = searchHQ(player, true);
            if (t != -1)
            {
                town.addRessource(t, carry - 1);
                perso.setCarry(player, -1);
                town.rebuildTown(t, player);
                return;
            }
            Point p = perso.getCasePos(player);
            Point front = map.getVoisin(p, dirPersoToDirMap(perso.getDirection(player)));
            if (front.X != -1 && map.isFree(front))
            {
                map.setDeco(front, carry);
                texte.addPlant(carry - 1);
                perso.setCarry(player, -1);
            }
        }

        internal bool isNearHQ(int num)
        {
            return searchHQ(num, false) != -1;
        }

        internal bool isNearFriendlyHQ(int player)
        {
            int t = searchHQ(player, true);
            return t != -1 && town.getCamp(t) == perso.getCamp(player);
        }

        /// <summary>
        /// Town of an HQ tile next to the unit (of its camp or a ruin when friendly), or -1.
        /// </summary>
        private int searchHQ(int num, bool friendly)
        {
            Point p = perso.getCasePos(num);
            for (int i = 0; i < 4; i++)
            {
                Point v = map.getVoisin(p, dirPersoToDirMap(i));
                if (v.X != -1 && isQGDeco(map.getDeco(v)) && map.getTown(v) != -1)
                {
                    int t = map.getTown(v);
                    int camp = town.getCamp(t);
                    if (!friendly || camp == perso.getCamp(num) || camp == -2)
                        return t;
                }
            }
            return -1;
        }

        /// <summary>
        /// Town centre tiles and ruin tiles.
        /// </summary>
        internal bool isQGDeco(int deco)
        {
            return deco > 0 && deco < 48 && deco % 8 >= 5;
        }

        /// <summary>
        /// House, market and barracks tiles.
        /// </summary>
        internal bool isHouseDeco(int deco)
        {
            return deco > 0 && deco < 48 && (deco % 8 == 3 || deco % 8 == 4);
        }

        /// <summary>
        /// The town whose area (the 21x21 square of its wall) holds pos, or -1.
        /// </summary>
        internal int getNearestTown(Point pos)
        {
            for (int t = 0; t < town.getTownNb(); t++)
                if (town.getCamp(t) != -1 && town.inQGBorder(pos, t))
                    return t;
            return -1;
        }

        #endregion

        #region Directions

        /// <summary>
        /// Unit facing 0 down, 1 left, 2 right, 3 up to the Map direction.
        /// </summary>
        internal int dirPersoToDirMap(int dir)
        {
            if (dir == 0)
                return 6;
            if (dir == 1)
                return 3;
            if (dir == 2)
                return 4;
            return 1;
        }

        /// <summary>
        /// Border side 0 up, 1 right, 2 down, 3 left to the Map direction.
        /// </summary>
        internal int getBorderNum(int i)
        {
            if (i == 0)
                return 1;
            if (i == 1)
                return 4;
            if (i == 2)
                return 6;
            return 3;
        }

        #endregion

        #region Combat

        /// <summary>
        /// Launches the attack of slot (X, Y, B) once its wait is over. Damage is half the STR, a
        /// heal (special 9) is negative damage. A ranged attack shoots one bullet per cell, a
        /// negative count puts the state on the unit itself, otherwise the cells are hit on the
        /// map, the one in front first; a player's melee blow on a lair destroys it.
        /// </summary>
        internal void launchAction(int num, int slot)
        {
            int att = perso.getTypeAttack(num, slot);
            if (att == -1 || perso.getWait(num, slot) > 0)
                return;
            perso.setWait(num, slot, attackInfo.getFatigue(att));
            int special = attackInfo.getSpecial(att);
            int nb = attackInfo.getAttackNb(att);
            int degats = perso.getSTR(num) / 2;
            if (special == 9)
                degats = -degats;

            if (nb < 0)
            {
                perso.setSpecial(num, special, Wis);
                return;
            }
            Point p = perso.getCasePos(num);
            Point pix = perso.getPos(num);
            int dir = perso.getDirection(num);
            for (int i = 0; i < nb && i < 9; i++)
            {
                Point dec = getAttackCase(dir, i);
                Point cible = new Point(p.X + dec.X, p.Y + dec.Y);
                if (attackInfo.getDistance(att))
                {
                    if (dec != Point.Zero)
                        bullet.addBullet(new Vector2(pix.X, pix.Y), num, degats, getMapDir(dec), perso.getShootGraph(num), special, Wis);
                }
                else if (map.inBorder(cible))
                {
                    map.setAttack(num, cible, special == -1 ? 0 : 1, degats, special);
                    int t = map.getTown(cible);
                    if (isPlaying(num) && map.getDeco(cible) == 16 && t != -1 && town.getCamp(t) >= 8)
                    {
                        town.deleteTown(t);
                        map.setDeco(cible, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Cells of an attack in order, for a unit facing down: front, front corners, sides, back
        /// corners, back, itself; turned to the facing.
        /// </summary>
        private Point getAttackCase(int dir, int i)
        {
            int[] x = { 0, -1, 1, -1, 1, -1, 1, 0, 0 };
            int[] y = { 1, 1, 1, 0, 0, -1, -1, -1, 0 };
            if (dir == 1)
                return new Point(-y[i], x[i]);
            if (dir == 2)
                return new Point(y[i], -x[i]);
            if (dir == 3)
                return new Point(-x[i], -y[i]);
            return new Point(x[i], y[i]);
        }

        /// <summary>
        /// Map direction 0..7 of a neighbour offset.
        /// </summary>
        private int getMapDir(Point dec)
        {
            int i = (dec.Y + 1) * 3 + dec.X + 1;
            if (i > 4)
                i--;
            return i;
        }

        #endregion

        #region Dialogues et langue

        private void clearDialogue()
        {
            for (int i = 0; i < dialogue.Length; i++)
                dialogue[i] = -1;
        }

        internal bool noDialogue()
        {
            return dialogue[0] == -1;
        }

        /// <summary>
        /// The dialogue shown is done: the queue moves on.
        /// </summary>
        internal void checkDialogue()
        {
            for (int i = 0; i < dialogue.Length - 1; i++)
                dialogue[i] = dialogue[i + 1];
            dialogue[dialogue.Length - 1] = -1;
        }

        /// <summary>
        /// Texts and dialogues in the new language; the dialogues already shown stay done.
        /// </summary>
        internal void setLangage(int val)
        {
            langage = val;
            bool[] done = new bool[dialogueNb];
            for (int i = 0; i < dialogueNb; i++)
                done[i] = texte.isEventDone(i);
            texte.loadTexte();
            texte.loadDialogue();
            for (int i = 0; i < dialogueNb; i++)
                texte.setEventDone(i, done[i]);
            G.getMenu().loadTexte();
        }

        /// <summary>
        /// Name of the camp, from texts 77 to 84.
        /// </summary>
        internal string getCampColor(int camp)
        {
            return texte.getTexte(77 + camp);
        }

        /// <summary>
        /// The background and its music follow the main ground in view (water counts as one).
        /// </summary>
        internal void chooseMusic(int[] groundCount)
        {
            int best = backGround;
            int bestNb = -1;
            for (int i = 0; i < 6; i++)
            {
                int nb = groundCount[i];
                if (i == 5)
                    nb += groundCount[6];
                if (nb > bestNb)
                {
                    bestNb = nb;
                    best = i;
                }
            }
            if (best != backGround)
            {
                backGround = best;
                SM.setMusic(backGround);
            }
        }

        #endregion

        #region Badges

        internal void setBadge(int player, int num, int level)
        {
            if (level > badge[player, num])
                badge[player, num] = level;
        }

        /// <summary>
        /// Level reached 0..4 of badges 0 to 3, and of the stars for 4.
        /// </summary>
        internal int getBadge(int player, int num)
        {
            if (num < 4)
                return badge[player, num];
            int level = 0;
            while (level < 4 && getStar(player) >= badgeStar[level])
                level++;
            return level;
        }

        /// <summary>
        /// Column of the badge sheet: the level reached.
        /// </summary>
        internal int getBadgeLevel(int player, int row)
        {
            return getBadge(player, row);
        }

        /// <summary>
        /// Kills of each species needed for hunting badge level + 1.
        /// </summary>
        internal int getBadgeBeast(int level, int species)
        {
            return badgeBeast[Math.Min(level, 3)];
        }

        internal int getBadgeRessource(int player)
        {
            return badgeRessource[Math.Min(badge[player, 1], 3)];
        }

        internal int getBadgeExploration(int player)
        {
            return badgeExploration[Math.Min(badge[player, 2], 3)];
        }

        internal int getBadgeFight(int player)
        {
            return badgeFight[Math.Min(badge[player, 3], 3)];
        }

        /// <summary>
        /// Stars as the life bar shows them: one per 5 power above 30, from 35.
        /// </summary>
        internal int getStar(int player)
        {
            int power = perso.getPower(player);
            if (power < 35)
                return 0;
            return (power - 30) / 5;
        }

        internal int getNextStar(int player)
        {
            return badgeStar[Math.Min(getBadge(player, 4), 3)];
        }

        #endregion

        #region Mises à jour

        internal void update()
        {
            perso.update();
            ia.launch();
            bullet.update();
            map.update();
        }

        /// <summary>
        /// Slow step: towns and life, then the four victories of the pause page.
        /// </summary>
        internal void updateLow()
        {
            town.updateLow();
            perso.updateLow();
            // The minimap is drawn again from what the players have seen.
            minimapDone = false;
            int n = world.X + 2;
            // A kind of wild beast with fewer than n x n alive gets one more.
            int[] beasts = new int[4];
            for (int i = 0; i < perso.getNb(); i++)
                if (perso.isAlive(i) && perso.getType(i) >= 16)
                    beasts[perso.getType(i) % 4]++;
            for (int kind = 0; kind < 4; kind++)
                if (kind != 2 && beasts[kind] < n * n)
                    addBeast(kind);
            for (int p = 0; p < 4; p++)
            {
                if (playing[p])
                {
                    int camp = perso.getCamp(p);
                    if (town.getAlliedTownNb(camp) >= n * n * 3 / 4)
                        texte.addVictory(p, 0);
                    if (town.getMaxedTownNb(camp) >= n)
                        texte.addVictory(p, 1);
                    if (town.getScarNb(camp) == 0 && texte.getKilledBeast(p, 3) >= n * n)
                        texte.addVictory(p, 2);
                    if (town.getEnnemyTownNb(camp) == 0)
                        texte.addVictory(p, 3);
                }
            }
        }

        #endregion
    }
}
