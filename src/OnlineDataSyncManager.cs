/*
 * Update drives a state machine that repeats one cycle: find or host a session, exchange records,
 * leave, sleep, then search again. FindOrHostSession joins the first session it finds as a client
 * and starts exchanging at once, or it creates a session as host and waits for peers until mTimer
 * runs out. The waiting and sleeping states share the countdown in mTimer. The target is called in
 * a fixed order: startSynchronization, prepareForSending, then record writes and reads, then
 * endSynchronization. A stop can wait for a running exchange to end, and its callback runs once
 * the state is stopped.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  OnlineDataSyncManager.cs
    //  Shares a sync target (the score list) with other consoles: finds a session or hosts one,
    //  exchanges transfer records with the peers, leaves, sleeps, and starts over
    //***************************************************************************************************
    public class OnlineDataSyncManager : GameComponent
    {
        /// <summary>
        /// The role in the current session; LeaveSession sets it back to NONE, so it is NONE
        /// whenever no session is held.
        /// </summary>
        public enum eSyncMode
        {
            MODE__NONE,
            MODE__HOST,
            MODE__CLIENT,
        };

        /// <summary>
        /// Update switches on these; in STOPPED it does nothing at all, and the same holds while
        /// paused.
        /// </summary>
        public enum eSyncState
        {
            STATE__STOPPED,
            STATE__FINDING_SESSION,
            STATE__WAITING_FOR_PEERS,
            STATE__EXCHANGING,
            STATE__SLEEPING,
        };

        // How long a host waits for peers before it leaves
        const float HOST_WAIT_SECONDS = 10.0f;
        // Transfer records put in one packet; one packet is sent per update
        const int RECORDS_PER_PACKET = 50;

        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        eSyncMode mMode = eSyncMode.MODE__NONE;
        eSyncState mState = eSyncState.STATE__STOPPED;

        public eSyncMode MyMode
        {
            get { return mMode; }
        }

        public eSyncState MyState
        {
            get { return mState; }
        }

        /// <summary>
        /// How many remote gamers make a full session; the host creates its session with one more
        /// slot, for itself.
        /// </summary>
        int mNumPeers;
        SignedInGamer mGamer;
        IOnlineSyncTarget mTarget;
        NetworkSession mSession;
        PacketWriter mPacketWriter = new PacketWriter();
        PacketReader mPacketReader = new PacketReader();

        /// <summary>
        /// Counted down by Update every frame in every state. FindOrHostSession sets it to
        /// HOST_WAIT_SECONDS and LeaveSessionAndSleep to mSleepDuration; GetAction shows its whole
        /// seconds.
        /// </summary>
        TimeSpan mTimer;
        /// <summary>
        /// Copied into mTimer only when a sleep begins, so a change from the two
        /// SetSleepDurationTime methods affects the next sleep, not the current one.
        /// </summary>
        TimeSpan mSleepDuration = TimeSpan.FromSeconds(Globals.ONLINE_SLEEP_DURATION_DURING_MENUS);
        bool mIsPaused;
        /// <summary>
        /// Cleared only when a search begins, so a change reported during an exchange is still set
        /// when the sleep starts, and that sleep ends on the next Update.
        /// </summary>
        bool mDataChanged;

        /// <summary>
        /// A deferred stop: set by stop, and cleared by FinishStopping after it leaves the session.
        /// </summary>
        bool mIsStopping;
        Action mStopCallback;

        /// <summary>
        /// Reset by StartExchange. mNumPeersDone counts "done" packets from all peers together.
        /// </summary>
        bool mAllRecordsSent;
        int mNumPeersDone;
        int mNumRecordsSent;
        int mNumRecordsReceived;

        /// <summary>
        /// Bytes are counted as they are sent, and the total is published once per second.
        /// </summary>
        int mBytesSentThisSecond;
        int mBytesPerSecondSent;
        TimeSpan mBytesTimer;

        //***********************************************************
        // OnlineDataSyncManager() -- num_peers: how many other consoles a session holds
        //***********************************************************
        public OnlineDataSyncManager(int num_peers, AskMyAvatarGame askmyavatar)
            : base(askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
            mNumPeers = num_peers;
        }

        //***********************************************************
        // start() -- only where the player may connect to the servers
        //***********************************************************
        public void start(SignedInGamer gamer, IOnlineSyncTarget target)
        {
            // When the player may not connect, nothing changes; a manager that is already running
            // keeps its gamer, target and state.
            if (AskMyAvatarGame.mOnlineManager.IsPlayerAllowedToConnectToServers() == false)
            {
                return;
            }

            mGamer = gamer;
            mTarget = target;
            mIsStopping = false;
            mIsPaused = false;
            // The search itself happens in the next Update.
            mState = eSyncState.STATE__FINDING_SESSION;
        } // end function start

        //***********************************************************
        // stop() -- finish_exchange lets a running exchange end first; callback runs once stopped
        //***********************************************************
        public void stop(Action callback, bool finish_exchange)
        {
            mStopCallback = callback;
            mIsStopping = true;
            // With finish_exchange during an exchange, the state stays EXCHANGING with mIsStopping
            // set, and UpdateExchange calls FinishStopping when the exchange ends. In any other
            // state the stop happens at once.
            if (finish_exchange == false || mState != eSyncState.STATE__EXCHANGING)
            {
                FinishStopping();
            }
        } // end function stop

        void FinishStopping()
        {
            // Pairs the startSynchronization of a running exchange; in other states the target has
            // no open synchronization to end.
            if (mState == eSyncState.STATE__EXCHANGING)
            {
                mTarget.endSynchronization();
            }
            LeaveSession();
            mState = eSyncState.STATE__STOPPED;
            mIsStopping = false;
            SetMessages("", "Sync Manager stopped.");

            // Cleared before the call, so a callback that calls stop again keeps the callback it
            // sets.
            Action callback = mStopCallback;
            mStopCallback = null;
            if (callback != null)
            {
                callback();
            }
        } // end function FinishStopping

        public bool isStopping()
        {
            return mIsStopping;
        }

        public bool IsEnabled()
        {
            // True while sleeping or waiting as well as while exchanging.
            return mState != eSyncState.STATE__STOPPED;
        }

        public void PauseSystem(bool pause)
        {
            // While paused, Update returns early, so timers stop counting and the byte rate is not
            // refreshed.
            mIsPaused = pause;
        }

        public bool IsSystemPaused()
        {
            return mIsPaused;
        }

        public void SetSleepDurationTime_ForMenus()
        {
            mSleepDuration = TimeSpan.FromSeconds(Globals.ONLINE_SLEEP_DURATION_DURING_MENUS);
        }

        public void SetSleepDurationTime_ForGame()
        {
            mSleepDuration = TimeSpan.FromSeconds(Globals.ONLINE_SLEEP_DURATION_DURING_GAME);
        }

        public int GetBytesPerSecondSent()
        {
            return mBytesPerSecondSent;
        }

        // The target's data changed: a sleep ends early so the change is shared soon
        public void notifyDataChanged()
        {
            mDataChanged = true;
        }

        //***********************************************************
        // GetServerName() -- the gamertag of the session's host
        //***********************************************************
        public string GetServerName()
        {
            return (mSession == null) ? "None" : mSession.Host.Gamertag;
        }

        //***********************************************************
        // GetAction()
        //***********************************************************
        public string GetAction()
        {
            switch (mState)
            {
                case eSyncState.STATE__FINDING_SESSION:
                    return "Finding a session";
                case eSyncState.STATE__WAITING_FOR_PEERS:
                    return "Hosting, waiting for players (" + (int)mTimer.TotalSeconds + "s)";
                case eSyncState.STATE__EXCHANGING:
                    return "Exchanging: sent " + mNumRecordsSent + ", received " + mNumRecordsReceived;
                case eSyncState.STATE__SLEEPING:
                    return "Sleeping (" + (int)mTimer.TotalSeconds + "s)";
                default:
                    return "Stopped";
            }
        } // end function GetAction

        void SetMessages(string message, string detailed_message)
        {
            AskMyAvatarGame.SetOnlineSystemMessage(message);
            AskMyAvatarGame.SetOnlineSystemMessage_Detailed(detailed_message);
        }

        //***********************************************************
        // Update()
        //***********************************************************
        public override void Update(GameTime game_time)
        {
            if (mState == eSyncState.STATE__STOPPED || mIsPaused)
            {
                return;
            }

            // For example, packets of 200, 200 and 150 bytes within one second are published as
            // 550. The reset to zero drops any time past the full second.
            mBytesTimer += game_time.ElapsedGameTime;
            if (mBytesTimer >= TimeSpan.FromSeconds(1))
            {
                mBytesPerSecondSent = mBytesSentThisSecond;
                mBytesSentThisSecond = 0;
                mBytesTimer = TimeSpan.Zero;
            }

            mTimer -= game_time.ElapsedGameTime;

            switch (mState)
            {
                case eSyncState.STATE__FINDING_SESSION:
                    FindOrHostSession();
                    break;

                case eSyncState.STATE__WAITING_FOR_PEERS:
                    // The exchange starts as soon as enough remote gamers have joined; otherwise
                    // the host gives up when HOST_WAIT_SECONDS have passed.
                    if (mSession.RemoteGamers.Count >= mNumPeers)
                    {
                        StartExchange();
                    }
                    else if (mTimer <= TimeSpan.Zero)
                    {
                        LeaveSessionAndSleep();
                    }
                    break;

                case eSyncState.STATE__EXCHANGING:
                    UpdateExchange();
                    break;

                case eSyncState.STATE__SLEEPING:
                    // A data change ends the sleep early, before the timer runs out.
                    if (mTimer <= TimeSpan.Zero || mDataChanged)
                    {
                        mState = eSyncState.STATE__FINDING_SESSION;
                    }
                    break;
            }
        } // end function Update

        //***********************************************************
        // FindOrHostSession()
        //***********************************************************
        void FindOrHostSession()
        {
            // Cleared here so that only changes reported from now on end the next sleep.
            mDataChanged = false;

            // NetworkSession.Find is synchronous, so this Update waits until the search returns.
            ReadOnlyCollection<AvailableNetworkSession> sessions = NetworkSession.Find(mGamer);
            if (sessions.Count > 0)
            {
                // A client starts exchanging right away, with whoever is already in the session.
                mSession = NetworkSession.Join(sessions[0]);
                mMode = eSyncMode.MODE__CLIENT;
                SetMessages("Connected to other players.", "Joined the session of " + GetServerName() + ".");
                StartExchange();
            }
            else
            {
                mSession = NetworkSession.Create(mGamer, mNumPeers + 1);
                mMode = eSyncMode.MODE__HOST;
                mTimer = TimeSpan.FromSeconds(HOST_WAIT_SECONDS);
                mState = eSyncState.STATE__WAITING_FOR_PEERS;
                SetMessages("Looking for other players...", "Hosting a session, waiting for players.");
            }
        } // end function FindOrHostSession

        //***********************************************************
        // StartExchange()
        //***********************************************************
        void StartExchange()
        {
            // If the target refuses, no exchange starts; the manager leaves the session and
            // sleeps.
            if (mTarget.startSynchronization() == false)
            {
                LeaveSessionAndSleep();
                return;
            }

            mTarget.prepareForSending();
            mAllRecordsSent = false;
            mNumPeersDone = 0;
            mNumRecordsSent = 0;
            mNumRecordsReceived = 0;
            mState = eSyncState.STATE__EXCHANGING;
            SetMessages("Sharing answers with other players...", "Exchanging records with " + mSession.RemoteGamers.Count + " player(s).");
        } // end function StartExchange

        //***********************************************************
        // UpdateExchange() -- a packet is a bool "done" followed, when false, by records
        //***********************************************************
        void UpdateExchange()
        {
            // Only the first local gamer sends and receives.
            LocalNetworkGamer local_gamer = mSession.LocalGamers[0];

            // Drains every packet waiting this frame. The leading bool is the sender's "done"
            // flag; the rest of the packet is read as records until its end, so a "done" packet
            // carries none.
            while (local_gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                local_gamer.ReceiveData(mPacketReader, out sender);
                if (mPacketReader.ReadBoolean() == true)
                {
                    mNumPeersDone++;
                }
                while (mPacketReader.Position < mPacketReader.Length)
                {
                    mTarget.readTransferRecord(mPacketReader);
                    mNumRecordsReceived++;
                }
            }

            // One packet of up to RECORDS_PER_PACKET records goes out per update. With 120
            // records, the packets hold 50, then 50, then 20, and the third is followed by a
            // "done" packet. With exactly 100, a third packet with no records goes out before
            // "done".
            if (mAllRecordsSent == false)
            {
                int num_records = 0;
                mPacketWriter.Write(false);
                while (num_records < RECORDS_PER_PACKET && mTarget.writeTransferRecord(mPacketWriter))
                {
                    num_records++;
                }
                SendPacket(local_gamer);
                mNumRecordsSent += num_records;

                if (num_records < RECORDS_PER_PACKET)
                {
                    mAllRecordsSent = true;
                    mPacketWriter.Write(true);
                    SendPacket(local_gamer);
                }
            }

            // Done when everything went both ways, or when a peer left
            if ((mAllRecordsSent && mNumPeersDone >= mNumPeers) || mSession.RemoteGamers.Count < mNumPeers)
            {
                // A peer leaving also ends the exchange, even when not all records have gone both
                // ways.
                mTarget.endSynchronization();
                SetMessages("", "Exchanged records: sent " + mNumRecordsSent + ", received " + mNumRecordsReceived + ".");
                LeaveSessionAndSleep();
                // LeaveSessionAndSleep has already left EXCHANGING, so FinishStopping does not end
                // the synchronization a second time.
                if (mIsStopping)
                {
                    FinishStopping();
                }
            }
        } // end function UpdateExchange

        void SendPacket(LocalNetworkGamer local_gamer)
        {
            // The length is read before SendData.
            mBytesSentThisSecond += mPacketWriter.Length;
            local_gamer.SendData(mPacketWriter);
        }

        /// <summary>
        /// Does nothing to the session when none is held, so it can be called from any state.
        /// </summary>
        void LeaveSession()
        {
            if (mSession != null)
            {
                mSession.Dispose();
                mSession = null;
            }
            mMode = eSyncMode.MODE__NONE;
        }

        void LeaveSessionAndSleep()
        {
            LeaveSession();
            mTimer = mSleepDuration;
            mState = eSyncState.STATE__SLEEPING;
        }
    }
}
