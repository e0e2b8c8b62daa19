/*
 * Keeps every character's state in parallel arrays of 1000 slots, where the slot index is the
 * character's id throughout the game. A slot is alive while its HP is above 0, and freed slots
 * below persoNb are reused by addPerso through searchFreePerso. update runs once per tick to count
 * down attack waits, damage popups, messages and status effects. updateLow applies periodic life
 * loss or regeneration. Positions are kept both in pixels and as map cells, and move/doMove
 * convert between them through G.caseSize. Stat gains from fighting go through addSTR, addDEX and
 * addDEF, which also raise stat messages and report XP.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Diplomatie
{ //Manipulation des personnages - Stockage des information en mémoire
    class Personnage //Classe qui gêre la gestion des personnages
    {
        private Game1 G; private Data D;
        private PersoInfo PInf;
        /// <summary>
        /// Capacity of every array; getPersoNb returns this, not the live count.
        /// </summary>
        int max = 1000; //Nombre maximum de personnages

        private float[] STR; //Statistiques du personnage
        private float[] DEX;
        private float[] DEF;
        private int[] type; //Type du personnages
        private int[] dir; //Directions du personnages
        private int[] camp; //Camp de chaque personnages
        private int[] head; //Numéro du sprite de la tête
        private int[] town;//numéro de la ville lui appartenant
        /// <summary>
        /// Count of slots in use, including dead ones below it. It starts at 4 because slots 0 to 3
        /// take their heads from D.head in addPerso.
        /// </summary>
        int persoNb = 4; //Nb de joueur actif dans la partie
        private float[] HP; //point de vie du personnages
        private Point[] casePos; //Position du personnage dans le tableau de jeu
        private Point[] objectif; //Case à atteindre si besoin
        private Point[] special; //état spécial

        private Vector2[] pos; //Position des personnages dans battle
        /// <summary>
        /// Per character, 3 entries indexed as described in getTypeAttack.
        /// </summary>
        private int[,] typeAttack;
        /// <summary>
        /// Per character, 3 countdowns decreased in update; setWait sets them.
        /// </summary>
        private float[,] wait; //Temps avant de pouvoir attaquer/bouger sort, ...
        /// <summary>
        /// 8 popup slots per character: X is the amount, Y the remaining lifetime, and -1 means
        /// unused.
        /// </summary>
        private Point[,] degats;
        /// <summary>
        /// X is a message code (0 STR, 1 DEX, 3 DEF) and Y its lifetime, counting down from 60.
        /// </summary>
        private Point[] message;

        /// <summary>
        /// -1 means carrying nothing; otherwise a counter raised by addCarry.
        /// </summary>
        private int[] carry;

        private int[] objectifTown;

        private bool[] moving;

        public Personnage(Game1 G, Data D) //Constructeur
        {
            this.G = G; this.D = D;
            this.PInf = new PersoInfo();
            reset();
        }

        internal void reset()
        { //Remise à zero
            // Reallocates every array, so all stats, positions and timers go back to zero before
            // init sets the -1 sentinels.
            STR = new float[max]; DEX = new float[max]; DEF = new float[max]; HP = new float[max];
            type = new int[max]; dir = new int[max]; camp = new int[max]; head = new int[max];
            town = new int[max]; moving = new bool[max];
            pos = new Vector2[max]; casePos = new Point[max]; objectif = new Point[max]; special = new Point[max];

            degats = new Point[max, 8]; message = new Point[max]; carry = new int[max]; objectifTown = new int[max];
            typeAttack = new int[max,3]; wait = new float[max,3];
            for (int i = 0; i < max; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    degats[i, j] = new Point(-1, -1);
                }
            }
            // init sets HP to -1, so every slot starts dead and free.
            init();
        }
        internal void init()
        { //Valeurs initiale des variables
            persoNb = 4;
            for (int i = 0; i < max; i++)
            { //Initialisation des tableaux
                objectifTown[i] = -1;
                objectif[i] = new Point(-1, -1); special[i] = new Point(-1, 0);
                carry[i] = -1;
                type[i] = -1;
                HP[i] = -1;
            }
        }
        /// <summary>
        /// Clears one slot before it is reused, but leaves stats, town and position in place;
        /// callers overwrite these afterwards.
        /// </summary>
        internal void reset(int num)
        {
            message[num] = new Point(-1, -1); objectif[num] = new Point(-1, -1); special[num] = new Point(-1, 0);
            carry[num] = -1;
            type[num] = -1;
            HP[num] = -1;
            objectifTown[num] = -1;
            for (int i = 0; i < 8; i++)
            {
                degats[num, i] = new Point(-1, -1);
            }
            // Clears the slot's pathfinding state so that a new occupant does not follow its
            // predecessor's path.
            D.getIA().resetPath(num); //Remise à zero impératif
        }
        internal void update()
        {
            // Only slots below persoNb are ticked, and nothing is ticked while the game is in a
            // menu.
            for (int i = 0; i < persoNb; i++)
            {
                if (isAlive(i) && !G.inMenu)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        // Waits fall by the sum of the three stats divided by 30 each tick; with
                        // stats 10/10/10 a wait of 30 clears in 30 ticks. Special effect 1 makes
                        // this four times slower.
                        float vit = ((STR[i] + DEX[i] + DEF[i]) / 30f);
                        if (special[i].X == 1) { vit /= 4; }
                        if (wait[i, j] >= 0) { wait[i, j] -= vit; }
                    }

                    for (int j = 0; j < 8; j++)
                    {
                        if (degats[i, j].Y >= 0) { degats[i, j].Y--; }
                    }

                    if (message[i].Y >= 0) { message[i].Y--; }

                    // Deletes a character whose HP has already reached zero, for example one set
                    // through setLife.
                    if (HP[i] <= 0) { D.deletePerso(i); }

                    // Once the effect's timer reaches 0, X goes back to -1 so setSpecial can apply
                    // a new effect.
                    if (special[i].Y > 0) { special[i].Y--; } else { special[i].X = -1; }
                }
            }
        }

        public int getPersoNb() { return max; }

        internal Point getPos(int num)
        {
            return (new Point((int)pos[num].X, (int)pos[num].Y));
        }
        internal Point getCasePos(int num)
        {
            return (casePos[num]);
        }

        public int addPerso(int type, int camp, Point pos, int town)
        { //Createur de perso
            int num = addPerso(type, camp, pos);
            this.town[num] = town;
            // The stats depend on the town's barracks, so they are set again for this town.
            setCarac(num);
            return (num);
        }

        public int addPerso(int type, int camp, Point pos)
        { //Createur de perso
            // Takes the first dead slot below persoNb, or grows persoNb by one.
            int num = searchFreePerso();
            reset(num);

            if (num >= 4)
            {
                head[num] = D.getRandom().Next(37);
            }
            else
            {
                // Slots 0 to 3 take preset heads from D; every other slot gets one of 37 at
                // random.
                head[num] = D.head[num];
            }
            
            dir[num] = D.getRandom().Next(4);

            this.type[num] = type;
            this.camp[num] = camp;

            this.casePos[num].X = pos.X;
            this.casePos[num].Y = pos.Y;
            this.pos[num] = new Vector2();
            // Pixel position is the centre of the cell; with 32-pixel cells, cell (3,2) becomes
            // (112,80).
            this.pos[num].X = pos.X * G.caseSize.X + (G.caseSize.X / 2);
            this.pos[num].Y = pos.Y * G.caseSize.Y + (G.caseSize.Y / 2);

            // Fills stats and attacks from the type, using whatever town the slot already holds,
            // and sets HP to full.
            setCarac(num);

            return (num);
        }
        
        /// <summary>
        /// Fills a given slot rather than searching for one. Stats are not recomputed, so HP
        /// becomes the square of the DEF already stored in that slot.
        /// </summary>
        internal void setPerso(int type, int camp, Point pos, int town, int num)
        { //Setter de perso
            
            reset(num);

            head[num] = D.getRandom().Next(37);

            dir[num] = D.getRandom().Next(4);

            this.type[num] = type;
            this.camp[num] = camp;

            this.casePos[num].X = pos.X;
            this.casePos[num].Y = pos.Y;
            this.pos[num] = new Vector2();
            this.pos[num].X = pos.X * G.caseSize.X + (G.caseSize.X / 2);
            this.pos[num].Y = pos.Y * G.caseSize.Y + (G.caseSize.Y / 2);

            this.town[num] = town;

            typeAttack[num, 0] = PInf.getTypeAtt(type, 0);
            typeAttack[num, 1] = PInf.getTypeAtt(type, 1);
            typeAttack[num, 2] = PInf.getTypeAtt(type, 2);

            HP[num] = getMaxLife(num);
        }

        private int searchFreePerso()
        {
            // Dead slots are found by HP, so a slot freed by delete is reused before the count
            // grows.
            for (int i = 0; i < persoNb; i++)
            {
                if (!isAlive(i))
                {
                    return (i);
                }
            }
            persoNb++;
            return (persoNb - 1);
        }

        public void setCarac(int num)
        {
            int townNum = town[num];
            int persoType = type[num];

            // Town -1 skips the barracks lookup. Type 5 uses the stats and attacks of type 6 or 7
            // when its town has 1 or 2 barracks, but type[] keeps 5.
            if (townNum != -1) //Si ce n'est pas un ouvrier
            {
                int barrackNb = D.getTown().getBarrackNb(townNum);

                if (persoType == 5)
                {
                    if (barrackNb == 1) { persoType = 6; }
                    if (barrackNb == 2) { persoType = 7; }
                }
            }

            STR[num] = PInf.getSTR(persoType); DEX[num] = PInf.getDEX(persoType); DEF[num] = PInf.getDEF(persoType);
            
            typeAttack[num, 0] = PInf.getTypeAtt(persoType, 0);
            typeAttack[num, 1] = PInf.getTypeAtt(persoType, 1);
            typeAttack[num, 2] = PInf.getTypeAtt(persoType, 2);

            // Life starts full, at DEF squared.
            HP[num] = getMaxLife(num);
        }

        public Point move(int num, Point dec)
        {//Déplace les persos
            //retourn la case liée
            //si le perso n'a pas bougé prendre new Point(-1,-1)

            if (special[num].X == 0 ) //Phobwi
            {
                dec.X = -dec.X;
                dec.Y = -dec.Y;
            }

            // Speed in pixels per step is 0.5 + DEX/20; DEX 10 gives 1.0. Effect 2 cuts it to 75%
            // and effect 5 raises it to 150%.
            float vit = 0.5f + DEX[num] / 20;
            if (special[num].X == 2) { vit *= 0.75f; } //Soporifick
            if (special[num].X == 5) { vit *= 1.5f; } //Grenade d'animation
            

            Vector2 posPerso = pos[num]; //Nouvelle position du perso
            posPerso.X += dec.X * vit; posPerso.Y += dec.Y * vit;
            
            Point casePerso = new Point(); //recup la case ou il essai d'aller
            casePerso.X = (int)(posPerso.X / G.caseSize.X);
            casePerso.Y = (int)(posPerso.Y / G.caseSize.Y);
            // The positive check rejects positions between -1 and 0, which integer division would
            // otherwise place in cell 0.
            if (D.getMap().inBorder(casePerso) && posPerso.X > 0 && posPerso.Y > 0)
            {
                if (D.getMap().isFree(casePerso, num))
                { //vérif que la case est accessible pour le perso
                    //bouge le perso en fonction des vit
                    casePerso.X = (int)(posPerso.X / G.caseSize.X);
                    casePerso.Y = (int)(posPerso.Y / G.caseSize.Y);
                    // The snap tolerance is twice the speed, truncated; at speed 1.0 a target
                    // within 2 pixels on both axes is reached.
                    doMove(num, posPerso, casePerso, (int)(vit * 2));
                    return casePerso;
                }
            }
            return new Point(-1, -1); //si aucune possibilité
        } //Fin move

        private void doMove(int num, Vector2 pos2, Point casePos2, int vit)
        { //Applique le move
            // Snaps exactly onto the target pixel when it is within vit on both axes, so a
            // character never oscillates around it.
            if (objectif[num].X <= pos2.X + vit && objectif[num].X >= pos2.X - vit &&
            objectif[num].Y <= pos2.Y + vit && objectif[num].Y >= pos2.Y - vit)
            {
                pos[num] = new Vector2(objectif[num].X, objectif[num].Y);
                // Marks the target as reached. setObjectif converts (-2,-1) like any cell, so this
                // value differs from the (-1,-1) used for no target.
                setObjectif(num, new Point(-2, -1));
            }
            else
            {
                pos[num] = new Vector2(pos2.X, pos2.Y);
            }
            casePos[num] = casePos2;
            
        } //Fin doMove

        internal int getNb()
        {
            return (persoNb); //Nb de personnage
        }

        internal int getCamp(int persoNum)
        {
            return (camp[persoNum]); //Camp du perso
        }

        internal void delete(int num)
        {
            // An HP of -1 makes the slot free for searchFreePerso.
            pos[num] = Vector2.Zero;
            HP[num] = -1; //Mort
        } //fin delete

        internal float getLife(int persoNum)
        {
            return (HP[persoNum]);
        } //Fin getLife

        internal void setLife(int persoNum, int life)
        {
            HP[persoNum] = life;
        }

        internal int getMaxLife(int persoNum)
        {
            // Maximum life is DEF squared; DEF 10 gives 100.
            return ((int) (DEF[persoNum] * DEF[persoNum]));
        } //Fin getMaxLife

        internal int getType(int persoNum)
        {
            return (type[persoNum]);
        }

        internal Point getObjectif(int num)
        {
            return (objectif[num]);
        }
        internal void setObjectif(int num, Point obj)
        {
            // Stores the target as the pixel centre of the given cell; an X of -1 clears it
            // instead.
            if (obj.X != -1)
            {
                objectif[num].X = (obj.X * G.caseSize.X + (G.caseSize.X / 2));
                objectif[num].Y = (obj.Y * G.caseSize.Y + (G.caseSize.Y / 2));
            }
            else
            {
                objectif[num].X = -1;
                objectif[num].Y = -1;
            }
        }
        internal void resetObjectif(int num)
        {
            objectif[num] = new Point(-1, -1);
        }

        internal bool isAlive(int num)
        {
            if (HP[num] > 0)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        internal int getDirection(int num)
        {
            return (dir[num]);
        }
        internal void setDirection(int num, Point dec)
        {
            // Horizontal movement takes priority over vertical. A zero offset keeps the current
            // direction. Codes are 0 down, 1 left, 2 right, 3 up.
            if (dec.X < 0) { dir[num] = 1; }
            else { if (dec.X > 0) { dir[num] = 2; } else
                { if (dec.Y < 0) { dir[num] = 3; } else { if (dec.Y > 0) {dir[num] = 0;} } } }
        }
        internal void setDirection(int num, int dec)
        {
            dir[num] = dec;
        }

        //Getter pour les characteristique des persos
        internal int getSTR(int num)
        {
            return ((int)STR[num]);
        }
        internal int getDEX(int num)
        {
            return ((int)DEX[num]);
        }
        internal int getDEF(int num)
        {
            return ((int)DEF[num]);
        }

        internal void setPos(int num, Point pos)
        {
            this.casePos[num].X = pos.X;
            this.casePos[num].Y = pos.Y;
            this.pos[num] = new Vector2();
            this.pos[num].X = pos.X * G.caseSize.X + (G.caseSize.X / 2);
            this.pos[num].Y = pos.Y * G.caseSize.Y + (G.caseSize.Y / 2);
        }

        internal float getWait(int num, int but)
        {
            return (wait[num, but]);
        }
        internal bool attacked(int num, int val)
        { //Le perso se fait attaquer Renvoie si il est mort
            bool dead = false;
            // Effect 6 makes the character ignore every hit, including negative values.
            if (special[num].X != 6)
            { //si il n'est pas victime de la bête du berseker
                if (val > 0)
                {
                    // Only positive damage trains DEF, and it does so before HP is reduced, so a
                    // lethal hit still counts.
                    addDEF(num); //Exp
                }
                // A negative value heals, with no cap here; updateLow clamps life later.
                HP[num] -= val; //vie
                addDegats(num, val);

                if (HP[num] <= 0)
                {
                    // Returns true only when this hit brings HP to 0 or below.
                    dead = true;
                    D.deletePerso(num);
                }
            }
            return (dead);
        }

        private void addDegats(int num, int val)
        {
            bool stop = false;
            for (int i = 0; i < 8; i++)
            {
                // A slot whose lifetime has reached 0 counts as free as well, and only the first
                // free slot is filled.
                if (degats[num, i].Y <= 0 && !stop)
                {
                    degats[num, i].X = val;
                    degats[num,i].Y = 30;
                    stop = true;
                }                
            }
            // When all 8 popups are active, slot 0 is overwritten.
            if (!stop)
            {
                degats[num, 0].X = val;
                degats[num, 0].Y = 30;
            } //Si les 8 tiles sont pleines
        }

        internal void restoreLife(int num)
        {
            HP[num] = getMaxLife(num);
        }
        internal void setWait(int num, int but, int val)
        {
            wait[num, but] = val;
        }

        internal void updateLow()
        {
            // Unlike update, this walks all slots and runs even in menus.
            for (int i = 0; i < max; i++)
            {
                if (isAlive(i))
                {
                    // By default each call removes 1 HP. Effect 7 gives +2 instead and effect 4
                    // gives -4. Unit subtype 2 is exempt from every change but is still clamped.
                    float val = -1;
                    if (special[i].X == 7) { val = 2; }
                    if (special[i].X == 4) { val = -4; }
                    if (type[i] < 16 || (type[i] - 16) % 4 != 2)
                    { //Si ce n'est pas un homo cooker
                        HP[i] += val;
                    }
                    if (HP[i] > getMaxLife(i)) { HP[i] = getMaxLife(i); }
                    if (HP[i] <= 0) { D.deletePerso(i); }
                }
            }
        }

        public void setType(int num, int val)
        {
            type[num] = val;
        }

        internal int getPower(int num)
        {
            // Each stat is truncated before summing, so fractional experience gains do not count
            // until they reach a whole point.
            return ((int)STR[num] + (int)DEX[num] + (int)DEF[num]);
        }

        internal int getHead(int num)
        {
            return head[num];
        }


        public int getTypeAttack(int num, int but)
        {
            //numPerso, numA1 = 0 numA2 = 1 numDef = 2
            return typeAttack[num, but];
        }

        internal Point getDegats(int num, int i)
        {
            return degats[num, i];
        }

        internal Point getMessage(int num)
        {
            return message[num];
        }

        internal void setSpecial(int num, int spec, int time)
        {
            D.getTexte().addSpecial(num);
            // A new effect applies only when none is active; the text notification is sent either
            // way.
            if (special[num].X == -1) { special[num] = new Point(spec, time); }
        }

        internal Point getSpecial(int num)
        {
            return (special[num]);
        }

        internal void addSTR(int num)
        {
            int oldPower = getPower(num);
            // Only the controlled character gains experience, and gains stop once power passes 65.
            if (D.isPlaying(num) && oldPower <= 65)
            {
                int old = (int)STR[num];
                // Gains shrink as the stat grows: at STR 10 each call adds 1/30, so about 30 calls
                // are needed per point.
                STR[num] += ((1f / (3f * STR[num])));
                if ((int)STR[num] > old)
                {
                    // Shows "STR UP" for 60 ticks when the whole value increases.
                    message[num] = new Point(0, 60);
                }
                int newPower = getPower(num);
                D.getTexte().addXP(oldPower, newPower);
            }
        }
        internal void addDEX(int num)
        {
            int oldPower = getPower(num);
            if (D.isPlaying(num) && oldPower <= 65)
            {
                int old = (int)DEX[num];
                DEX[num] += ((1f / (3f * DEX[num])));
                if ((int)DEX[num] > old)
                {
                    message[num] = new Point(1, 60);
                }
                int newPower = getPower(num);
                D.getTexte().addXP(oldPower, newPower);
            }
        }
        private void addDEF(int num)
        {
            int oldPower = getPower(num);
            if (D.isPlaying(num) && oldPower <= 65)
            {
                int old = (int)DEF[num];
                // DEF grows twice as fast as STR or DEX: at DEF 10 each hit adds 1/15. Raising DEF
                // also raises maximum life, but not current HP.
                DEF[num] += ((1f / (1.5f * DEF[num])));
                if ((int)DEF[num] > old)
                {
                    message[num] = new Point(3, 60);
                }
                int newPower = getPower(num);
                D.getTexte().addXP(oldPower, newPower);
            }
        }

        internal int getAttackNb(int num)
        {
            // Units of subtype 0 have one attack and other units two. Player type 0 has three and
            // other player types two.
            if (type[num] >= 16)
            {
                int subType = (type[num] - 16) % 4;
                if (subType == 0)
                { //Melee -> Normal
                    return (1);
                }
                else
                {
                    return (2);
                }
            }
            else
            {
                if (type[num] == 0)
                    return (3);
                else
                    return (2);
            }
        }

        public int getCarry(int num)
        {
            return (carry[num]);
        }
        internal void setCarry(int num, int val)
        {
            carry[num] = val;
        }
        internal void addCarry(int num)
        {
            // Starting from -1, the first call only marks the character as carrying (0). Reaching
            // 5 for types with type%4 0, or 20 for type%4 1, resets the counter and calls
            // D.addBaby.
            carry[num]++;
            if ((carry[num] == 5 && type[num] % 4 == 0) || (carry[num] == 20 && type[num] % 4 == 1))
            {
                carry[num] = 0;
                D.addBaby(num);
            }
        }

        internal int getShootGraph(int num)
        {
            return (PInf.getShootGraph(type[num]));
        }

        internal int getTown(int num)
        {
            return (town[num]);
        }

        internal int getRessource(int num)
        {
            return (PInf.getRessource(type[num]));
        }

        internal int getObjectifTown(int num)
        {
            return (objectifTown[num]);
        }

        internal void setObjectifTown(int num, int val)
        {
            objectifTown[num] = val;
        }
        
        internal void setTown(int num, int val)
        {
            town[num] = val;
        }

        internal void setDEF(int num, int val)
        {
            DEF[num] = val;
            // Setting DEF also refills HP to the new maximum.
            HP[num] = getMaxLife(num);
        }
        internal void setDEX(int num, int val)
        {
            DEX[num] = val;
        }
        internal void setSTR(int num, int val)
        {
            STR[num] = val;
        }

        internal void setMoving(int num, bool val)
        {
            moving[num] = val;
        }

        internal bool isMoving(int num)
        {
            return (moving[num]);
        }
    } //Class Personnage
} //namespace
