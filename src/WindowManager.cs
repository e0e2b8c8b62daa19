/*
 * Keeps a camera rectangle over the tile map for each of four view indices, both in pixels and in
 * tile cells. setPos centres a fixed 800x600 view, divided by G.masterScale, on a given point and
 * clamps it so it can reach at most two tiles past each map edge; update then derives the range of
 * tiles to draw, padded by one tile and clamped to -2..mapSize+2. The parameterless update
 * re-centres every playing index on that player's position from D.getPerso(). maxSize is cached,
 * so reset must be rerun whenever the map or tile size changes.
 */
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    class WindowManager
    {
        Game1 G;
        Data D;
        /// <summary>
        /// Screen size in pixels; dividing by masterScale gives the world span shown, for example
        /// 400x300 at scale 2.
        /// </summary>
        Point size;

        Point[] casePos;

        Point[] pos;
        Point[] caseStart;
        Point[] caseEnd;
        Point[] end;

        Point maxSize;

        public WindowManager(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;

            size = new Point(800, 600);

            casePos = new Point[4];

            pos = new Point[4];
            caseStart = new Point[4];
            caseEnd = new Point[4];
            end = new Point[4];
            // reset reads G.mapSize and G.caseSize, so both must be set before this object is
            // built.
            reset();

            for (int i = 0; i < 4; i++)
            {
                casePos[i] = new Point();

                     pos[i] = new Point();
                    caseStart[i] = new Point();
                    caseEnd[i] = new Point();
                end[i] = new Point();
            }
        }

        public void reset()
        {
            maxSize = new Point((G.mapSize.X) * G.caseSize.X, (G.mapSize.Y) * G.caseSize.Y);
        }

        internal void setPos(int i, Point pos)
        {
            this.pos[i].X = (int)(pos.X - (size.X / G.masterScale) / 2);
            this.pos[i].Y = (int)(pos.Y - (size.Y / G.masterScale) / 2);

            checkBorder(i);
            update(i);
        }

        /// <summary>
        /// casePos uses integer division, which truncates toward zero: a position of -10 with
        /// 32-pixel tiles gives tile 0, not -1.
        /// </summary>
        private void checkBorder(int i)
        {
            if (pos[i].X < -2 * G.caseSize.X)
                pos[i].X = -2 * G.caseSize.X;

            if (pos[i].Y < -2 * G.caseSize.Y)
                pos[i].Y = -2 * G.caseSize.Y;

            if (pos[i].X > maxSize.X - (size.X / G.masterScale) + 2* G.caseSize.X)
                pos[i].X = (int)( maxSize.X - (size.X / G.masterScale) + 2* G.caseSize.X);

            if (pos[i].Y > maxSize.Y - (size.Y / G.masterScale )
                 + 2 * G.caseSize.Y)
                pos[i].Y = (int)( maxSize.Y - (size.Y / G.masterScale) + 2* G.caseSize.Y);

            casePos[i].X = pos[i].X / G.caseSize.X;
            casePos[i].Y = pos[i].Y / G.caseSize.Y;
        }

        /// <summary>
        /// caseEnd is one tile past the tile under the far edge: with pos.X 100, a 400-pixel span
        /// and 32-pixel tiles, 500 / 32 = 15, so caseEnd.X is 16.
        /// </summary>
        public void update(int i)
        {
            caseStart[i].X = casePos[i].X - 1;
            caseStart[i].Y = casePos[i].Y - 1;

            if (caseStart[i].X < -2)
                caseStart[i].X = -2;
            if (caseStart[i].Y < -2)
                caseStart[i].Y = -2;

            caseEnd[i].X = (int)((pos[i].X + (size.X / G.masterScale)) / G.caseSize.X) + 1;
            caseEnd[i].Y = (int)((pos[i].Y + (size.Y / G.masterScale)) / G.caseSize.Y) + 1;

            if (caseEnd[i].X > G.mapSize.X + 2)
                caseEnd[i].X = G.mapSize.X + 2;
            if (caseEnd[i].Y > G.mapSize.Y + 2)
                caseEnd[i].Y = G.mapSize.Y + 2;

            end[i].X = pos[i].X + (int)(size.X / G.masterScale);
            end[i].Y = pos[i].Y + (int)(size.Y / G.masterScale);
        }

        internal Point getStartCase(int i)
        {
            return caseStart[i];
        }
        internal Point getEndCase(int i)
        {
            return caseEnd[i];
        }

        internal Point getPosCase(int i)
        {
            return casePos[i];
        }

        internal Point getStart(int i)
        {
            return pos[i];
        }
        internal Point getEnd(int i)
        {
            return end[i];
        }
        internal Point getPos(int i)
        {
            return pos[i];
        }

        internal void update()
        {
            for (int i = 0; i < 4; i++)
            {
                if (D.isPlaying(i))
                {
                    update(i);
                    if (G.splitScreen && G.playerNb > 1)
                    {
                        Point pos = D.getPerso().getPos(i);
                        setPos(i, pos);
                    }
                    else
                    {
                        Point pos = D.getPerso().getPos(i);
                        setPos(i, pos);
                    }
                }
            }
        }
    }
}
