using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;



namespace AskMyAvatar
{
    public class OnlineManager
    {
        // So we know what to put in our leader boards.
        private string mSignedInGamerTag = "";
        private string mSignedInGamerTag_Previous = "";

        public bool mSignInRequired = true;

        private bool LoadAllDataOnlyOncePerSignIn = true;

        private int MAX_FAIL_SAFE_COUNTER = 1000;

        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        //this gives us our gamer sync service
        public OnlineDataSyncManager mSyncManager;
        private bool mStartSyncManager;
        private bool mSyncManagerEnabled;

        private bool mIsActive;

        public SignedInGamer mSignedInPlayer;

        private bool mPressStartActivated;
        private bool mSyncManagerWasEnabled;     

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;

            mSyncManager = new OnlineDataSyncManager(1, AskMyAvatarGame);
            AskMyAvatarGame.Components.Add(mSyncManager);

            mStartSyncManager = false;
            mSyncManagerEnabled = false;

            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);

            Init();
        }

        public void Init()
        {
            mIsActive = false;


            mSignedInPlayer = null; // Clear, in case we are back at the main menu.
            mSignedInGamerTag = "";
            mSignedInGamerTag_Previous = "";

            mPressStartActivated = false;

            mSignInRequired = true;
            LoadAllDataOnlyOncePerSignIn = true;
        }

        public void Update(GameTime game_time)
        {
            // No sign-in required if we stay at the "Press Start" screen.
            if (mPressStartActivated == false)
            {
                return;
            }


            // Here we're making sure a user has signed in before we spend time connecting.
            if (mSignInRequired == true)
            {
                PlayerIndex playerIndex = AskMyAvatarGame.GetPlayerIndex();
                mSignedInPlayer = Gamer.SignedInGamers[playerIndex];

                if (mSignedInPlayer == null)
                {
                    // The sign-in prompt is shown only while the Guide is closed, since the Guide
                    // shows one dialog at a time. Update keeps retrying each frame until a player
                    // is present.
                    if (Guide.IsVisible == false)
                    {
                        Guide.ShowSignIn(1, false); 
                    }

                    return;
                }
                else
                {
                    // Setup waits until the Guide closes, so it does not run while the sign-in
                    // dialog is still open.
                    if (Guide.IsVisible == false)
                    {
                        mSignInRequired = false;

                        mSignedInGamerTag = mSignedInPlayer.Gamertag;

                        // Indicate to the game that we want to load fresh scores, etc.
                        if (mSignedInGamerTag_Previous != mSignedInGamerTag)
                        {
                            AskMyAvatarGame.mScoresAlreadyLoadedAtPressStartScreen = false;
                            AskMyAvatarGame.mAvatarsNeedToBeLoaded = true;

                            mSignedInGamerTag_Previous = mSignedInGamerTag;
                        }

                        mIsActive = true;

                        InitiateSyncManagerToStart();

                        // This should need doing once only, but let's do it often.
                        // If it's already been done, then this should do nothing.
                        AskMyAvatarGame.mSaveLoadManager.InitializeEasyStorage();
                    }
                }
            }


            if (mStartSyncManager == true)
            {
                StartSyncManager();
            }
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }

        public void PressStartActivated()
        {
            mPressStartActivated = true;

            mSignInRequired = true;
            LoadAllDataOnlyOncePerSignIn = true;
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs args)
        {
            // An already-tracked player is kept. A second profile signing in does not replace it.
            if (mSignedInPlayer != null)
            {
                return;
            }

            //we might sign in after game bootup if we disconnected from Live in a previous session.
            //we should now start sync manager since we are connected to live

            PlayerIndex playerIndex = AskMyAvatarGame.GetPlayerIndex();
            mSignedInPlayer = Gamer.SignedInGamers[playerIndex];

            if (mSignedInPlayer != null)
            {
                mSignedInGamerTag = mSignedInPlayer.Gamertag;
                mSignedInGamerTag_Previous = mSignedInGamerTag;

                // Indicate to the game that we want to load fresh scores, etc.
                AskMyAvatarGame.mScoresAlreadyLoadedAtPressStartScreen = false;
                AskMyAvatarGame.mAvatarsNeedToBeLoaded = true;

                // The sync manager is started only once Update has activated the session. Before
                // that, a sign-in only records the gamertag.
                if (mIsActive == true)
                {
                    InitiateSyncManagerToStart();
                }
            }
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs args)
        {
            // A null args, or the tracked gamer signing out, resets the game. Sign-outs by other
            // profiles are ignored.
            if (args != null && args.Gamer != this.AskMyAvatarGame.GetSignedInGamer())
                return;

            SignPlayerOut();
            this.AskMyAvatarGame.ResetToPressStartScreen(this.AskMyAvatarGame.mLastGameTime);
        }

        // public version of it so we can call it from elsewhere when needed
        public void SignPlayerOut()
        {
            StopSyncManager();

            // Put the player offline
            AskMyAvatarGame.SetRichPresence(GamerPresenceMode.None);

            mSignedInPlayer = null;
            mSignedInGamerTag = "";

            mPressStartActivated = false;

            mSignInRequired = true;
            LoadAllDataOnlyOncePerSignIn = true;
        }

        public SignedInGamer GetSignedInGamer()
        {
            return mSignedInPlayer;
        }

        public string GetSignedInGamerTag()
        {
            return mSignedInGamerTag;
        }

        public SignedInGamer GetSignedInPlayer()
        {
            return mSignedInPlayer;
        }

        public void SetSleepDurationTime_ForMenus()
        {
            mSyncManager.SetSleepDurationTime_ForMenus();
        }

        public void SetSleepDurationTime_ForGame()
        {
            mSyncManager.SetSleepDurationTime_ForGame();
        }

        public int GetBytesPerSecondSent()
        {
            return mSyncManager.GetBytesPerSecondSent();
        }

        public bool IsEnabled()
        {
            return mSyncManager.IsEnabled();
        }

        public OnlineDataSyncManager GetSyncManager()
        {
            return mSyncManager;
        }

        //call this one from outside to tell sync manager to 
        //start the next time our update is called
        public void InitiateSyncManagerToStart()
        {
            mStartSyncManager = true;
        }
        
        //this function will only actually start the sync manager
        //when everything is ready - and connected
        private void StartSyncManager()
        {
            if (mSyncManagerEnabled == true)
            {
                mSyncManagerWasEnabled = true;
            }

            //bail if we are not properly connected to live
            //we will call this function again next time around until we are
            if (IsPlayerAllowedToConnectToServers() == false)
            {
                if (mSyncManagerEnabled == true)
                {
                    StopSyncManager();
                    mSyncManagerEnabled = false;
                }

                if (mSignedInPlayer != null)
                {
                    if (AskMyAvatarGame.IsSaveDeviceReady() == true)
                    {
                        AskMyAvatarGame.LoadAllData();

                        // Since we're logged in but lack permissions to connect to Xbox Live, at least
                        // we attempt loading the scores and avatars in the system cache.
                        mStartSyncManager = false;
                    }
                }
                else
                {
                    mStartSyncManager = false;
                }

                return;
            }

            //bail early if save device is not enabled yet
            //we will get back here in Update until the device is ready
            if (AskMyAvatarGame.IsSaveDeviceReady() == true && mSyncManager.isStopping() == false)
            {
                // LoadAllData runs at most once per sign-in, and this flag is re-armed by
                // PressStartActivated, Init and SignPlayerOut.
                if (LoadAllDataOnlyOncePerSignIn == true)
                {
                    LoadAllDataOnlyOncePerSignIn = false;
                    AskMyAvatarGame.LoadAllData();
                }

                mStartSyncManager = false;
            }
            else
            {
                return;
            }
            
            //finally! everything is ready, so let's start our gamer services
            //pass in the pointer to the main scores
            if (IsPlayerAllowedToConnectToServers() == true && mSyncManagerEnabled == false)
            {
                // If no scores exist yet, start is skipped, and the request has already been
                // cleared above, so sync stays off until it is requested again.
                if (AskMyAvatarGame.GetScores() != null)
                {
                    mSyncManager.start(mSignedInPlayer, AskMyAvatarGame.GetScores());
                    mSyncManagerEnabled = true;
                }

                mSyncManagerWasEnabled = false;
            }
        }

        public bool IsPlayerAllowedToConnectToServers()
        {
            if (AskMyAvatarGame.IsTrialMode() == false && mSignedInPlayer != null)
            {
                if (mSignedInPlayer.IsSignedInToLive == true && mSignedInPlayer.Privileges.AllowOnlineSessions == true)
                {
                    // The player is allowed to connect to Live servers.
                    return true;
                }
            }

            return false;
        }

        public void StopSyncManager()
        {
            int num_calls = 0;
            // A default GameTime is passed because this runs outside the game loop.
            GameTime game_time = new GameTime();

            // This pumps the sync manager by hand so a pending stop can finish. It is capped at
            // MAX_FAIL_SAFE_COUNTER iterations so it cannot spin forever.
            while (mSyncManager.isStopping() == true)
            {
                mSyncManager.Update(game_time);

                num_calls++;

                if (num_calls > MAX_FAIL_SAFE_COUNTER)
                {
                    break;
                }
            }

            if (mSyncManagerEnabled == true && mSyncManager != null)
            {
                if (mSyncManager.isStopping() == false)
                {
                    mSyncManager.stop(null, false);
                }
            }

            mSyncManagerEnabled = false;
        }

        public void PauseSyncManager(bool state)
        {
            if (mSyncManagerEnabled == true && mSyncManager != null)
            {
                if (mSyncManager.isStopping() == false)
                {
                    mSyncManager.PauseSystem(state);

                    if (state == true)
                    {
                        AskMyAvatarGame.SetOnlineSystemMessage_Detailed("Pausing the Sync Manager.");
                    }
                    else
                    {
                        AskMyAvatarGame.SetOnlineSystemMessage_Detailed("Resuming the Sync Manager.");
                    }
                }
            }
        }

        public bool IsSyncManagerStopping()
        {
            bool stopping = false;

            if (mSyncManagerEnabled == true && mSyncManager != null)
            {
                stopping = mSyncManager.isStopping();
            }

            return stopping;
        }

        public bool IsSyncManagerPaused()
        {
            bool paused = false;

            if (mSyncManagerEnabled == true && mSyncManager != null)
            {
                paused = mSyncManager.IsSystemPaused();
            }

            return paused;
        }
        
        public bool IsSyncManagerEnabled()
        {
            return mSyncManagerEnabled;
        }

        //----------------------------------------------------------------------
        // Interface from the game
        //----------------------------------------------------------------------

        public void GameStart(GameTime game_time)
        {
        }

        public void GameEnd()
        {
        }

        public void GameIsExiting()
        {
            if (mSyncManager.isStopping() == false)
            {
                // The game exits from the stop callback, after the sync manager finishes. If a
                // stop is already running, Exit is not requested here.
                mSyncManager.stop(delegate()
                {
                    this.AskMyAvatarGame.Exit();
                }, true);
            }

            mSyncManagerEnabled = false;

            mIsActive = false;
        }

        public bool IsActive()
        {
            return mIsActive;
        }


        #region Draw Methods

        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            IsActive();
        }

        #endregion

    }
}
