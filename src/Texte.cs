/*
 * Loads the localized phrase and dialogue tables for the current language and keeps per-game
 * counters for training, gathering, kills, monster hunts, planting, explored tiles and victories.
 * Game code reports events through the add methods. When a counter reaches a threshold, they call
 * setDialogue, which appends a dialogue id to the shared queue in D.dialogue at most once per id,
 * and they may also award badges through D.setBadge and medals through the save manager. reset
 * reloads both tables, which also clears the once-only flags, and zeroes every counter except
 * visibility, which only resetVisibility clears. Most counters are tied to players through
 * D.isPlaying and the town or camp of each player.
 */
using System;

/*
 * Classe contenant les messages de dialogue.
 * Stocke les evenements de jeux qui nécessitent des messages d'info.
 */

namespace Diplomatie
{
    class Texte
    {
        private Game1 G;
        private Data D;
        private String[] texte;
        private String[,] dialogue;
        private bool[] eventDone;
        private int[] trained;
        /// <summary>
        /// Kills indexed by player, victim camp and victim type, for types below 16; getKill sums
        /// all 128 cells of a player.
        /// </summary>
        private int[, ,] kill;
        /// <summary>
        /// Monster kills indexed by player and type minus 16, so types 16 to 35 fit. The 20 columns
        /// form five rows of four kinds, and a kind k is summed over columns k, k+4, k+8, k+12 and
        /// k+16.
        /// </summary>
        private int[,] monster;
        /// <summary>
        /// Gathering count per resource kind (two kinds), raised once for each playing player whose
        /// town matches.
        /// </summary>
        private int[] gatherT;
        /// <summary>
        /// Gathering count per player slot, which drives the gathering badges.
        /// </summary>
        private int[] gatherP;
        private int[] seed;
        private int[] ground;
        private int seedNb;
        private int monsterNb;
        private int warriorNb;
        private int merchantNb;
        private int maxedNb;
        private int special;
        /// <summary>
        /// Explored tile count; reset leaves it as it is.
        /// </summary>
        private int visibility;
        /// <summary>
        /// Victory counts per kind (seven kinds); index 4 also serves as the done flag of the
        /// combined victory.
        /// </summary>
        private int[] victory;

        /*
         * Constructeur.
         */
        public Texte(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            reset();
        }


        /*
         * Reset le dialogue à chaque nouveau tour.
         */
        internal void reset()
        {
            // Reloading the tables rebuilds eventDone, so every once-only dialogue can be queued
            // again in the new game.
            loadTexte();
            loadDialogue();
            trained = new int[6];
            kill = new int[4, 8, 16];
            gatherT = new int[2];
            gatherP = new int[4];
            seed = new int[2];
            monster = new int[4, 20];
            ground = new int[6];
            victory = new int[7];
            seedNb = 0;
            monsterNb = 0;
            warriorNb = 0;
            merchantNb = 0;
            maxedNb = 0;
            special = 0;
        }


        /*
         * Charge dynamiquement le fichier de textes.
         */
        public void loadTexte()
        {
            OText tParam;
            // The asset name ends with D.langage, so the language must be set before this runs or
            // before reset is called.
            tParam = G.Content.Load<OText>("country/text" + D.langage);
            int nb = tParam.nb;
            texte = new String[nb];
            for (int i = 0; i < nb; i++)
                texte[i] = tParam.text[i];
        }


        /*
         * Charge le fichier de dialogues.
         */
        public void loadDialogue()
        {
            OText tParam;
            tParam = G.Content.Load<OText>("country/Dial" + D.langage);
            // Each dialogue takes seven consecutive strings, of which only the first six are kept.
            // For example, with nb 70 there are ten dialogues and dialogue 2 reads strings 14 to
            // 19. Strings past the last full group of seven are dropped.
            int nb = tParam.nb / 7;
            eventDone = new bool[nb];
            dialogue = new String[nb,6];
            for (int i = 0; i < nb; i++)
                for (int j = 0; j < 6; j++)
                    dialogue[i,j] = tParam.text[i*7+j];
        }


        /*
         * Permet de retourner une phrase en fonction de son numéro.
         */
        public String getTexte(int phrase)
        {
            // Phrase numbers index the table of the current language, so a number past its count
            // throws.
            return texte[phrase];
        }


