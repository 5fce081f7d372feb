// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (packets and network sessions), which MonoGame
// does not have. A plain stand-in: sessions live within one process only. A session that one
// gamer hosts can be found and joined by another gamer in the same process, and the packets one
// sends the others receive, in order. Nothing goes over a network and nothing listens on a port.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    //////////////////////////////////////////////////////////////////////////
    // PacketWriter: the data of one packet being written
    //////////////////////////////////////////////////////////////////////////
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        // Takes the written bytes and empties the writer for the next packet
        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // PacketReader: the data of the last packet received
    //////////////////////////////////////////////////////////////////////////
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        public int Position
        {
            get { return (int)BaseStream.Position; }
        }

        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // NetworkGamer / LocalNetworkGamer: a member of a session
    //////////////////////////////////////////////////////////////////////////
    public class NetworkGamer
    {
        public string Gamertag { get; private set; }

        internal NetworkGamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal NetworkSession mSession;
        Queue<KeyValuePair<NetworkGamer, byte[]>> mInbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(string gamertag, NetworkSession session)
            : base(gamertag)
        {
            mSession = session;
        }

        public bool IsDataAvailable
        {
            get { lock (mInbox) { return mInbox.Count > 0; } }
        }

        // Sends the writer's packet to every other gamer in the session, and empties the writer
        public void SendData(PacketWriter data)
        {
            byte[] packet = data.TakeData();
            foreach (LocalNetworkGamer gamer in mSession.RemoteGamers)
            {
                lock (gamer.mInbox)
                {
                    gamer.mInbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
                }
            }
        }

        // Puts the oldest packet received into the reader; returns its length
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet;
            lock (mInbox)
            {
                packet = mInbox.Dequeue();
            }
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // AvailableNetworkSession: a session found by Find, to Join
    //////////////////////////////////////////////////////////////////////////
    public class AvailableNetworkSession
    {
        internal SessionInfo mInfo;
        internal SignedInGamer mFinder;

        public string HostGamertag
        {
            get { return mInfo.mHost.Gamertag; }
        }
    }

    // What the members of one session share
    internal class SessionInfo
    {
        public List<LocalNetworkGamer> mGamers = new List<LocalNetworkGamer>();
        public LocalNetworkGamer mHost;
        public int mMaxGamers;
    }

    //////////////////////////////////////////////////////////////////////////
    // NetworkSession: one member's view of a session
    //////////////////////////////////////////////////////////////////////////
    public class NetworkSession : IDisposable
    {
        // The sessions hosted in this process that are still open
        static List<SessionInfo> sHostedSessions = new List<SessionInfo>();

        SessionInfo mInfo;
        LocalNetworkGamer mLocalGamer;

        NetworkSession(SessionInfo info, SignedInGamer gamer)
        {
            mInfo = info;
            mLocalGamer = new LocalNetworkGamer(gamer.Gamertag, this);
            info.mGamers.Add(mLocalGamer);
        }

        public static NetworkSession Create(SignedInGamer local_gamer, int max_gamers)
        {
            lock (sHostedSessions)
            {
                SessionInfo info = new SessionInfo();
                info.mMaxGamers = max_gamers;
                NetworkSession session = new NetworkSession(info, local_gamer);
                info.mHost = session.mLocalGamer;
                sHostedSessions.Add(info);
                return session;
            }
        }

        // The sessions of other gamers that have room for one more
        public static ReadOnlyCollection<AvailableNetworkSession> Find(SignedInGamer local_gamer)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (sHostedSessions)
            {
                foreach (SessionInfo info in sHostedSessions)
                {
                    if (info.mGamers.Count < info.mMaxGamers && info.mHost.Gamertag != local_gamer.Gamertag)
                    {
                        AvailableNetworkSession available = new AvailableNetworkSession();
                        available.mInfo = info;
                        available.mFinder = local_gamer;
                        found.Add(available);
                    }
                }
            }
            return found.AsReadOnly();
        }

        public static NetworkSession Join(AvailableNetworkSession available)
        {
            lock (sHostedSessions)
            {
                return new NetworkSession(available.mInfo, available.mFinder);
            }
        }

        public bool IsHost
        {
            get { return mInfo.mHost == mLocalGamer; }
        }

        public NetworkGamer Host
        {
            get { return mInfo.mHost; }
        }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new List<LocalNetworkGamer> { mLocalGamer }.AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkGamer> RemoteGamers
        {
            get
            {
                lock (sHostedSessions)
                {
                    return mInfo.mGamers.FindAll(g => g != mLocalGamer).ConvertAll(g => (NetworkGamer)g).AsReadOnly();
                }
            }
        }

        // Leaves the session; when the host leaves, the session ends for everyone
        public void Dispose()
        {
            lock (sHostedSessions)
            {
                if (IsHost)
                {
                    sHostedSessions.Remove(mInfo);
                    mInfo.mGamers.Clear();
                }
                mInfo.mGamers.Remove(mLocalGamer);
            }
        }
    }
}
