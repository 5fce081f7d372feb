// Stand-in for the gamer part of XNA 4.0's GamerServices: gamers and the signed-in profile, its
// privileges, presence and friends, and the sign-in and sign-out events. A plain stand-in: there is
// one local profile and no online service; it counts as signed in to Live with every online
// privilege so the game's online paths run, but nothing goes over a network and it has no friends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone,
    }

    public enum GamerPresenceMode
    {
        None,
        PressStartToPlay,
        AtMenu,
        InGame,
    }

    /////////////////////////////////////////////////////////////////////////////
    public abstract class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();

        string mGamertag;
        public string Gamertag { get { return mGamertag; } }

        protected Gamer(string gamertag)
        {
            mGamertag = gamertag;
        }
    }

    //
    // The signed-in gamers by controller; null where nobody is signed in.
    //
    public class SignedInGamerCollection
    {
        internal SignedInGamer[] mGamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index] { get { return mGamers[(int)index]; } }
    }

    public class FriendGamer : Gamer
    {
        internal FriendGamer(string gamertag) : base(gamertag)
        {
        }
    }

    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection(IList<FriendGamer> friends) : base(friends)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
        public GamerPrivilegeSetting AllowCommunication { get { return GamerPrivilegeSetting.Everyone; } }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        PlayerIndex mPlayerIndex;
        public PlayerIndex PlayerIndex { get { return mPlayerIndex; } }

        public bool IsSignedInToLive { get { return true; } }

        GamerPrivileges mPrivileges = new GamerPrivileges();
        public GamerPrivileges Privileges { get { return mPrivileges; } }

        GamerPresence mPresence = new GamerPresence();
        public GamerPresence Presence { get { return mPresence; } }

        SignedInGamer(PlayerIndex player_index, string gamertag) : base(gamertag)
        {
            mPlayerIndex = player_index;
        }

        // There is no friends service here, so the list is empty.
        public FriendCollection GetFriends()
        {
            return new FriendCollection(new List<FriendGamer>());
        } // end function GetFriends

        //
        // Signs a profile with this gamertag in at this controller and raises SignedIn. When someone
        // is signed in there already, that gamer stays and is returned, and no event is raised.
        //
        public static SignedInGamer SignIn(PlayerIndex playerIndex, string gamertag)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer == null)
            {
                gamer = new SignedInGamer(playerIndex, gamertag);
                SignedInGamers.mGamers[(int)playerIndex] = gamer;
                if (SignedIn != null)
                {
                    SignedIn(null, new SignedInEventArgs(gamer));
                }
            }
            return gamer;
        } // end function SignIn

        //
        // Signs out whoever is signed in at this controller and raises SignedOut; nothing when nobody is.
        //
        public static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer != null)
            {
                SignedInGamers.mGamers[(int)playerIndex] = null;
                if (SignedOut != null)
                {
                    SignedOut(null, new SignedOutEventArgs(gamer));
                }
            }
        } // end function SignOut
    }
}