        /*
         * Permet de retourner un élement d'un dialogue en fonction de son numéro.
         */
        internal string getDialogue(int num, int ligne)
        {
            return dialogue[num,ligne];
        }


        /*
         * Précise que l'event est fait.
         */
        internal void setEventDone(int num, bool val)
        {
            eventDone[num] = val;
        }


        /*
         * Ajoute au statut d'entrainement.
         */
        internal void addPerso(int type, int town)
        {
            for (int numP = 0; numP < 4; numP++)
                if (D.isPlaying(numP))
                {
                    int t = D.getPerso().getTown(numP);
                    if (town == t)
                    {
                        // The count rises once for each playing player from that town, so two
                        // players sharing it add 2 per call. Dialogue 1 or 2 is asked for when the
                        // count first reaches 1.
                        trained[type]++;
                        if (type == 3 && trained[type] == 1)
                            setDialogue(1);
                        if (type == 2 && trained[type] == 1)
                            setDialogue(2);
                    }
                }
        }


        /*
         * Ajoute au statut de rassemblement de ressource.
         */
        internal void addRessource(int town, int ress)
        {
            for (int numP = 0; numP < 4; numP++)
                if (D.isPlaying(numP))
                {
                    int t = D.getPerso().getTown(numP);
                    if (town == t)
                    {
                        gatherT[ress]++;
                        // Checked by equality, so dialogue 3 is asked for only at the step where
                        // resource 0 reaches exactly 25.
                        if (ress == 0 && gatherT[ress] == 25)
                            setDialogue(3);
                    }
                }
        }


        /*
         * Ajoute un element a la file des dialogues.
         * -1équivaut à une fin de dialogue.
         */
        public bool setDialogue(int val)
        {
            // Evènements singuliers et rares.
            if ((G.playerNb == 1 || (val >= 59 && val <= 65)) && (!eventDone[val]))
            {
                // Only single-player games, or dialogues 59 to 65 in any game, get here, and each
                // id only while its eventDone flag is false. Marking it first means a later
                // request for the same id returns false.
                setEventDone(val, true);
                int num = 0;
                // The id goes into the first slot holding -1, so dialogues play in the order they
                // were queued; the scan needs such a free slot in D.dialogue.
                while (D.dialogue[num] != -1)
                    num++;
                D.dialogue[num] = val;
                // Dialogue 7 chains dialogue 13 right after it, subject to the same single-player
                // and once-only checks.
                if (val == 7)
                    setDialogue(13);
                return true;
            }
            return false;
        }


