/*
 * Loads the game's textures and font into public arrays and draws them through a stateful wrapper
 * around SpriteBatch. A source rectangle plus tint, scale and rotation are kept as fields. A
 * setRectangle, setDecoRectangle or setIconRectangle call picks the frame, and the following draw
 * or menuDraw uses it, so the rectangle must be set before drawing a different image or frame.
 * World draws pass through newScale and newPos, which halve size and position in multi-player
 * split screen and apply G.masterScale outside menus and pause. Colour helpers map camp,
 * condition, difficulty and wait values to tints.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Diplomatie
{
    class DrawSlave
    {
        private Game1 G;
        private Data D;
        private WindowManager WM;
        private SpriteFont font;

        /// <summary>
        /// Shared draw state read by the draw calls. Overloads that take a colour, scale or
        /// rotation set it and then put back White, 1 and 0, so a tint does not carry over to the
        /// next draw.
        /// </summary>
        Color c = Color.White;
        /// <summary>
        /// Source rectangle within the current texture. It persists between calls, so a draw with
        /// no fresh setRectangle reuses the previous frame's rectangle.
        /// </summary>
        Rectangle rect;
        float scale = 1;
        float rot = 0;

        public Texture2D ABXY;
        public Texture2D IBut;
        public Texture2D[] ILogo;
        public Texture2D[] IOther;
        public Texture2D[] IHUD;
        public Texture2D[,] IGround;
        public Texture2D IDeco;
        public Texture2D IIcon;
        public Texture2D IBadge;
        public Texture2D[] IShadow;
        public Texture2D[] IPerso;
        public Texture2D[] IHead;
        public Texture2D IBag;
        public Texture2D[] IAttack;
        public Texture2D[] IBullet;
        public Texture2D IPixel;
        public Texture2D ILife;
        public Texture2D[] ICountry;
        public Texture2D[] IBorder;
        public Texture2D[] IBackGround;
        public Texture2D IRoad; 
        public Texture2D IFarm;
        public Texture2D IArea;
        public Texture2D IMiniMap;

        /// <summary>
        /// These counts size the arrays and bound the loading loops in Load. Raising one makes Load
        /// request that many numbered assets.
        /// </summary>
        public int groundNb = 5;
        int persoNb = 36;
        int headNb = 37;
        int attackNb = 2;
        int bulletNb = 5;
        int townNb = 6;

        /// <summary>
        /// Size of one cell in the deco sheet (8 columns by 16 rows) and the icon sheet (16 by 16).
        /// Both are computed in Load, so setDecoRectangle and setIconRectangle give useful
        /// rectangles only after Load.
        /// </summary>
        public Point decoRect;
        public Point iconRect;

        public DrawSlave(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            WM = D.getWindowManager();

            ILogo = new Texture2D[2];
            IOther = new Texture2D[3];
            IHUD = new Texture2D[5];
            // The two rows beyond groundNb hold sets 5 and 6, which Load reads from differently
            // named files. The three columns hold the down, wall and up images.
            IGround = new Texture2D[groundNb + 2, 3];

            IShadow = new Texture2D[4];
            IPerso = new Texture2D[persoNb];
            IHead = new Texture2D[headNb];
            IAttack = new Texture2D[attackNb];
            IBullet = new Texture2D[bulletNb];
            IBorder = new Texture2D[4];
            IBackGround = new Texture2D[townNb];

            ICountry = new Texture2D[2];
        }

        /// <summary>
        /// Must run before drawing and before setDecoRectangle or setIconRectangle, because it also
        /// computes decoRect and iconRect from the loaded sheet sizes. Any asset name not found
        /// makes content.Load throw.
        /// </summary>
        public void Load(ContentManager content)
        {
            //Logo
            ILogo[0] = content.Load<Texture2D>("logo/donkey2");
            ILogo[1] = content.Load<Texture2D>("logo/back");
            IOther[0] = content.Load<Texture2D>("logo/darkSeal");
            IOther[1] = content.Load<Texture2D>("logo/DungeonTales");
            IOther[2] = content.Load<Texture2D>("logo/full");
            //HUD
            IHUD[0] = content.Load<Texture2D>("HUD/4x1");
            IHUD[1] = content.Load<Texture2D>("HUD/2x1");
            IHUD[2] = content.Load<Texture2D>("HUD/1x1");
            IHUD[3] = content.Load<Texture2D>("HUD/1x2");
            IHUD[4] = content.Load<Texture2D>("HUD/1x4");

            font = content.Load<SpriteFont>("font");
            ABXY = content.Load<Texture2D>("HUD/ABXY");
            IBut = content.Load<Texture2D>("HUD/start");
            //Ground
            for (int i = 0; i < groundNb; i++)
            {
                IGround[i, 0] = content.Load<Texture2D>("ground/down" + i);
                IGround[i, 1] = content.Load<Texture2D>("ground/wall" + i);
                IGround[i, 2] = content.Load<Texture2D>("ground/up" + i);
            }
            for (int i = 0; i < townNb; i++)
            {
                IBackGround[i] = content.Load<Texture2D>("background/town" + i);
            }
            IGround[5, 0] = content.Load<Texture2D>("ground/ground5-0");
            IGround[5, 1] = content.Load<Texture2D>("ground/ground5-1");
            IGround[5, 2] = content.Load<Texture2D>("ground/ground5-2");
            IGround[6, 0] = content.Load<Texture2D>("ground/ground6-0");
            IGround[6, 1] = content.Load<Texture2D>("ground/ground6-1");
            IGround[6, 2] = content.Load<Texture2D>("ground/ground6-2");
            IDeco = content.Load<Texture2D>("ground/deco");
            // Divides the deco sheet into 8 columns by 16 rows. For example, a 256×512 image gives
            // 32×32 cells.
            decoRect = new Point(IDeco.Width / 8, IDeco.Height / 16);
            IIcon = content.Load<Texture2D>("HUD/Icon");
            IBadge = content.Load<Texture2D>("HUD/badge");
            iconRect = new Point(IIcon.Width / 16, IIcon.Height / 16);
            //Shadow
            for (int i = 0; i < 4; i++)
            {
                IShadow[i] = content.Load<Texture2D>("ground/shadow" + i);
                IBorder[i] = content.Load<Texture2D>("ground/border" + i);
            }
            //Perso
            for (int i = 0; i < 6; i++)
            {
                // Slots 0–5 hold the base job sheets, and slot i + 6 holds the matching sheet with
                // the c suffix.
                IPerso[i] = content.Load<Texture2D>("perso/job/" + i);
                IPerso[i + 6] = content.Load<Texture2D>("perso/job/" + i + "c");
            }
            for (int i = 0; i < 4; i++)
            {
                // Slots from 16 hold five groups of four: 16–19 mountain, 20–23 desert, 24–27
                // cavern, 28–31 frost and 32–35 plain. This fills up to the last index of the
                // 36-slot array.
                IPerso[16 + i] = content.Load<Texture2D>("perso/job/mountain" + i);
                IPerso[16 + i + 4] = content.Load<Texture2D>("perso/job/desert" + i);
                IPerso[16 + i + 8] = content.Load<Texture2D>("perso/job/cavern" + i);
                IPerso[16 + i + 12] = content.Load<Texture2D>("perso/job/frost" + i);
                IPerso[16 + i + 16] = content.Load<Texture2D>("perso/job/plain" + i);
            }
            for (int i = 0; i < headNb; i++)
            {
                IHead[i] = content.Load<Texture2D>("perso/head/" + i);
            }
            IBag = content.Load<Texture2D>("perso/job/bag");
            //Attack
            for (int i = 0; i < attackNb; i++)
            {
                IAttack[i] = content.Load<Texture2D>("attack/attack" + i);
            }
            for (int i = 0; i < bulletNb; i++)
            {
                IBullet[i] = content.Load<Texture2D>("attack/shoot" + i);
            }

            IPixel = content.Load<Texture2D>("HUD/pixel");
            ILife = content.Load<Texture2D>("HUD/life");
            
            //Ground
            IRoad = content.Load<Texture2D>("ground/road");
            IFarm = content.Load<Texture2D>("ground/farm");
            IArea = content.Load<Texture2D>("ground/area");
            //Country
            for (int i = 0; i < 2; i++)
            {
                ICountry[i] = content.Load<Texture2D>("country/country" + i);
            }
        }

        public void setRectangle(Texture2D image)
        {
            rect = new Rectangle(0, 0, image.Width, image.Height);
        }

        /// <summary>
        /// Cuts the image into a maxX by maxY grid and selects cell (x, y). For example, a
        /// 256-pixel-wide image with maxX 4 gives 64-pixel cells, and x = 2 starts at 128. Integer
        /// division drops leftover pixels at the right or bottom.
        /// </summary>
        public void setRectangle(Texture2D image, int x, int y, int maxX, int maxY)
        {
            int recX = image.Width / maxX;
            int recY = image.Height / maxY;
            rect = new Rectangle(x * recX, y * recY, recX, recY);
        }

        /// <summary>
        /// Picks button x of a strip of four in a row (the ABXY strip), like the grid form above.
        /// </summary>
        public void setRectangle(Texture2D image, int x, int y)
        {
            setRectangle(image, x, y, 4, 1);
        }

        /// <summary>
        /// Uses pos and the scale field as given, with no split-screen or masterScale adjustment.
        /// </summary>
        public void menuDraw(SpriteBatch batch, Texture2D image, Vector2 pos)
        {
            batch.Draw(image, pos, rect, c, rot, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Scale and position pass through the same factors, so a sprite's size and placement stay
        /// proportional. masterScale is allowed here whenever newScale permits it.
        /// </summary>
        public void draw(SpriteBatch batch, Texture2D image, Vector2 pos)
        {
            float scale2 = newScale(true);
            Vector2 pos2 = newPos(pos, true);
            batch.Draw(image, pos2, rect, c, rot, Vector2.Zero, scale2, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Sets the state temporarily and then restores the defaults. The inner draw reads c and
        /// rot from the fields, so the temporary set is what makes this colour and rotation take
        /// effect.
        /// </summary>
        public void draw(SpriteBatch batch, Texture2D image, Vector2 pos, Color c, float scale, float rot)
        {
            setParam(c, scale, rot);
            draw(batch, image, pos);
            setParam(Color.White, 1f, 0);
        }

        public void draw(SpriteBatch batch, Texture2D image, Vector2 pos, Color c)
        {
            draw(batch, image, pos, c, 1f, 0);
        }

        public void draw(SpriteBatch batch, Texture2D image, Vector2 pos, Color c, float scale)
        {
            draw(batch, image, pos, c, scale, 0);
        }

        /// <summary>
        /// When masterScale is false, only the split-screen halving applies to size and position.
        /// </summary>
        internal void draw(SpriteBatch batch, Texture2D image, Vector2 pos, bool masterScale)
        {
            float scale2 = newScale(masterScale);
            Vector2 pos2 = newPos(pos, masterScale);
            batch.Draw(image, pos2, rect, c, rot, Vector2.Zero, scale2, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The colour and rotation parameters go straight to batch.Draw. setParam is still needed
        /// because newScale reads the scale field.
        /// </summary>
        internal void draw(SpriteBatch batch, Texture2D image, Vector2 pos, Color c, float scale, float rot, bool masterScale)
        {
            setParam(c, scale, rot);
            float scale2 = newScale(masterScale);
            Vector2 pos2 = newPos(pos, masterScale);
            batch.Draw(image, pos2, rect, c, rot, Vector2.Zero, scale2, SpriteEffects.None, 0);
            setParam(Color.White, 1, 0);
        }

        private void setParam(Color c, float scale, float rot)
        {
            this.c = c;
            this.scale = scale;
            this.rot = rot;
        }

        /// <summary>
        /// Text counterpart of draw. It uses the loaded font and the current c, rot and scale
        /// fields, with masterScale allowed.
        /// </summary>
        public void DrawTexte(SpriteBatch batch, String s, Vector2 pos)
        {
            float scale2 = newScale(true);
            Vector2 pos2 = newPos(pos, true);
            batch.DrawString(font, s, pos2, c, rot, Vector2.Zero, scale2, 0, 0);
        }

        public void DrawTexte(SpriteBatch batch, String s, Vector2 pos, Color c)
        {
            this.c = c;
            DrawTexte(batch, s, pos);
            this.c = Color.White;
        }

        /// <summary>
        /// Unlike the colour-only overload, this one also overrides scale and forces rotation to 0
        /// for the string.
        /// </summary>
        public void DrawTexte(SpriteBatch batch, String s, Vector2 pos, Color c, float scale)
        {
            setParam(c, scale, 0f);
            DrawTexte(batch, s, pos);
            setParam(Color.White, 1, 0);
        }

        /// <summary>
        /// Sets colour and scale directly, then restores all three defaults. Rotation is whatever
        /// the field holds, which the other overloads leave at 0.
        /// </summary>
        public void DrawTexte(SpriteBatch batch, String s, Vector2 pos, Color c, float scale, bool masterScale)
        {
            this.c = c;
            this.scale = scale;
            float scale2 = newScale(masterScale);
            Vector2 pos2 = newPos(pos, masterScale);
            batch.DrawString(font, s, pos2, c, rot, Vector2.Zero, scale2, 0, 0);
            setParam(Color.White, 1, 0);
            this.c = Color.White;
            this.scale = 1;
        }

        /// <summary>
        /// Restores only the colour. The current scale and rotation fields are used as they are.
        /// </summary>
        internal void DrawTexte(SpriteBatch batch, String s, Vector2 pos, Color c, bool masterScale)
        {
            this.c = c;
            float scale2 = newScale(masterScale);
            Vector2 pos2 = newPos(pos, masterScale);
            batch.DrawString(font, s, pos2, c, rot, Vector2.Zero, scale2, 0, 0);
            this.c = Color.White;
        }

        /// <summary>
        /// Picks cell (x, y) of the deco sheet using decoRect from Load. With 32×32 cells, (3, 5)
        /// selects the rectangle starting at (96, 160).
        /// </summary>
        public void setDecoRectangle(int x, int y)
        {
            rect = new Rectangle(x * decoRect.X, y * decoRect.Y, decoRect.X, decoRect.Y);
        }

        /// <summary>
        /// Same as the deco form, but with icon-sheet cells. With 16-pixel cells, (2, 1) starts at
        /// (32, 16).
        /// </summary>
        public void setIconRectangle(int x, int y)
        {
            rect = new Rectangle(x * iconRect.X, y * iconRect.Y, iconRect.X, iconRect.Y);
        }

        /// <summary>
        /// Halving applies when more than one player shares a split screen and the game is either
        /// out of a menu or paused. masterScale applies only when the flag is set and the game is
        /// neither in a menu nor paused. Example: scale 1, two players in play, masterScale 1.5
        /// gives 0.5 × 1.5 = 0.75.
        /// </summary>
        private float newScale(Boolean masterScale)
        {
            float s = scale;
            if (G.splitScreen)
            {
                if(!G.inMenu || (G.inMenu && G.pause))
                {
                    if(G.playerNb > 1)
                    {
                        s = s * 0.5f;
                    }
                }
            }
            if(masterScale && !G.inMenu && !G.pause)
            {
                s = s * G.masterScale;
            }
            return s;
            
        }
        /// <summary>
        /// Applies the same factors as newScale to the position. With the example there, a point at
        /// (200, 100) lands at (150, 75).
        /// </summary>
        private Vector2 newPos(Vector2 pos, Boolean masterScale)
        {
            Vector2 v = new Vector2(pos.X, pos.Y);
            if (G.splitScreen)
            {
                if (!G.inMenu || (G.inMenu && G.pause))
                {
                    if (G.playerNb > 1)
                    {
                        v.X = v.X * 0.5f;
                        v.Y = v.Y * 0.5f;
                    }
                }
            }
            if (masterScale && !G.inMenu && !G.pause)
            {
                v.X = v.X * G.masterScale;
                v.Y = v.Y * G.masterScale;
            }
            return v;
        }
        /// <summary>
        /// Camps 0 to 7 each get a colour and -2 gets DimGray. Every other value, including -1,
        /// falls back to DarkGoldenrod.
        /// </summary>
        public Color getCampColor(int camp)
        {
            if (camp == 0)
            {
                return Color.CornflowerBlue;
            }
            else if (camp == 1)
            {
                return Color.Salmon;
            }
            else if (camp == 2)
            {
                return Color.LightGreen;
            }
            else if (camp == 3)
            {
                return Color.Cyan;
            }
            else if (camp == 4)
            {
                return Color.Yellow;
            }
            else if (camp == 5)
            {
                return Color.Violet;
            }
            else if (camp == 6)
            {
                return Color.White;
            }
            else if (camp == 7)
            {
                return Color.Gray;
            }
            else if (camp == -2)
            {
                return Color.DimGray;
            }
            else
            {
                return Color.DarkGoldenrod;
            }
        }
        /// <summary>
        /// Uses the same keys as getCampColor. Camps 3 to 6 and -2 share its colours, while 0, 1,
        /// 2, 7 and the fallback differ.
        /// </summary>
        public Color getTownColor(int camp)
        {
            if (camp == 0)
            {
                return Color.Blue;
            }
            else if (camp == 1)
            {
                return Color.Red;
            }
            else if (camp == 2)
            {
                return Color.Green;
            }
            else if (camp == 3)
            {
                return Color.Cyan;
            }
            else if (camp == 4)
            {
                return Color.Yellow;
            }
            else if (camp == 5)
            {
                return Color.Violet;
            }
            else if (camp == 6)
            {
                return Color.White;
            }
            else if (camp == 7)
            {
                return Color.Black;
            }
            else if (camp == -2)
            {
                return Color.DimGray;
            }
            else
            {
                return Color.Brown;
            }
        }

        /// <summary>
        /// Value 3, and anything outside 0 to 7, stays White.
        /// </summary>
        public Color getConditionColor(int val)
        {
            Color c = Color.White;
            if (val == 0)
            {
                c = Color.LightGreen;
            }
            else if (val == 1)
            {
                c = Color.Salmon;
            }
            else if(val == 2)
            {
                c = Color.Gray;
            }
            else if(val == 4)
            {
                c = Color.Violet;
            }
            else if(val == 5)
            {
                c = Color.Yellow;
            }
            else if(val == 6)
            {
                c = Color.Black;
            }
            else if(val == 7)
            {
                c = Color.Cyan;
            }
            return c;
        }

        /// <summary>
        /// 0, and any value other than 1, 2 or 3, gives LightGray.
        /// </summary>
        internal Color getDifficultyColor(int diff)
        {
            Color c = Color.LightGray;
            if (diff == 1)
            {
                c = Color.Yellow;
            }
            else if(diff == 2)
            {
                c = Color.Orange;
            }
            else if(diff == 3)
            {
                c = Color.Red;
            }
            return c;
        }

        /// <summary>
        /// Bands get darker as wait rises: above 96 Black, 65–96 DimGray, 33–64 Gray, 17–32
        /// DarkGray, 1–16 LightGray, and zero or negative White. For example, 40 gives Gray.
        /// </summary>
        internal Color getWaitColor(int wait)
        {
            Color c = Color.White;
            if (wait > 96)
            {
                c = Color.Black;
            }
            else if (wait > 64)
            {
                c = Color.DimGray;
            }
            else if (wait > 32)
            {
                c = Color.Gray;
            }
            else if (wait > 16)
            {
                c = Color.DarkGray;
            }
            else if (wait > 0)
            {
                c = Color.LightGray;
            }
            else
            {
                c = Color.White;
            }
            return c;
        }
    }
}
