/*
 * Keeps a pool of up to 1000 projectiles as parallel arrays indexed by slot. A slot is live while
 * its PV counter is above zero. addBullet fills a slot. Each update counts every live slot down,
 * moves it by pas in one of eight directions and tests the map cell it lands in. A hit on a living
 * character of another camp applies the bullet's special effect and damage, then ends the bullet.
 * Callers read slots through the getters, walking indices below getNB and checking isAlive.
 */
using System;
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    class Bullet
    {
        private Game1 G;
        private Data D;
        /// <summary>
        /// Number of slots in use since the last reset. Slots below it may be dead and waiting for
        /// reuse. Only addBullet raises it, and only reset lowers it.
        /// </summary>
        private int bulletNb;
        private int bulletMax = 1000;

        /// <summary>
        /// Parallel per-slot arrays: pixel position, shooter index, damage, sprite type, direction
        /// code, remaining updates, special effect and that effect's duration.
        /// </summary>
        private Vector2[] pos;
        private int[] perso;
        private int[] att;
        private int[] type;
        private int[] dir;
        private int[] PV;
        private int[] special;
        private int[] specialTime;

        /// <summary>
        /// Pixels moved per update along one axis for straight directions. Diagonals move 0.7 of
        /// this on both axes.
        /// </summary>
        private int pas = 4;

        public Bullet(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            pos = new Vector2[bulletMax];
            perso = new int[bulletMax];
            att = new int[bulletMax];
            dir = new int[bulletMax];
            type = new int[bulletMax];
            PV = new int[bulletMax];
            special = new int[bulletMax];
            specialTime = new int[bulletMax];

        }

        /// <summary>
        /// PV is decremented before moving. A bullet added with PV 12 therefore moves and tests
        /// collision on 12 updates, and is dead after the twelfth.
        /// </summary>
        public void update()
        {
            for(int i = 0; i < bulletNb; ++i)
            {
                if(PV[i] > 0)
                {
                    PV[i]--;
                    moveBullet(i);
                    checkCollision(i);
                }
            }
        }

        /// <summary>
        /// Converts the pixel position to a map cell by dividing by the cell size. For example,
        /// position (100, 70) with 32-pixel cells gives cell (3, 2). Hits are resolved only inside
        /// the map border; outside it the bullet keeps flying until PV runs out.
        /// </summary>
        private void checkCollision(int num)
        {
            Point p;
            p.X = (int)(pos[num].X / G.caseSize.X);
            p.Y = (int)(pos[num].Y / G.caseSize.Y);
            if(D.getMap().inBorder(p))
            {                
                int h = D.getMap().getPerso(p);
                if(h != -1 && D.getPerso().isAlive(h))
                {
                    int hitCamp = D.getPerso().getCamp(h);
                    int camp = D.getPerso().getCamp(perso[num]);
                    // Characters of the shooter's own camp are passed through, so a bullet never
                    // damages its own side.
                    if(camp != hitCamp)
                    {                        
                        // PV is zeroed first so the slot frees even if the target survives. The
                        // special is applied before the attack. Victim camp and type are read
                        // before attacked, so the kill text gets the values from before death.
                        PV[num] = 0;
                        D.getPerso().setSpecial(h, special[num], specialTime[num]);
                        int victimCamp = D.getPerso().getCamp(h);
                        int victimType = D.getPerso().getType(h);                        
                        bool dead = D.getPerso().attacked(h, att[num]);
                        // Kill text is added only for shooters D.isPlaying accepts. addDEX runs on
                        // every hit, whether or not the target died.
                        if (dead && D.isPlaying(perso[num]))
                        {
                            D.getTexte().addKill(victimCamp, victimType, perso[num]);
                        }
                        D.getPerso().addDEX(perso[num]);
                        int shooterType = D.getPerso().getType(perso[num]);
                        // Shooter types from 16 upward with remainder 1 when divided by 4, such as
                        // 17, 21 or 25, also get addCarry.
                        if (shooterType >= 16 && (shooterType % 4) == 1)
                        {
                            D.getPerso().addCarry(perso[num]);
                        }
                    }
                }
                // Any cell whose ground Y is non-zero stops the bullet, whether or not it hit
                // someone.
                if (D.getMap().getGround(p).Y != 0) {
                    PV[num] = 0;
                }
            }
        }

        /// <summary>
        /// Direction codes: 1 up, 6 down, 4 right, 3 left, 0 up-left, 7 down-right, 2 up-right, 5
        /// down-left, with Y growing downward. Other codes leave the bullet in place. Diagonals
        /// move 2.8 pixels per axis, about 3.96 in total, close to the 4 of a straight step.
        /// </summary>
        private void moveBullet(int num)
        {
            if (dir[num] == 1)
            {
                pos[num].Y -= pas;
            }
            else if (dir[num] == 6)
            {
                pos[num].Y += pas;
            }
            else if (dir[num] == 4)
            {
                pos[num].X += pas;
            }
            else if (dir[num] == 3)
            {
                pos[num].X -= pas;
            }
            else if(dir[num] == 0)
            {
                pos[num].Y -= pas * 0.7f;
                pos[num].X -= pas * 0.7f;
            }
            else if(dir[num] == 7)
            {
                pos[num].Y += pas * 0.7f;
                pos[num].X += pas * 0.7f;
            }
            else if(dir[num] == 2)
            {
                pos[num].X += pas * 0.7f;
                pos[num].Y -= pas * 0.7f;
            }
            else if(dir[num] == 5)
            {
                pos[num].X -= pas * 0.7f;
                pos[num].Y += pas * 0.7f;
            }
        }

        /// <summary>
        /// Reuses the first dead slot below bulletNb; otherwise it appends at bulletNb and grows
        /// the count. Lifetime in updates is (shooter DEX + 5) × 1.5, truncated. For example, DEX 3
        /// gives 12 updates, or 48 pixels of straight travel.
        /// </summary>
        public void addBullet(Vector2 pos, int perso, int att, int dir, int type, int spec, int time)
        {
            int i = 0;
            while (PV[i] > 0 && i < bulletNb)
            {
                i++;
            }
            if (i == bulletNb)
            {
                bulletNb++;
            }
            PV[i] = (int)(((D.getPerso().getDEX(perso))+5)*1.5f);
            this.pos[i] = pos;
            this.perso[i] = perso;
            this.att[i] = att;
            this.dir[i] = dir;
            this.type[i] = type;

            this.special[i] = spec;
            this.specialTime[i] = time;
        }

        public Boolean isAlive(int num)
        {
            if (PV[num] > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //ACCESSEURS
        internal int getNB()
        {
            return bulletNb;
        }

        internal Vector2 getPos(int num)
        {
            return pos[num];
        }

        internal float getPV(int num)
        {
            return PV[num];
        }

        internal int getType(int num)
        {
            return type[num];
        }

        internal int getDir(int num)
        {
            return dir[num];
        }

        /// <summary>
        /// Drops only the count. Array contents stay in place and are overwritten as addBullet
        /// refills slots from index 0.
        /// </summary>
        internal void reset()
        {
            bulletNb = 0;
        }

        public int getSpecial(int num)
        {
            return special[num];
        }
    }
}