        /*
         * Ajoute à la liste des unités tuées par le joueur.
         */
        internal void addKill(int camp, int type, int numP)
        {
            if (type < 16)
            {
                // Kill counts are per player, camp and type; types 16 and above go to the monster
                // branch instead.
                kill[numP, camp, type]++;

                for (int j = 0; j < 4; j++)
                {
                    if (D.isPlaying(j))
                    {
                        int t = D.getPerso().getCamp(j);
                        // Each playing player gets dialogue 28 if the victim's camp differs from
                        // their own and 29 otherwise, so mixed camps can queue both.
                        if (camp != t)
                            setDialogue(28);
                        else
                            setDialogue(29);

                        // Medaille spéciale.
                        int c = getKill(j);
                        // Badges use the total of player j, not of the killer numP. Tiers are
                        // checked from the top, so 12 kills gives dialogue 44 and badge level 2.
                        // setBadge runs again on every kill, while each dialogue shows only once.
                        if (c >= 50)
                        {
                            setDialogue(46);
                            D.setBadge(j, 3, 4);
                            G.getSaveManager().setMedal(2, 3);
                        }
                        else if (c >= 25)
                        {
                            setDialogue(45);
                            D.setBadge(j, 3, 3);
                        }
                        else if (c >= 10)
                        {
                            setDialogue(44);
                            D.setBadge(j, 3, 2);
                        }
                        else if (c >= 2)
                        {
                            setDialogue(43);
                            D.setBadge(j, 3, 1);
                        }
                        // Fin de médaille.
                    }
                }
            }
            else
            {
                monster[numP, type - 16]++;
                // monsterNb counts the monster kills of all players together. From 5 on, dialogue
                // 4 is asked for on each kill but queues only once.
                monsterNb++;
                if (monsterNb >= 5)
                    setDialogue(4);

                // Traque spéciale.
                int s = 0;
                // type % 4 equals (type - 16) % 4, so t picks the kind column. For type 22 (index
                // 6, kind 2) it sums indices 2, 6, 10, 14 and 18. A sum of 1 means the killer's
                // first of that kind, which asks for dialogue 8.
                int t = type % 4;
                for (int i = 0; i < 5; i++)
                    s += monster[numP, t + i * 4];

                if (s == 1)
                    setDialogue(6 + t);

                // Medal row 0 takes types 18, 22, 26, 30 and 34, and row 1 takes types 19, 23, 27,
                // 31 and 35, one per row of the monster table.
                if (type == 18)
                    G.getSaveManager().setMedal(0, 0);
                if (type == 22)
                    G.getSaveManager().setMedal(0, 1);
                if (type == 26)
                    G.getSaveManager().setMedal(0, 2);
                if (type == 30)
                    G.getSaveManager().setMedal(0, 3);
                if (type == 34)
                    G.getSaveManager().setMedal(0, 4);
                if (type == 19)
                    G.getSaveManager().setMedal(1, 0);
                if (type == 23)
                    G.getSaveManager().setMedal(1, 1);
                if (type == 27)
                    G.getSaveManager().setMedal(1, 2);
                if (type == 31)
                    G.getSaveManager().setMedal(1, 3);
                if (type == 35)
                    G.getSaveManager().setMedal(1, 4);

                // sb holds the killer's total for each of the four kinds.
                int[] sb = new int[4];
                for (int j = 0; j < 4; j++)
                    for (int i = 0; i < 5; i++)
                        sb[j] += monster[numP, j + i * 4];

                bool done = false;
                // Tiers are tried from 3 down to 0, and only the highest one whose four thresholds
                // from D.getBadgeBeast are all met applies, giving dialogue 31 + i and badge level
                // i + 1. Tier 3 also grants a medal.
                for (int i = 3; i >= 0; i--)
                    if (!done && sb[0] >= D.getBadgeBeast(i, 0) && sb[1] >= D.getBadgeBeast(i, 1) && sb[2] >= D.getBadgeBeast(i, 2) && sb[3] >= D.getBadgeBeast(i, 3))
                    {
                        setDialogue(31 + i);
                        done = true;
                        D.setBadge(numP, 0, i + 1);
                        if (i == 3)
                            G.getSaveManager().setMedal(2, 0);
                    }
            }
        }


        /*
         * Ajoute au nombre de graines plantées.
         */
        internal void addPlant(int ress)
        {
            seed[ress]++;
            seedNb++;
            // Checked by equality, so dialogue 5 is asked for only on the tenth seed, counting
            // both seed kinds.
            if (seedNb == 10)
                setDialogue(5);
        }


        /*
         * Ajoute à la liste des tuiles visitées par le joueur.
         */
        internal void addGround(int type)
        {
            // Type 6 is counted with type 5 and type 7 is skipped, which keeps types 0 to 7 inside
            // the six-slot array; other values throw.
            if (type == 6)
                type = 5;
            if (type != 7)
                ground[type]++;
        }


        /*
         *  Gère le nombre total de tuiles visibles.
         */
        internal void addVisibility()
        {
            visibility++;

            // Thresholds are checked by equality against integer fractions of the map area; with a
            // 100 by 100 map they are 500, 2500, 5000, 7500 and 9500 tiles. Because the count
            // rises by one, each is met once per game. The 5% dialogue also needs a world X other
            // than 0.
            if (visibility == G.mapSize.X * G.mapSize.Y / 20 && D.getWorld().X != 0)
                setDialogue(18);

            if (visibility == G.mapSize.X * G.mapSize.Y / 4)
            {
                // Each exploration tier gives every playing player the next level in badge
                // category 2, and the 95% tier also grants a medal.
                setDialogue(39);
                for (int i = 0; i < 4; i++)
                    if (D.isPlaying(i))
                        D.setBadge(i, 2, 1);
            }

            if (visibility == G.mapSize.X * G.mapSize.Y / 2)
            {
                setDialogue(40);
                for (int i = 0; i < 4; i++)
                    if (D.isPlaying(i))
                        D.setBadge(i, 2, 2);
            }

            if (visibility == G.mapSize.X * G.mapSize.Y * 3 / 4)
            {
                setDialogue(41);
                for (int i = 0; i < 4; i++)
                    if (D.isPlaying(i))
                        D.setBadge(i, 2, 3);
            }

            if (visibility == G.mapSize.X * G.mapSize.Y * 19 / 20)
            {
                setDialogue(42);
                for (int i = 0; i < 4; i++)
                    if (D.isPlaying(i))
                        D.setBadge(i, 2, 4);
                G.getSaveManager().setMedal(2, 2);
            }
        }



