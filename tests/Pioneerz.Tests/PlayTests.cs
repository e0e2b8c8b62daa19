/*
 * Moves the hero with the keyboard in a generated world and checks the camera, the minimap toggle,
 * taking, planting and depositing loads, the advice dialogue and the minimap texture. NextToHQ and
 * HasFood look at the cells Beside reports around a point, skipping those with an X of -1.
 * Coloured reads the minimap texture through private fields.
 */
using System.Reflection;
using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        private static bool NextToHQ(Play p, Point c, int town)
        {
            return p.Beside(c, v => v.X != -1 && p.D.isQGDeco(p.D.getMap().getDeco(v)) && p.D.getMap().getTown(v) == town);
        }

        [Fact]
        public void HeroWalksTakesDepositsAndPlants()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                WindowManager wm = p.D.getWindowManager();

                Point start = h.getPos(0);
                Keys[] arrows = { Keys.Right, Keys.Left, Keys.Down, Keys.Up };
                // Each arrow is held 20 frames until the hero moves, so one blocked side does not
                // fail the test.
                for (int i = 0; i < 4 && h.getPos(0) == start; i++)
                {
                    p.Hold(arrows[i], 20);
                    p.Read();
                }
                Assert.NotEqual(start, h.getPos(0));
                p.Frames(1);
                // The view follows the hero at an offset of 200 and 150: a hero at (1000, 800)
                // gives a window position of (800, 650).
                Assert.Equal(new Point(h.getPos(0).X - 200, h.getPos(0).Y - 150), wm.getPos(0));
                Assert.True(p.D.getMap().isVisible(h.getCasePos(0)));
                Assert.True(p.D.getTexte().getVisibility() > 0);

                // D1 toggles the minimap off, then on again.
                p.Tap(Keys.D1);
                Assert.False(p.D.getMiniMap());
                p.Tap(Keys.D1);
                Assert.True(p.D.getMiniMap());

                // A takes the food beside the hero, then plants it in front.
                int town = h.getTown(0);
                // The cell must be open and away from the HQ, or X would deposit instead of taking
                // and planting.
                Point c = p.Free(p.D.getTown().getPos(town), x => p.Open(x) && !NextToHQ(p, x, town));
                Point right = new Point(c.X + 1, c.Y);
                p.Put(0, c);
                // Direction 2 faces the cell at X + 1, where the food is put.
                h.setDirection(0, 2);
                p.D.getMap().setDeco(right, 2);
                // The first X takes the food as load 2 and empties the cell; the second X plants
                // it back in the same cell.
                p.Tap(Keys.X);
                Assert.Equal(2, h.getCarry(0));
                Assert.Equal(0, p.D.getMap().getDeco(right));
                Assert.Equal(1, p.D.getTexte().getGathered(0));
                p.Tap(Keys.X);
                Assert.Equal(-1, h.getCarry(0));
                Assert.Equal(2, p.D.getMap().getDeco(right));

                // Beside its HQ the load goes into the town.
                Point q = p.Free(p.D.getTown().getPos(town), x => NextToHQ(p, x, town));
                p.Put(0, q);
                // A load of 1 dropped beside the HQ must raise the town's resource 0.
                h.setCarry(0, 1);
                int wood = p.D.getTown().getRessource(town, 0);
                p.Tap(Keys.X);
                Assert.Equal(-1, h.getCarry(0));
                Assert.True(p.D.getTown().getRessource(town, 0) > wood);
            }
        }

        // A with nothing to take beside the HQ.
        [Fact]
        public void NothingToTakeBesideTheHQOpensTheAdvice()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                int town = h.getTown(0);
                // Beside the HQ with no deco 1 or 2 nearby, X has nothing to take or deposit and
                // queues dialogue 66.
                Point q = p.Free(p.D.getTown().getPos(town), x => NextToHQ(p, x, town) && !HasFood(p, x));
                p.Put(0, q);
                p.Tap(Keys.X);
                Assert.Equal(66, p.D.dialogue[0]);
                p.Frames(2);
                p.Read();
            }
        }

        // The minimap shows the ground seen since the game began.
        [Fact]
        public void MinimapShowsNewlySeenGround()
        {
            using (Play p = Play.World())
            {
                int seen = p.D.getTexte().getVisibility();
                int coloured = Coloured(p);
                Keys[] arrows = { Keys.Right, Keys.Left, Keys.Down, Keys.Up };
                // Each arrow is held 60 frames until visibility grows. The texture can lag behind,
                // so Until waits up to 60 for more coloured pixels.
                for (int i = 0; i < 4 && p.D.getTexte().getVisibility() == seen; i++)
                {
                    p.Hold(arrows[i], 60);
                    p.Read();
                }
                Assert.True(p.D.getTexte().getVisibility() > seen);
                Assert.True(p.Until(() => Coloured(p) > coloured, 60));
            }
        }

        /// <summary>
        /// Minimap pixels of seen ground: unseen tiles are DimGray.
        /// </summary>
        private static int Coloured(Play p)
        {
            // Reflection follows Game1.DDraw to DataDraw.DS to its minimap texture; renaming
            // either field breaks this helper.
            object draw = typeof(Game1).GetField("DDraw", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.G);
            DrawSlave ds = (DrawSlave)typeof(DataDraw).GetField("DS", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(draw);
            Color[] pixels = new Color[ds.IMiniMap.Width * ds.IMiniMap.Height];
            // GetData copies the whole texture, one Color per pixel, and pixels that are not
            // DimGray are counted.
            ds.IMiniMap.GetData(pixels);
            int n = 0;
            for (int i = 0; i < pixels.Length; i++)
                if (pixels[i] != Color.DimGray)
                    n++;
            return n;
        }

        private static bool HasFood(Play p, Point c)
        {
            return p.Beside(c, v => v.X != -1 && (p.D.getMap().getDeco(v) == 1 || p.D.getMap().getDeco(v) == 2));
        }
    }
}
