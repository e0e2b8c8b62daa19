using Diplomatie;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class CombatTests
    {
        [Fact]
        public void AttackSlotsHitShootHealWithTheirCooldowns()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                int camp = h.getCamp(0);
                Point c = p.Free(p.D.getTown().getPos(h.getTown(0)), x => p.D.getMap().isFree(new Point(x.X + 1, x.Y)) && p.D.getMap().isFree(new Point(x.X, x.Y + 1)));
                p.Put(0, c);
                h.setDirection(0, 2);
                int m = p.D.addPerso(18, 12, new Point(c.X + 1, c.Y), -1);
                float life = h.getLife(m);

                // X: melee on the cell in front, then its wait runs down: a press before its end
                // launches nothing (nor starts the wait again).
                p.Tap(Keys.S);
                Assert.True(h.getLife(m) <= life - h.getSTR(0) / 2);
                float wait = h.getWait(0, 0);
                Assert.True(wait > 0);
                p.Tap(Keys.S);
                Assert.True(h.getWait(0, 0) < wait);

                // Y: a bullet flies to the monster.
                life = h.getLife(m);
                p.Read();
                p.Tap(Keys.D);
                Assert.True(p.D.getBullet().isAlive(p.D.getBullet().getNB() - 1));
                Assert.True(p.Until(() => h.getLife(m) < life, 30));
                Assert.True(h.getWait(0, 1) > 0);

                // A blow that kills counts for the hunting badge and empties the cell.
                h.setDirection(0, 2);
                h.setWait(0, 0, 0);
                h.setLife(m, 1);
                Point mc = new Point(c.X + 1, c.Y);
                p.Put(m, mc);
                p.Read();
                p.Tap(Keys.S);
                Assert.False(h.isAlive(m));
                Assert.Equal(-1, p.D.getMap().getPerso(mc));
                Assert.Equal(1, p.D.getTexte().getKilledBeast(0, 2));
                Bullet b = p.D.getBullet();
                Assert.True(p.Until(() => { for (int i = 0; i < b.getNB(); i++) if (b.isAlive(i)) return false; return true; }, 60));

                // B: heals the friend in front (the monster is gone: its shots would hurt him).
                h.setDirection(0, 0);
                int v = p.D.addPerso(1, camp, new Point(c.X, c.Y + 1), h.getTown(0));
                h.setLife(v, 50);
                p.Read();
                p.Tap(Keys.C);
                Assert.True(h.getLife(v) >= 50 + h.getSTR(0) / 2);
                Assert.True(h.getWait(0, 2) > 0);
            }
        }

        // Status effects and stat gains.
        [Fact]
        public void MonsterStatusAndHeroGrowth()
        {
            using (Play p = Play.World())
            {
                Personnage h = p.D.getPerso();
                Point c = p.Free(p.D.getTown().getPos(h.getTown(0)), x => p.D.getMap().isFree(new Point(x.X + 1, x.Y)));
                p.Put(0, c);
                h.setDirection(0, 2);
                // A mushroom (type 16) puts the hero to sleep: special 2.
                int m = p.D.addPerso(16, 12, new Point(c.X + 1, c.Y), -1);
                h.setDirection(m, 1);
                p.D.launchAction(m, 0);
                Assert.Equal(2, h.getSpecial(0).X);
                Assert.Equal(p.D.Wis, h.getSpecial(0).Y);

                // Thirty-five blows raise the STR of the hero by one.
                int str = h.getSTR(0);
                for (int i = 0; i < 35; i++)
                {
                    h.setLife(m, 100);
                    h.setWait(0, 0, 0);
                    p.D.launchAction(0, 0);
                }
                Assert.Equal(str + 1, h.getSTR(0));
            }
        }
    }
}
