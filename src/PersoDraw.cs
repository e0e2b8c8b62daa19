/*
 * Draws every character that stands in the visible cells of one screen: the sprite, a life bar
 * with power stars, floating damage or heal numbers and stat-gain messages. highDraw walks the
 * cell range given by the WindowManager for that screen and turns each character's pixel position
 * into screen coordinates. It then hands off to drawPNJ, drawLife and drawDegats, which read all
 * character state through Data's Personnage and draw through DrawSlave. drawLife calls drawStar
 * after shifting the anchor above the sprite, so the stars sit on top of the bar.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace Diplomatie
{
    class PersoDraw
    {
        Game1 G; Data D; WindowManager WM; Personnage perso;
        DrawSlave DS;

        public PersoDraw(Game1 G, Data D, DrawSlave DS) //Constructeur
        {
            this.G = G; this.D = D; this.DS = DS;
            this.WM = D.getWindowManager();
            this.perso = D.getPerso();
        }

        internal void highDraw(SpriteBatch batch, int SN)
        {
            // The end cell is exclusive, and cells outside the map are skipped by inBorder, so a
            // view that runs past the map edge is harmless.
            Point caseStart = WM.getStartCase(SN);
            Point caseEnd = WM.getEndCase(SN);
            Point pos = WM.getStart(SN);
            for (int i = caseStart.X; i < caseEnd.X; i++)
            {
                for (int j = caseStart.Y; j < caseEnd.Y; j++)
                {
                    { //Vérif que la position testée est accessible dans le tableau
                        if (D.getMap().inBorder(new Point(i, j)))
                        {
                            // The map cell holds a character index, or -1 when it is empty.
                            int numP = D.getMap().getPerso(new Point(i, j));
                            if (numP != -1)
                            {
                                Point persoPos = D.getPerso().getPos(numP);
                                Vector2 persoPosAff = new Vector2();
                                // Screen position is the world pixel position minus the view
                                // origin, nudged left by 2 and up by 4 pixels.
                                persoPosAff.X = persoPos.X - pos.X - 2;
                                persoPosAff.Y = persoPos.Y - pos.Y - 4;

                                if (D.getPerso().isAlive(numP))
                                {
                                    drawPNJ(batch, numP, persoPosAff); //dessine le perso
                                }

                                // The life bar and damage numbers are drawn even for dead
                                // characters; drawLife itself decides whether a bar appears.
                                drawLife(batch, numP, persoPosAff);

                                drawDegats(batch, numP, persoPosAff);
                            }
                        }
                    }
                }
            }
        } //Fin de high draw

        private void drawDegats(SpriteBatch batch, int numP, Vector2 pos)
        {
            // Each character has 8 popup slots; Y is the remaining lifetime, counting down from
            // 30, and a negative Y means the slot is unused.
            for (int numD = 0; numD < 8; numD++) {
                Point degats = D.getPerso().getDegats(numP, numD);
                if (degats.Y >= 0)
                {
                    // The text rises as Y falls: at Y=30 it sits 23 pixels above the anchor, and
                    // at Y=0 it sits 53 pixels above.
                    Vector2 vPos = new Vector2(pos.X-6, pos.Y-13- (40-degats.Y));
                    if (degats.X > 0)
                    {
                        DS.DrawTexte(batch, "" + degats.X, vPos, Color.Red, 0.35f);
                    }
                    else
                    {
                        // Zero or negative values are heals, shown in green as a positive number.
                        DS.DrawTexte(batch, "" + (-1*degats.X), vPos, Color.Green, 0.35f);
                    }
                }
            }
            Point mess = D.getPerso().getMessage(numP);
            if (mess.Y >= 0)
            {
                // Messages live for 60 ticks, so Y/2 gives the same 30-step rise as the damage
                // numbers.
                Vector2 vPos = new Vector2(pos.X - 18, pos.Y - 13 - (40 - mess.Y/2));
                string Message = getMessage(mess.X);
                DS.DrawTexte(batch, Message, vPos, Color.DarkOrange, 0.35f);
            }
        }

        private string getMessage(int num)
        {
            // Codes 0 to 3 map to stat labels; any other code shows "error".
            string Message = "error";
            if (num == 0) { Message = "STR UP"; }
            if (num == 1) { Message = "DEX UP"; }
            if (num == 2) { Message = "WIS UP"; }
            if (num == 3) { Message = "DEF UP"; }
            return(Message);
        }

        private void drawStar(SpriteBatch batch, int persoNum, Vector2 pos)
        {
            int power = perso.getPower(persoNum);
            // One star for each 5 power above 30, and only from 35 up; for example power 47 gives
            // (47-30)/5 = 3 stars, each 6 pixels apart.
            if (power >= 35)
            {
                power -= 30;
                power /= 5;
                for (int i = 0; i < power; i++)
                {
                    DS.setIconRectangle(8, 13);
                    DS.draw(batch, DS.IIcon, new Vector2(pos.X - 8 + (6*i), pos.Y + 4), Color.White, 0.25f,0);
                }
            }
        }

        private void drawLife(SpriteBatch batch, int persoNum, Vector2 pos)
        { //Facteur de taille
            int persoType = perso.getType(persoNum); int sizeY = DS.IPerso[persoType].Height;
            float factorSize = 0.75f; sizeY = DS.IPerso[persoType].Height / 4;
            if (persoType >= 16) //si c'est une unité
            {
                // Units of subtype 0 get a smaller offset and subtype 2 a larger one, so the bar
                // follows the sprite's scaled height.
                if ((persoType - 16) % 4 == 0) { factorSize *= 0.75f; }
                if ((persoType - 16) % 4 == 2) { factorSize *= 1.25f; }
            }
            sizeY = (int)(sizeY * factorSize);

            //Affichage du personnage
            pos.X -= 10; pos.Y -= (sizeY + 5);
            drawStar(batch, persoNum, pos);
            int life = (int)D.getPerso().getLife(persoNum); int maxLife = D.getPerso().getMaxLife(persoNum);
            // Life is clamped so the bar never grows past its frame.
            if (life > maxLife) { life = maxLife; }
            float size = 0.25f;
            // The bar shows for the controlled character at all times, and for others only while
            // alive and wounded.
            if (D.isPlaying(persoNum) || ((life != maxLife) && D.getPerso().isAlive(persoNum)))
            {
                // Bar length is 22 segments at full life; for example 50 of 100 HP gives 11
                // segments.
                int xSize = 22 * life / maxLife;
                DS.setRectangle(DS.ILife); DS.draw(batch, DS.ILife, pos, Color.White, size, 0);

                DS.setRectangle(DS.IPixel);
                for (int i = 0; i < (xSize); i++)
                {
                    // Blue marks the character under control, green any other.
                    if (!D.isPlaying(persoNum))
                    {
                        DS.draw(batch, DS.IPixel, new Vector2(pos.X+((i*2)+1)*size*2, pos.Y+1*size*2), Color.Green, size*0.75f, 0); //Vie
                    }
                    else
                    {
                        DS.draw(batch, DS.IPixel, new Vector2(pos.X+((i*2)+1)*size*2, pos.Y+1*size*2), Color.CornflowerBlue, size*0.75f, 0); //Vie
                    }
                }
            }
        }//Fin fonction drawLife

        public void drawPNJ(SpriteBatch batch, int numPerso, Vector2 pos)
        {
            Color color; Point size;
            int persoType = D.getPerso().getType(numPerso); //recup du type de perso
            int persoHead = D.getPerso().getHead(numPerso); //recup du sprite de la tete

            //Facteur de taille
            float factorSize = 0.6f; size.X = DS.IPerso[persoType].Width / 3; size.Y = DS.IPerso[persoType].Height / 4;

            if (persoType >= 16) //si c'est une unité
            {
                if (persoType == 28) { factorSize = 0.5f; }
                int subType = (persoType - 16) % 4;
                if (subType == 2) { factorSize *= 1.1f; }
            }

            size = new Point((int)(size.X * factorSize), (int)(size.Y * factorSize));

            //Direction du personnage
            int direction = D.getPerso().getDirection(numPerso); //0=Bas; 1=Gauche; 2=Droite; 3=haut

            //Affichage du personnage
            Vector2 persoPos = new Vector2(pos.X, pos.Y);
            // Anchors the sprite at its bottom-centre on the character's position.
            persoPos.X -= size.X / 2; persoPos.Y -= size.Y;
            int step = D.pas;
            // The global step value is clamped so that 3 reuses the middle frame, and a standing
            // character always shows the middle frame.
            if (step == 3) { step = 1; }
            if (!D.getPerso().isMoving(numPerso)) { step = 1; }
            DS.setRectangle(DS.IPerso[persoType], step, direction, 3, 4);

            // Player types are built from layers: a head tinted by condition, the body, a second
            // body sheet at type+6 tinted by camp colour, and a bag when carrying. Other types are
            // one sheet tinted by condition, scaled by factorSize.
            if (persoType < 16) //Si c'est un joueur
            {
                Point spec = D.getPerso().getSpecial(numPerso);
                color = DS.getConditionColor(spec.X); //Changement Couleur
                DS.draw(batch, DS.IHead[persoHead], persoPos, color, 0.75f, 0); //Tete

                color = DS.getCampColor(D.getPerso().getCamp(numPerso));
                DS.draw(batch, DS.IPerso[persoType], persoPos, Color.White, 0.75f, 0); //Corps
                DS.draw(batch, DS.IPerso[persoType+6], persoPos, color, 0.75f, 0); //Corps

                if (D.getPerso().getCarry(numPerso) != -1)
                {
                    DS.draw(batch, DS.IBag, persoPos, Color.White, 0.75f, 0);
                }
            }
            else
            {
                Point spec = D.getPerso().getSpecial(numPerso);
                color = DS.getConditionColor(spec.X); //Changement Couleur
                DS.draw(batch, DS.IPerso[persoType], persoPos, color, factorSize, 0); //Corps
            }
        }//Fin fonction drawPNJ
    }
}
