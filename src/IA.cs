/*
 * Drives the non-player characters on each call. launch walks every living character and checks it
 * for being stuck. It then runs a step that either searches a target, walks toward it or acts at
 * it. Slots 0 to 3 are handled here only while D.isPlaying reports false for them. Each character
 * owns a square grid of step values centred on itself, which the search code fills and
 * setDirection reads to choose the next cell. One candidate list is shared by every search, and
 * the stuck counters keep the last seen position of each character between calls.
 */
using Diplomatie;
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    partial class IA
    {
        Game1 G = null;
        Data D = null;

        //chemin que va emprunter le perso
        int persoNb;
        /// <summary>
        /// path[perso, x, y] holds a step value for each cell of a (2 * sight + 1) wide square
        /// centred on the character, so (sight, sight) is the character's own cell; -1 marks a cell
        /// not reached yet.
        /// </summary>
        int[,,] path;
        /// <summary>
        /// distList, posList and valList are parallel arrays forming a single candidate list shared
        /// by all characters; each search clears it first, so two searches must not run
        /// interleaved.
        /// </summary>
        int[] distList;
        Point[] posList;
        int[] valList;
        /// <summary>
        /// persoPos and persoCompt store, per character, the position last seen by checkLostPNJ and
        /// how many consecutive calls it has stayed there.
        /// </summary>
        Point[] persoPos;
        int[] persoCompt;

        // taille de la liste d'objectif
        int listSize = 0;
        /// <summary>
        /// Capacity of the shared candidate list; listSize counts slots up to the highest used one,
        /// freed slots below it included.
        /// </summary>
        int listmax = 1000;

        // taille de lche de l'IA
        int sight = 10;

        // constructeur
        public IA(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;

            persoNb = D.getPerso().getPersoNb();
            // Field initialisers run before this body, so sight is already 10 and each grid is 21
            // by 21.
            path = new int[persoNb, 2 * sight + 1, 2 * sight + 1];

            for (int i = 0; i < persoNb; i++)
            {
                // resetPath only touches path, so it can run before the list arrays below are
                // allocated.
                resetPath(i);
            }

           distList = new int[listmax];
            posList = new Point[listmax];
            valList = new int[listmax];
            persoPos = new Point[persoNb];
            persoCompt = new int[persoNb];
        }

        // reset the path
        public void reset()
        {
            for (int i = 0; i < persoNb; i++)
            {
                resetPath(i);
            }
        }

        // reset the path
        public void resetPath(int perso)
        {
            for (int x = 0; x < 2 * sight + 1; x++)
            {
                for (int y = 0; y < 2 * sight + 1; y++)
                {
                    // -1 is the unreached value tested by setPath, setDirection and launch(int); a
                    // centre left at -1 makes launch(int) search again.
                    path[perso, x, y] = -1;
                }
            }
        }

        public void launch()
        {
            for (int i = 0; i < persoNb; i++)
            {
                if (D.getPerso().isAlive(i))
                {
                    if (i >= 4 || !D.isPlaying(i))
                    {
                        checkLostPNJ(i);
                        launch(i);

                        int type = D.getPerso().getType(i);
                        // Example: types 16, 18 and 19 run eaterIA, while 17 and 21 do not,
                        // because their remainder by 4 is 1.
                        if (type >= 16 && type % 4 != 1)
                        {
                            eaterIA(i);
                        }
                    }
                }
            }
        }

        private void checkLostPNJ(int numP)
        {
            int camp = D.getPerso().getCamp(numP);
            int type = D.getPerso().getType(numP);

            // Only characters of camps 0 to 7 are watched for being stuck; camp -1 and camps 8 and
            // above are skipped.
            if (camp != -1 && camp < 8)
            {
                if (persoPos[numP] == D.getPerso().getPos(numP))
                {
                    persoCompt[numP]++;
                }
                else
                {
                    persoCompt[numP] = 0;
                    persoPos[numP] = D.getPerso().getPos(numP);
                }

                // The test is an equality, so it fires on exactly the thousandth consecutive call
                // without movement; only types below 5 are respawned, after their grid and
                // objective are cleared so the next search starts fresh.
                if (persoCompt[numP] == 1000 && type < 5)
                {
                    resetPath(numP);
                    D.getPerso().setObjectif(numP, new Point(-1, -1));
                    D.reSpawn(numP);
                }
            }
        }

        private void eaterIA(int numP)
        {
            bool anim = false;
            // Next(100) returns 0 to 99, so the block below runs with a chance of one in a hundred
            // per call.
            int random = D.getRandom().Next(100);

            // every 100 boucles
            if (random == 0)
            {
                anim = D.getRessource(numP, 1);

                // if no food in current case
                if (anim == false)
                {
                    anim = D.getRessource(numP, 2);
                }

                int type = D.getPerso().getType(numP);
                // Only types divisible by 4, such as 16 or 20, add to their carry after eating.
                if (anim && type % 4 == 0)
                {
                    D.getPerso().addCarry(numP);
                }
            }
        }

        /// <summary>
        /// A grid whose centre is still -1 holds no route, so a new search runs first; the
        /// objective read afterwards then selects the phase: a positive X means stepping toward the
        /// next cell, and exactly -48 triggers doAction.
        /// </summary>
        private void launch(int perso)
        {
            // cherche le chemin le plus cours pour l'objectif
            if (path[perso, sight, sight] == -1)
            {
                searchObjectif(perso);
            }

            Point obj = D.getPerso().getObjectif(perso);
            // va vers l'objectif
            if (obj.X > 0)
            {
                gotoObjectif(perso);
            }

            // effectue l'action a la destination
            if (obj.X == -48)
            {
                doAction(perso);
            }
        }

        /// <summary>
        /// Chooses a step from the centre cell to a neighbour whose value is exactly one less, at
        /// random among the matches. try1 is a random rank among the nb allowed directions and try2
        /// counts the allowed directions met. Example: if directions 1 and 3 qualify and try1 is 1,
        /// direction 3 is chosen. The map cell of the chosen neighbour becomes the objective; with
        /// no match the objective becomes (-1, -1).
        /// </summary>
        private void setDirection(int perso)
        {
            bool[] allowed = new bool[4];
            int nb = 0;

            int val = path[perso, sight, sight];

            for (int dirPerso = 0; dirPerso < 4; dirPerso++)
            {
                int dirMap = D.dirPersoToDirMap(dirPerso);
                // Neighbours are taken in grid coordinates around the centre (sight, sight), not
                // in map coordinates.
                Point p2 = D.getMap().getAbsoluteVoisin(new Point(sight, sight), dirMap, sight);

                if (path[perso, p2.X, p2.Y] == (val - 1))
                {
                    allowed[dirPerso] = true;
                    nb++;
                }
            }

            if (nb != 0)
            {
                int try1 = D.getRandom().Next(nb);
                int try2 = 0;

                for (int i = 0; i < 4; i++)
                {
                    if (allowed[i])
                    {
                        if (try1 == try2)
                        {
                            D.getPerso().setDirection(perso, i);

                            int dirMap = D.dirPersoToDirMap(i);
                            Point pCase = D.getPerso().getCasePos(perso);
                            Point p2 = D.getMap().getVoisin(pCase, dirMap);
                            D.getPerso().setObjectif(perso, p2);
                        }

                        try2++;
                    }
                }
            }
            else
            {
                D.getPerso().setObjectif(perso, new Point(-1, -1));
            }
        }
    }
}
