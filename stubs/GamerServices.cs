// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox Live guide, sign-in and
// marketplace), which MonoGame does not have. It is not rebuilt: nobody is signed in, the guide
// opens nothing and the game stays unpaid (trial) unless a test's own call says otherwise.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// True, unpaid. Only a test's own call sets it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// The guide never opens here. Only a test's own call sets it.
        /// </summary>
        public static bool IsVisible { get; internal set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// Nobody is signed in: every slot gives null.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }

        public SignedInGamer this[int index]
        {
            get { return null; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public bool IsSignedInToLive { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
        public GamerPrivilegeSetting AllowCommunication { get; }
    }

    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