        /*
         * Ajoute à l'xp des persos.
         */
        internal void addXP(int power, int power2)
        {
            // Fires when power is 4 modulo 5 and power2 is a multiple of 5. For example, power 9
            // with power2 10 asks for dialogue 19, and power 64 with power2 65 asks for dialogue
            // 20.
            if (power % 5 == 4 && power2 % 5 == 0)
            {
                if (power2 == 65)
                    setDialogue(20);
                else
                    setDialogue(19);
            }
        }


        /*
         * Signale une reconstruction aux joueurs du même camp.
         */
        internal void rebuild(int numP)
        {
            // Dialogue 22 is asked for if any playing player shares the camp of numP, numP
            // included when it is playing.
            int nCamp = D.getPerso().getCamp(numP);
            for (int j = 0; j < 4; j++)
                if (D.isPlaying(j))
                {
                    int c = D.getPerso().getCamp(j);
                    if (nCamp == c)
                        setDialogue(22);
                }
        }


        /*
         * Rajoutez un mur à une ville.
         */
        internal void addMaxedTown(int town)
        {
            // The wall is set whatever the towns of the players are; only the dialogue depends on
            // them.
            D.getTown().setWall(town, true);

            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (town == t)
                    {
                        // The count rises once per matching player, and dialogue 56 is asked for
                        // only when it becomes 1.
                        maxedNb++;
                        if (maxedNb == 1)
                            D.getTexte().setDialogue(56);
                    }
                }
        }


