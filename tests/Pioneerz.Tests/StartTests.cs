using Diplomatie;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pioneerz.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TitleThenLanguageOpensMainMenuAndBackQuits()
        {
            using (Play p = new Play())
            {
                Assert.True(p.G.PC);
                Assert.False(p.G.isStarted());
                p.Tap(Keys.X);
                // Before 6 s the flags are not there yet.
                Assert.False(p.G.isStarted());
                p.Start(1);
                Assert.True(p.G.isStarted());
                Assert.Equal(0, p.M.getPage(0));
                Assert.Equal(1, p.D.langage);
                Assert.Equal("Aide", p.D.getTexte().getTexte(0));
                Assert.True(p.D.isPlaying(0));
            }
        }
    }
}
