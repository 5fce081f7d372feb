/*
 * Gives the rest of the game one place to reach the score list, the save and load manager, and the
 * online sync manager's state. The score list lives in the main menu's scoreboards, and most
 * methods here simply forward to it, to mSaveLoadManager or to mOnlineManager. Initialize_Scores
 * must run before any save, load or save-device query, because each of those calls into
 * mSaveLoadManager. LoadAllData calls CreateScores when loading fails and then builds the
 * available questions. SaveScore writes only when both a list and a ready save device exist.
 */
using System;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  AskMyAvatarGame_Scores.cs
    //  The game's score list, saving and loading, and the online sync manager's messages
    //***************************************************************************************************
    public partial class AskMyAvatarGame
    {
        /// <summary>
        /// Created by Initialize_Scores, so any save, load, delete or device query made before that
        /// call throws a NullReferenceException.
        /// </summary>
        public SaveLoadManager mSaveLoadManager;

        /// <summary>
        /// Short online status text, held here between SetOnlineSystemMessage and
        /// GetOnlineSystemMessage; it is empty until first set.
        /// </summary>
        string mOnlineSystemMessage = "";
        /// <summary>
        /// The detailed counterpart, stored and returned the same way and also empty until set.
        /// </summary>
        string mOnlineSystemMessage_Detailed = "";

        //***********************************************************
        // Initialize_Scores() -- at start-up, before the online manager is updated
        //***********************************************************
        public void Initialize_Scores()
        {
            mSaveLoadManager = new SaveLoadManager();
            mSaveLoadManager.Initialize(this);
        }

        /////////////////////////////////////////////////////////////////////
        // Scores
        /////////////////////////////////////////////////////////////////////
        public TopScoreListContainer GetScores()
        {
            // The list belongs to the main menu's scoreboards, so this method and AddScoreToList
            // both act on that one object.
            return mMainMenu.mScoreboards.GetScores();
        }

        public void AddScoreToList()
        {
            mMainMenu.mScoreboards.AddScoreToList();
        }

        //***********************************************************
        // SaveScore() -- once there is a list and a save device
        //***********************************************************
        public void SaveScore()
        {
            // With no list or no ready save device, nothing is written and no error is raised, so
            // callers cannot tell from here whether a save took place.
            if (GetScores() != null && IsSaveDeviceReady())
            {
                mSaveLoadManager.SaveScores();
            }
        }

        //***********************************************************
        // LoadAllData() -- the saved list, or an empty one; then the player's questions
        //***********************************************************
        public void LoadAllData()
        {
            // When LoadScores reports false, CreateScores is called instead, so GetScores has a
            // list afterwards in either case.
            if (mSaveLoadManager.LoadScores() == false)
            {
                mMainMenu.mScoreboards.CreateScores();
            }
            // The flag is set whether the list came from the save or from CreateScores, and the
            // questions are built last in both cases.
            mScoresAlreadyLoadedAtPressStartScreen = true;
            mPlayField.mQuestionManager.BuildQuestionsAvailable();
        }

        //***********************************************************
        // GetPercentageOfSameResponses() -- of the players in the list who answered the question,
        // the share in percent who gave this answer; count is how many gave it
        //***********************************************************
        public int GetPercentageOfSameResponses(int question_index, QuestionManager.eQuestionState state, out int count)
        {
            // Always reads the default game mode; the number who gave this answer comes back
            // through count, alongside the returned percentage.
            return GetScores().getPercentageOfSameResponses(TopScoreListContainer.GAME_MODE__DEFAULT, question_index, state, out count);
        }

        public void DEBUG_DeleteScoreFile()
        {
            // Like SaveScore, this does nothing without a ready save device.
            if (IsSaveDeviceReady())
            {
                mSaveLoadManager.DeleteScoreFile();
            }
        }

        public void DEBUG_PopulateRandomScoreEntries()
        {
            mMainMenu.mScoreboards.DEBUG_PopulateRandomScoreEntries();
        }

        public bool IsSaveDeviceReady()
        {
            return mSaveLoadManager.IsSaveDeviceReady();
        }

        public bool IsSaveLoadManagerBusy()
        {
            return mSaveLoadManager.IsBusy();
        }

        /////////////////////////////////////////////////////////////////////
        // Sync manager (through the online manager)
        /////////////////////////////////////////////////////////////////////
        public void InitiateSyncManagerToStart()
        {
            // The sync methods below keep no state of their own, and each one forwards to
            // mOnlineManager.
            mOnlineManager.InitiateSyncManagerToStart();
        }

        public bool IsSyncManagerEnabled()
        {
            return mOnlineManager.IsSyncManagerEnabled();
        }

        public bool IsSyncManagerStopping()
        {
            return mOnlineManager.IsSyncManagerStopping();
        }

        public OnlineDataSyncManager GetSyncManager()
        {
            return mOnlineManager.GetSyncManager();
        }

        public string GetServerName()
        {
            // Goes through GetSyncManager, so it relies on the online manager returning a sync
            // manager.
            return GetSyncManager().GetServerName();
        }

        public int GetBytesPerSecondSent()
        {
            return mOnlineManager.GetBytesPerSecondSent();
        }

        // Stops the sync manager for the game's exit
        public void StopOnlineManagers()
        {
            mOnlineManager.GameIsExiting();
        }

        public string GetOnlineSystemMessage()
        {
            return mOnlineSystemMessage;
        }

        public void SetOnlineSystemMessage(string message)
        {
            mOnlineSystemMessage = message;
        }

        public string GetOnlineSystemMessage_Detailed()
        {
            return mOnlineSystemMessage_Detailed;
        }

        public void SetOnlineSystemMessage_Detailed(string message)
        {
            mOnlineSystemMessage_Detailed = message;
        }
    }
}