        /*
         * Détruisez une ville.
         */
        internal void addDestroy(int camp)
        {
            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int c = D.getPerso().getCamp(numJ);
                    // Players in the camp passed in get dialogue 27, and the others get 26.
                    if (camp == c)
                        D.getTexte().setDialogue(27);
                    else
                        D.getTexte().setDialogue(26);
                }
        }


        /*
         * Construisez une ferme.
         */
        internal void addFarm(int town)
        {
            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (town == t)
                        setDialogue(55);
                }
        }


        /*
         * Construisez un marché.
         */
        internal void addMarket(int town)
        {
            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (town == t)
                        setDialogue(24);
                }
        }


        /*
         * Construisez une caserne.
         */
        internal void addBarrack(int town)
        {
            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (town == t)
                        setDialogue(25);
                }
        }


        /*
         * Construisez un marchand.
         */
        internal void addMerchant(int perso)
        {
            // The town is that of the character given by perso, and it is compared with the town
            // of each playing player.
            int town = D.getPerso().getTown(perso);

            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (t == town)
                        merchantNb++;
                    if (merchantNb == 1)
                        setDialogue(57);
                }
        }


        /*
         * Construisez un guerrier.
         */
        internal void addWarrior(int perso)
        {
            int town = D.getPerso().getTown(perso);

            for (int numJ = 0; numJ < 4; numJ++)
                if (D.isPlaying(numJ))
                {
                    int t = D.getPerso().getTown(numJ);
                    if (t == town)
                    {
                        // Like the other counters, this rises once per matching player per call,
                        // and dialogue 58 is tied to the first step.
                        warriorNb++;
                        if (warriorNb == 1)
                            setDialogue(58);
                    }
                }
        }


        /*
         * Utilisation spécifique de setKilledBeast lors de la synchro.
         */
        internal void setKilledBeast(int numP, int type, int val)
        {
            // Writes one table cell directly, without the hunt dialogues, badges and medals that
            // addKill triggers.
            monster[numP, type] = val;
        }


        /*
         * Permet d'obtenir le nombre de chasse spécial.
         */
        internal int getKilledBeast(int numP, int type)
        {
            int s = 0;
            // type is a kind from 0 to 3; the five summed cells are the column of that kind across
            // the monster table.
            for (int i = 0; i < 5; i++)
                s += monster[numP, type + i * 4];
            return s;
        }



        /*
         * Solution pour victoire partagée. Temporaire.
         */
        internal void addVictory(int player, int val)
        {
            // val indexes seven slots, so it must be 0 to 6. The first win of a kind pauses the
            // game, opens the menu and asks for dialogue 59 + val. It also shows menu page 7 to
            // the reporting player if playing, and for val below 5 grants medal (3, val).
            victory[val]++;
            if (victory[val] == 1)
            {
                G.pause = true;
                G.inMenu = true;
                setDialogue(59 + val);
                if (D.isPlaying(player))
                    G.getMenu().setPage(player, 7);
                if (val < 5)
                    G.getSaveManager().setMedal(3, val);
            }
            // Once kinds 0 to 3 each have a win, the combined victory fires once, using victory[4]
            // as its done flag. A direct win of kind 4 also sets that flag and maps to the same
            // dialogue 63.
            if (victory[0] > 0 && victory[1] > 0 && victory[2] > 0 && victory[3] > 0 && victory[4] == 0)
            {
                victory[4]++;
                G.pause = true;
                G.inMenu = true;
                if (D.isPlaying(player))
                    G.getMenu().setPage(player, 7);
                setDialogue(63);
                G.getSaveManager().setMedal(3, 4);
            }
        }


        /*
         * Retourne le nombre de ressources rassemblées par le joueur.
         */
        internal int getGathered(int numP)
        {
            return gatherP[numP];
        }


        /*
         * Assigne le nombre de ressources rassemblées par le joueur.
         */
        internal void setGathered(int numP, int val)
        {
            gatherP[numP] = val;
        }


        /*
         * Ajoute au nombre de ressources rassemblées par le joueur.
         */
        internal void addGatherP(int numP)
        {
            gatherP[numP]++;

            // Tiers are checked from the top, so the level in badge category 1 matches the highest
            // reached: 20 gives 1, 100 gives 2, 500 gives 3, and 1000 gives 4 plus a medal.
            // setBadge repeats on every later call.
            if (gatherP[numP] >= 1000)
            {
                setDialogue(38);
                D.setBadge(numP, 1, 4);
                G.getSaveManager().setMedal(2, 1);
            }
            else if (gatherP[numP] >= 500)
            {
                setDialogue(37);
                D.setBadge(numP, 1, 3);
            }
            else if (gatherP[numP] >= 100)
            {
                setDialogue(36);
                D.setBadge(numP, 1, 2);
            }
            else if (gatherP[numP] >= 20)
            {
                setDialogue(35);
                D.setBadge(numP, 1, 1);
            }
        }


        /*
         * Retourne le nombre de tuiles visibles.
         */
        internal int getVisibility()
        {
            return visibility;
        }


        /*
         * Retourne le ratio d'exploration sur 100 %
         */
        internal int getExploration()
        {
            // Scaled to hundredths of a percent: 2500 visible tiles on a 100 by 100 map gives
            // 2500, i.e. 25.00 %.
            int nb = visibility * 10000 / (G.mapSize.X * G.mapSize.Y);
            return nb;
        }


        /*
         * Retourne le nombre d'unités tuées par le joueur.
         */
        internal int getKill(int numP)
        {
            int nb = 0;
            // Sums all 8 camps and 16 types for the player.
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < 16; j++)
                    nb += kill[numP, i, j];
            return nb;
        }


        /*
         * Assigne le nombre d'unités tuées par le joueur.
         */
        internal void setKill(int numP, int val)
        {
            // The whole value goes into one cell, so getKill returns it only while the other cells
            // of that player are zero.
            kill[numP, 0, 0] = val;
        }


        /*
         * Ajoute au statut de hunting special.
         */
        internal void addSpecial(int num)
        {
            if (D.isPlaying(num))
            {
                // special is shared by all players and counts only calls for playing slots;
                // dialogue 12 is asked for on the first.
                special++;
                if (special == 1)
                    setDialogue(12);
            }
        }


        /*
         * Remet à zéro le nombre de tuiles visibles.
         */
        internal void resetVisibility()
        {
            visibility = 0;
        }


        /*
         * Permet de savoir si l'évènement a déjà eu lieu.
         */
        internal bool isEventDone(int num)
        {
            return eventDone[num];
        }
    }
}
