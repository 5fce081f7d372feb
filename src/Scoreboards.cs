/*
 * Runs the high score screen: it loads and sizes the panel texture, turns controller and keyboard
 * input into paging, filter and view changes, and draws either a ranked score table or
 * per-question response percentages. Input handling and drawing share mCurrentScoreboardPage,
 * mFilterState and mDataDisplaying, so a change made in Update shows in the next DrawText.
 * Initialize must run first because every other method reaches the game through AskMyAvatarGame,
 * and LoadContent must run before drawing because the texture size sets the column positions. The
 * score container comes from one of the CreateScores overloads and is read from there on. Update
 * returns false only when Back is pressed, after the screen has reset its page and filter. Users
 * who are not signed in, or who are in trial mode, see a locked message instead of the data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AskMyAvatar
{
    //***************************************************************************************************
    //  Scoreboards.cs 
    //  A class to represent all the scoreboards and waiting message
    //***************************************************************************************************
    public class Scoreboards : IAudioEmitter
    {
        /// <summary>
        /// Game instance behind the AskMyAvatarGame property; Initialize sets it, and input, audio,
        /// fonts and screen size are all read through it.
        /// </summary>
        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        //*** Iaudioemitter variables ***
        protected Vector3 position;
        protected Vector3 forward;
        protected Vector3 up;
        protected Vector3 velocity;

        /// <summary>
        /// Position, Forward, Up and Velocity are the IAudioEmitter members; nothing in this class
        /// writes them, so they hold whatever outside code sets, and Velocity can only be set from
        /// inside this class or a subclass.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }


        /// <summary>
        /// Rows per page in both views; every page calculation divides by this, so page p covers
        /// entries p*13 to p*13+12.
        /// </summary>
        private const int MAX_SCORE_ENTRIES_IN_LARGE_VIEW = 13;
        /// <summary>
        /// Alpha bounds, on the byte scale, for the pulsing online message;
        /// DisplayOnlineSystemMessage clamps mOnlineInfoTransparency between them.
        /// </summary>
        const float MIN_TRANSPARENCY = 75;
        const float MAX_TRANSPARENCY = 255;

        /// <summary>
        /// Title position as fractions of the screen size; on a 1280x720 screen the title starts at
        /// about (384, 187).
        /// </summary>
        const float SCOREBOARD_MENU_TEXT_HEADER_X = 0.3f;
        const float SCOREBOARD_MENU_TEXT_HEADER_Y = 0.261f;

        /// <summary>
        /// Top-left of the scoreboard texture as fractions of the screen size; the columns, the
        /// debug line and the filter label are placed relative to this point.
        /// </summary>
        const float SCOREBOARD_TEXTURE_POS_X = 0.28f;
        const float SCOREBOARD_TEXTURE_POS_Y = 0.25f;

        /// <summary>
        /// Header and first-row Y positions are fractions of the screen height, not of the texture,
        /// so they do not follow the scaled texture height.
        /// </summary>
        const float SCOREBOARD_HEADER_POS_Y = 0.328f;
        const float SCOREBOARD_TEXT_POS_Y = 0.38f;

        /// <summary>
        /// Column X positions are fractions of the scaled texture width, added to the texture's
        /// left edge.
        /// </summary>
        const float SCOREBOARD_PLACE_POS_X = 0.025f;
        const float SCOREBOARD_GAMERTAG_POS_X = 0.10f;
        const float SCOREBOARD_QUESIONS_ANSWERED_POS_X = 0.38f;

        // NOTE: the info field is strings of numbers that are too long to fit just right, so scoot it left a little
        const float SCOREBOARD_QUESIONS_INFO_POS_X = 0.965f;

        /// <summary>
        /// Anchor for the filter label as fractions of the texture size; the label's measured size
        /// is subtracted from it, so the text ends at this point.
        /// </summary>
        const float SCOREBOARD_FILTER_TEXT_POS_X = 0.915f;
        const float SCOREBOARD_FILTER_TEXT_POS_Y = 0.08f;

        /// <summary>
        /// The header line starts at this fraction of the texture size; 833 is a pixel length added
        /// to the start X.
        /// </summary>
        const float SCOREBOARD_HEADER_DEBUG_LINE_X = 0.025f;
        const float SCOREBOARD_HEADER_DEBUG_LINE_Y = 0.215f;
        const int SCOREBOARD_HEADER_DEBUG_LINE_LEN = 833;
        /// <summary>
        /// In hi-def the line's end X is set to this pixel value directly rather than added to the
        /// start X.
        /// </summary>
        int SCOREBOARD_HEADER_DEBUG_LINE_LEN_HI_DEF = 1820;

        // Extra stuff for QUESTION DATA mode
        const float SCOREBOARD_QUESTION_POS_X = 0.090f;
        /// <summary>
        /// Column X positions for the questions view, as fractions of the texture width, like the
        /// score columns.
        /// </summary>
        const float SCOREBOARD_YES_RESPONSES_POS_X = 0.84f;
        const float SCOREBOARD_NO_RESPONSES_POS_X = 0.92f;

        /// <summary>
        /// The lock message lines are centred on this X fraction, at two Y fractions of the screen
        /// height.
        /// </summary>
        const float LOCK_MESSAGE_X = 0.625f;
        const float LOCK_MESSAGE_LINE1_Y = 0.5f;
        const float LOCK_MESSAGE_LINE2_Y = 0.54f;

        /// <summary>
        /// Dimmed panel behind the debug info: the fade texture drawn at a 15x scale with alpha 220
        /// at a fixed pixel position that does not change with resolution.
        /// </summary>
        const float BACKGROUND_SCALE = 15.0f;
        const byte BACKGROUND_TRANSPARENCY = 220;
        const int BACKGROUND_POS_X = 375;
        const int BACKGROUND_POS_Y = 245;

        /// <summary>
        /// Offsets of the debug info text, as fractions of the screen size, added to the fixed
        /// background position.
        /// </summary>
        const float DEBUG_ONLINE_MESSAGE_POS_X = 0.02f;
        const float DEBUG_ONLINE_MESSAGE_POS_Y = 0.02f;

        /// <summary>
        /// Screen fractions where the pulsing online message is drawn.
        /// </summary>
        const float ONLINE_MESSAGE_POS_X = 0.57f;
        const float ONLINE_MESSAGE_POS_Y = 0.273f;

        const float DEBUG_ONLINE_MESSAGE_DETAILS_POS_X = 0.02f;
        const float DEBUG_ONLINE_MESSAGE_DETAILS_POS_Y = 0.27f;
        /// <summary>
        /// Alpha change per DisplayOnlineSystemMessage call; it is a field because its sign flips
        /// at each bound, and Reset does not restore it.
        /// </summary>
        float mONLINE_INFO_TRANSPARENCY_SPEED = 10.0f;


        //***** Local Variables *****
        public enum FilterActions
        {
            SCOREBOARD_FILTER_EVERYONE,	// The regular, non-filtered list
	        SCOREBOARD_FILTER_FIND_ME,	// A list centered on the gamer, showing those who have ranks higher and lower than the gamer
	        SCOREBOARD_FILTER_FRIENDS,	// A list of just friends
	        Count
        };

        /// <summary>
        /// The two views of the screen, switched by left and right input.
        /// </summary>
        public enum DataDisplaying 
        {
            DATA_DISPLAYING__SCOREBOARD,	    
            DATA_DISPLAYING__QUESTIONS,

        };

        /// <summary>
        /// Current view and filter; input handling changes them and every draw reads them, and
        /// Reset returns both to the score table with no filter.
        /// </summary>
        DataDisplaying mDataDisplaying;
        FilterActions mFilterState;
        /// <summary>
        /// Score container; it is null until a CreateScores overload runs, and ClearScores,
        /// SaveScores and the AddScoreToList overloads use it without a null check.
        /// </summary>
        public TopScoreListContainer mScores;
        /// <summary>
        /// Last page filled for the friends view; DrawScoreboards replaces this array with the page
        /// it filled, so the starting array is only a placeholder.
        /// </summary>
        TopScoreEntry[] mFriendsList = new TopScoreEntry[MAX_SCORE_ENTRIES_IN_LARGE_VIEW];

        // ***** Local settings/variables *****
        int LINE_INTERVALS; // Distance between lines in the large high score table
        /// <summary>
        /// Number of pages, rounded up, needed to show the whole list at 13 rows a page, computed
        /// in Reset.
        /// </summary>
        int MAX_VIEWABLE_PAGES;	// How many pages to view in large modes
        /// <summary>
        /// Zero-based page shared by both views; paging and view toggles change it and both draw
        /// paths read it.
        /// </summary>
        int mCurrentScoreboardPage;	// Intended to be used for User-facing paging
        /// <summary>
        /// True while mFriendsList holds the current friends page; paging and filling a non-friends
        /// page clear it.
        /// </summary>
        bool mAlreadyFilledInFriendsList;

        /// <summary>
        /// Current alpha of the online message, from 0 up to MAX_TRANSPARENCY.
        /// </summary>
        float mOnlineInfoTransparency;

        /// <summary>
        /// Texture size after scaling for the current resolution; the draw rectangle and all
        /// texture-relative positions use it.
        /// </summary>
        int mTextureWidth;
        int mTextureHeight;

        //***** Textures *****
        Texture2D mScoreboardTexture;
        Texture2D mFadeToBlackTexture;
        //* END *  Textures *****
        

        //***********************************************************
        // Initialize()
        //***********************************************************
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            //*** Set Variables ***
            this.AskMyAvatarGame = askmyavatar;

            //***Set Variables***
            Reset();
        }

        //***********************************************************
        // SetVarsBasedOnResolution()
        //***********************************************************
        void SetVarsBasedOnResolution()
        {
            //*** Reset variables ***
            LINE_INTERVALS = 22;

            // Hi-def text uses the larger font, so rows are spaced 32 pixels apart instead of 22.
            if (AskMyAvatarGame.ShouldUseHiDefAssets_ForText() == true)
            {
                LINE_INTERVALS = 32;
            }

            // Reads the loaded texture's size, so this must run after mScoreboardTexture is
            // loaded; the result drives every texture-relative position.
            mTextureHeight = AskMyAvatarGame.CalculateHeightBasedOnResolution_ForHighResTextures(mScoreboardTexture.Height);
            mTextureWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mScoreboardTexture.Width);
        }

        //***********************************************************
        // LoadContent()
        //***********************************************************
        public void LoadContent()
        {
            // Loads the textures and then sets the resolution-dependent values from them.
            LoadScoreboardsBasedOnResolution();
        }

        //***********************************************************
        // LoadScorebaordsBasedOnResolution()
        //***********************************************************
        void LoadScoreboardsBasedOnResolution()
        {
            // Loads the panel texture through the game helper, which writes the result back
            // through the ref argument.
            AskMyAvatarGame.JustLoadObjectProperly(ref mScoreboardTexture, "Textures/Scoreboards/TitleScreenHighScores");

            // Takes the game's fade texture and uses it for the debug background panel.
            mFadeToBlackTexture = AskMyAvatarGame.GetFadeToBlackTexture();

            //***Set Variables***
            SetVarsBasedOnResolution();
        }

        //***********************************************************
        // VideoResolutionChanged()
        //***********************************************************
        public void VideoResolutionChanged()
        {
            // After a resolution change the texture is loaded again and the row spacing and
            // texture size are recomputed, so the layout matches the new screen.
            LoadScoreboardsBasedOnResolution();
        }

        //***********************************************************
        // UnloadContent()
        //***********************************************************
        public void UnloadContent()
        {
            // Each texture is set to null after Dispose, so a second UnloadContent call skips it.
            if (mScoreboardTexture != null)
            {
                mScoreboardTexture.Dispose();
                mScoreboardTexture = null;
            }

            if (mFadeToBlackTexture != null)
            {
                mFadeToBlackTexture.Dispose();
                mFadeToBlackTexture = null;
            }

        }

        //***********************************************************
        // Reset()
        //***********************************************************
        public void Reset()
        {
            // Returns to the score table with no filter and drops the cached friends page, so the
            // next friends view fills its page again.
            mDataDisplaying = DataDisplaying.DATA_DISPLAYING__SCOREBOARD;
            mFilterState = FilterActions.SCOREBOARD_FILTER_EVERYONE;

            mAlreadyFilledInFriendsList = false;

            // Starts the pulse from 0; the first DisplayOnlineSystemMessage call clamps it up to
            // MIN_TRANSPARENCY.
            mOnlineInfoTransparency = 0;

            // Rounds up: if the global limit were 100, 100 / 13 gives 7, 100 / 13.0 is about 7.69,
            // which is more than 7, so 8 pages.
            MAX_VIEWABLE_PAGES = Globals.MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE / MAX_SCORE_ENTRIES_IN_LARGE_VIEW;

            //*** If there is some clipping, add another page ***
            if (((float)Globals.MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE / MAX_SCORE_ENTRIES_IN_LARGE_VIEW) > MAX_VIEWABLE_PAGES)
            {
                MAX_VIEWABLE_PAGES = MAX_VIEWABLE_PAGES + 1;
            }

            // Asks the game to decide again whether this player may see the debug online panel
            // that DisplaySignedInInfo_InMenus reads.
            AskMyAvatarGame.Determine_IsPlayerAllowedToSeeDetailedOnlineInfo();
        }

        //***********************************************************
        // Update()
        //***********************************************************
        public bool Update(GameTime game_time)
        {
            // Passes on ProcessInput's result; false means Back was pressed and the screen should
            // close.
            return ProcessInput(game_time);
        }

        //***********************************************************
        // CreateScores()
        //***********************************************************
        public void CreateScores()
        {
            if (mScores != null)
            {
                // The count is read once before the loop because each removeTopEntry call shortens
                // the list; this removes every entry in the default mode.
                int num_full_list = mScores.getFullListSize(TopScoreListContainer.GAME_MODE__DEFAULT);
                for (int i = 0; i < num_full_list; i++)
                {
                    mScores.removeTopEntry(TopScoreListContainer.GAME_MODE__DEFAULT);
                }

            }
            else
            {
                // How many different game modes?
                int num_game_modes = 1;
                int list_size_in_memory = Globals.MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE;	// The list size in memory should be a bit larger than the number of pages
                // A new container holds one game mode sized to the global entry limit, and it is
                // given the game instance.
                mScores = new TopScoreListContainer(num_game_modes, list_size_in_memory, AskMyAvatarGame);
            }
        }

        //***********************************************************
        // CreateScores()
        //***********************************************************
        public void CreateScores(BinaryReader reader, int major_version, int minor_version, AskMyAvatarGame askmyavatargame)
        {
            // Replaces the container with one read from the stream; the version numbers are passed
            // on to the container's reader.
            mScores = new TopScoreListContainer(reader, major_version, minor_version, askmyavatargame);
        }

        //***********************************************************
        // ClearScores()
        //***********************************************************
        public void ClearScores()
        {
            // Removes every entry from the default list by taking the top entry as many times as
            // the list had entries; mScores must already exist.
            int num_full_list = mScores.getFullListSize(TopScoreListContainer.GAME_MODE__DEFAULT);
            for (int i = 0; i < num_full_list; i++)
            {
                mScores.removeTopEntry(TopScoreListContainer.GAME_MODE__DEFAULT);
            }
        }

        //***********************************************************
        // SaveScores()
        //***********************************************************
        public void SaveScores(BinaryWriter writer)
        {
            // Writes the container to the stream; mScores must already exist.
            mScores.save(writer);
        }

        //***********************************************************
        // GetScores()
        //***********************************************************
        public TopScoreListContainer GetScores()
        {
            // Returns the live container itself, so changes made by the caller show on this
            // screen.
            return mScores;
        }

        //***********************************************************
        // AddScoreToList()
        //***********************************************************
        public void AddScoreToList()
        {
            //*** No need to process if not signed in ***
            if (AskMyAvatarGame.IsUserSignedInToLive() == false)
            {
                // Without a signed-in gamer there is no gamertag for the entry, so nothing is
                // added.
                return;
            }

            int gameIndex = TopScoreListContainer.GAME_MODE__DEFAULT;

            // The entry pairs the signed-in gamertag with the question manager's saved answer
            // string, the same string that CalculateNumQuestionsAnswered later counts for the
            // ANSWERED column.
            TopScoreEntry entry = new TopScoreEntry(AskMyAvatarGame.GetSignedInGamerTag(), AskMyAvatarGame.mPlayField.mQuestionManager.BuildQuestionsInfoToSave());

            // The sync manager is passed with the entry, so the container can hand the new entry
            // to it.
            mScores.addEntry(gameIndex, entry, AskMyAvatarGame.GetSyncManager());
        }

        //***********************************************************
        // AddScoreToList()
        //***********************************************************
        public void AddScoreToList(int listIndex, TopScoreEntry entry)
        {

            // Adds a ready-made entry to the given list; unlike the other overload it does not
            // check sign-in.
            mScores.addEntry(listIndex, entry, AskMyAvatarGame.GetSyncManager());
        }

        //***********************************************************
        // DEBUG_PopulateRandomScoreEntries()
        //***********************************************************
        public void DEBUG_PopulateRandomScoreEntries()
        {
            // The outer loop runs once, for the single default list.
            for (int bucket = 0; bucket < 1; bucket++)
            {
                // Fills the list with as many made-up entries as the global limit allows, named
                // "Player 0", "Player 1" and so on.
                for (int i = 0; i < Globals.MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE; i++)
                {
                    DEBUG_AddOneScoreEntry(i);
                }
            }

            // Saves straight away, so the test entries persist like real scores.
            AskMyAvatarGame.SaveScore();

        }

        //***********************************************************
        // DEBUG_AddOneScoreEntry()
        //***********************************************************
        public void DEBUG_AddOneScoreEntry(int random_gamer_tag_number)
        {
            int randomGameIndex = TopScoreListContainer.GAME_MODE__DEFAULT;

            // The invariant culture keeps the number in plain digits whatever the console's region
            // setting is.
            string randomGamertag = "Player " + random_gamer_tag_number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string randomInfoString = "";

            // Figure out a random string of information
            for (int index = 0; index < Globals.MAX_QUESTIONS; index++)
            {
                // Each question gets one of four states, each with chance 0.25: below 0.25 yes,
                // below 0.5 not displayed, below 0.75 no, otherwise displayed.
                int intToUse = (int)QuestionManager.eQuestionState.QUESTION_STATE__NOT_DISPLAYED;

                float randValueToTest = RNG.GetRandomFloat(0.0f, 1.0f);

                if (randValueToTest < 0.25f)
                {
                    intToUse = (int)QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES;
                }
                else if (randValueToTest < 0.5f)
                {
                    intToUse = (int)QuestionManager.eQuestionState.QUESTION_STATE__NOT_DISPLAYED;
                }
                else if (randValueToTest < 0.75f)
                {
                    intToUse = (int)QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO;
                }
                else
                {
                    intToUse = (int)QuestionManager.eQuestionState.QUESTION_STATE__DISPLAYED;
                }

                // Appends the state's integer value as text, so the string holds one value per
                // question back to back.
                randomInfoString += intToUse;

            }

            TopScoreEntry entry = new TopScoreEntry(randomGamertag, randomInfoString);

            // Goes through the same addEntry path as real scores.
            mScores.addEntry(randomGameIndex, entry, AskMyAvatarGame.GetSyncManager());
        }

        //***********************************************************
        // GetTotalNumPagesWithData()
        //***********************************************************
        int GetTotalNumPagesWithData(int listIndex_gameMode)
        {
            int numEntries = MAX_VIEWABLE_PAGES; // If not a friends list, just show every page. No dependence on how many scores are in the scoreboard

            // The friends view pages only over the entries that pass the friends filter, and the
            // other views page over the full list.
            if (mFilterState == FilterActions.SCOREBOARD_FILTER_FRIENDS)
            {
                // NOTE: making a huge assumption that there aren't more friends than viewable pages
                if (AskMyAvatarGame.IsUserSignedInToLive() == true) 
                {
                    // The filtered count needs the signed-in gamer, so without one the friends
                    // view has no pages.
                    numEntries = mScores.getFilteredListSize(listIndex_gameMode, AskMyAvatarGame.GetSignedInGamer());
                } 
                else 
                {
                    numEntries = 0;
                }
            }
            else
            {
                numEntries = mScores.getFullListSize(listIndex_gameMode);
            }

            int numPages = numEntries/MAX_SCORE_ENTRIES_IN_LARGE_VIEW;	// For example, if 29 /10  == 2.9, then you need 3 pages

            // Rounds up: 29 entries give 29 / 13 = 2, and 29 / 13.0 is about 2.23, which is more
            // than 2, so there are 3 pages.
            if ((float)numEntries/(float)MAX_SCORE_ENTRIES_IN_LARGE_VIEW > numPages)	
            {
                numPages = numPages + 1;
            }

            return numPages;
        }


        //***********************************************************
        // ShowNextPage()
        //***********************************************************
        void ShowNextPage(int listIndex_gameMode)
        {
            // A locked board shows no data, so paging is ignored and no sound plays.
            if (IsScoreboardLocked() == true)
            {
                return;
            }

            // Steps forward one page; the wrap checks below bring it back to 0 past the end.
            mCurrentScoreboardPage = mCurrentScoreboardPage + 1;
            // Another page is shown, so the friends page cached from the last one is refilled.
            mAlreadyFilledInFriendsList = false;

            // The score table wraps at its own page count and the questions view at the question
            // count.
            if (mDataDisplaying == DataDisplaying.DATA_DISPLAYING__SCOREBOARD) 
            {
                // With 3 pages of data, the pages are 0 to 2, and moving past 2 goes back to 0.
                if (mCurrentScoreboardPage > GetTotalNumPagesWithData(listIndex_gameMode) - 1) 	// The Next max value is 1 less than the total number of pages with data
                {
                    mCurrentScoreboardPage = 0;
                }
            }
            else 
            {   //** DataDisplaying.DATA_DISPLAYING__QUESTIONS
                // Last question page is Count / 13 in integer division; with 30 questions that is
                // 2, so page 3 wraps to 0.
                if(mCurrentScoreboardPage > (AskMyAvatarGame.mPlayField.mQuestionManager.mQuestions.Count / MAX_SCORE_ENTRIES_IN_LARGE_VIEW))
                {
                    mCurrentScoreboardPage = 0;
                }
            }

            // The navigation sound plays only after a page change.
            AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());
        }

        //***********************************************************
        // ShowPreviousPage()
        //***********************************************************
        void ShowPreviousPage(int listIndex_gameMode)
        {
            // Locked boards ignore paging here as in ShowNextPage.
            if (IsScoreboardLocked() == true) 
            {
                return;
            }
        
            // Steps back one page and drops the friends cache, so the earlier page is filled
            // again.
            mCurrentScoreboardPage = mCurrentScoreboardPage - 1;
            mAlreadyFilledInFriendsList = false;

            if (mDataDisplaying == DataDisplaying.DATA_DISPLAYING__SCOREBOARD) 
            {
                // Going back from page 0 wraps to the last page with data, for example page 2 when
                // there are 3 pages.
                if (mCurrentScoreboardPage < 0)
                {
                    mCurrentScoreboardPage = GetTotalNumPagesWithData(listIndex_gameMode) - 1;	// NOTE: overlfow case! -1 + 1
                }
            }
            else 
            {   //** DataDisplaying.DATA_DISPLAYING__QUESTIONS
                if(mCurrentScoreboardPage < 0)
                {
                    // Wraps to the last question page, Count / 13, matching the limit used by
                    // ShowNextPage.
                    mCurrentScoreboardPage = AskMyAvatarGame.mPlayField.mQuestionManager.mQuestions.Count / MAX_SCORE_ENTRIES_IN_LARGE_VIEW;
                }
            }

            AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());

        }

        //***********************************************************
        // ChangeFilter()
        //***********************************************************
        void ChangeFilter(int listIndex_gameMode)
        {
            // Filter changes on a locked board are ignored before any sound plays.
            if (IsScoreboardLocked() == true) 
            {
                return;
            }
        
            AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

            // Cycles Global, then Find Me, then Friends, then back to Global on each press.
            if (mFilterState == FilterActions.SCOREBOARD_FILTER_EVERYONE) 
            {
                mFilterState = FilterActions.SCOREBOARD_FILTER_FIND_ME;
            } 
            else if(mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME)
            {
                mFilterState = FilterActions.SCOREBOARD_FILTER_FRIENDS;
            } 
            else 
            {
                // NOTE: the friends list is pulled from the regular list, so we don't care about "resetting" the friends list.
                mFilterState = FilterActions.SCOREBOARD_FILTER_EVERYONE;
            }

            // Every filter change starts at page 0, unless Find Me moves to the user's page below.
            mCurrentScoreboardPage = 0;
        
            // Find Me jumps to the page that holds the signed-in gamer's entry.
            if (mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME) 
            {
                UpdateFilteredList_FINDME(listIndex_gameMode);
            }
        }

        //***********************************************************
        // ExitLargeScoreboards()
        //***********************************************************
        void ExitLargeScoreboards()
        {
            // Leaving resets the page and filter, but keeps the current view for the next visit.
            AskMyAvatarGame.mcAudioManager.Play3DCue("BackSelection", AskMyAvatarGame.GetAudioCameraObject());

            mCurrentScoreboardPage = 0;
            mFilterState = FilterActions.SCOREBOARD_FILTER_EVERYONE;

            // A garbage collection is requested only when a container exists.
            if (mScores != null)
            {
                // .. The scores object takes up a lot of space on the XBOX...
                //   try to do a garbage collection
                AskMyAvatarGame.Request_GarbageCollection();
            }
        }

        //***********************************************************
        // RefreshLists()
        //***********************************************************
        void RefreshLists()
        {
            // It's probably NOT critical to do this, but it can't hurt to moderately frequently
            //  refresh the lists to handle a game mode change or to remedy a user going from
            //  a friend state (who may not be your friend anymore) to a non-friend state

            int listIndex_gameMode = -1;	// By default, don't use ANY list

            // Only Find Me has a page that depends on where the user is, so the other filters
            // leave listIndex_gameMode at -1 and nothing is refilled.
            if (mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME)
            {
                listIndex_gameMode = TopScoreListContainer.GAME_MODE__DEFAULT;
            }


            if(listIndex_gameMode != -1)
            {
                UpdateFilteredList_FINDME(listIndex_gameMode);
            }
        }

        //***********************************************************
        // UpdateFilteredList_FINDME()
        //***********************************************************
        void UpdateFilteredList_FINDME(int listIndex_gameMode)
        {
            // A scratch page of 13 slots; only the page index returned with it is kept.
            int numEntries = MAX_SCORE_ENTRIES_IN_LARGE_VIEW;

            TopScoreEntry[] filtered_list = new TopScoreEntry[numEntries];

            // Finds the "best" page that contains a gamertag entry. For example, if there are 
            //   3 entries with a gamerscore of 10, and the gamertag belongs to the last one, the
            //   function will return the address of the LAST full page
            //   becasue it represents the best "estimate" of where the gamertag ranks.
            mCurrentScoreboardPage = mScores.fillPageThatContainsGamertagFromFullList(listIndex_gameMode, filtered_list, AskMyAvatarGame.GetSignedInGamerTag());

            // If the user isn't in the scoreboard at all, show the last page (which is basically the scoreboard for those who are NOT in scoreboard
            if (IsUserInScoreboard(listIndex_gameMode) == false)
            {
                // A user with no entry is sent to the last page with data.
                mCurrentScoreboardPage = GetTotalNumPagesWithData(listIndex_gameMode) - 1;
            }
        }

        //***********************************************************
        // ProcessInput()
        //***********************************************************
        bool ProcessInput(GameTime game_time)
        {
            //*** Don't process while trying to fade in the game ***
            if (AskMyAvatarGame.IsFadingToBlack())
            {
                // While the screen fades, input is ignored and the screen stays open.
                return true;	// True means "Keep Running Gameplay.Update()"
            }


            // Otherwise input is handled for this frame.
            return ProcessInput_Scoreboards(game_time);
        }

        //***********************************************************
        // ProcessInput_Scoreboards()
        //***********************************************************
        bool ProcessInput_Scoreboards(GameTime game_time)
        {
            // Stays true on every path except Back, which returns false on its own.
            bool result = true;

            //*** Don't process while in FreeCam***
            if (AskMyAvatarGame.IsDebugMenu_FreeCam())
            {
                // Free-camera debug mode keeps the screen open but ignores its input.
                return result;
            }

            // Every action here works on the single default list.
            int listIndex_gameMode = TopScoreListContainer.GAME_MODE__DEFAULT;

            // Reads the pad once so that the stick checks below all use the same state.
            GamePadState state = GamePad.GetState(AskMyAvatarGame.GetPlayerIndex());

            // The else-if chain handles one action per frame, in this order: Back, next page,
            // previous page, filter, view toggle.
            if (AskMyAvatarGame.KeyWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mKey) == true ||
                AskMyAvatarGame.ButtonWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mButton) == true)
            {
                ExitLargeScoreboards();
                // False tells the caller to close the scoreboard screen.
                return false;
            }
            else if (AskMyAvatarGame.KeyWasJustPressed(Keys.Down)        == true ||
                     AskMyAvatarGame.KeyWasJustPressed(Keys.S)           == true ||
                     AskMyAvatarGame.ButtonWasJustPressed(Buttons.DPadDown) == true ||
                     AskMyAvatarGame.LeftStickWasJustPushedDown(state))
            {
                // Down, S, D-pad down or the left stick pushed down all go to the next page.
                ShowNextPage(listIndex_gameMode);
            }
            else if (AskMyAvatarGame.KeyWasJustPressed(Keys.Up)          == true ||
                     AskMyAvatarGame.KeyWasJustPressed(Keys.W)           == true ||
                     AskMyAvatarGame.ButtonWasJustPressed(Buttons.DPadUp)   == true ||
                    AskMyAvatarGame.LeftStickWasJustPushedUp(state))
            {
                // Up, W, D-pad up or the left stick pushed up all go to the previous page.
                ShowPreviousPage(listIndex_gameMode);

            }
            else if (AskMyAvatarGame.KeyWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_FilterScoreboards.mKey) == true  ||
                AskMyAvatarGame.ButtonWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_FilterScoreboards.mButton) == true)
            {
                // The filter applies only to the score table; in the questions view the press is
                // ignored.
                if (mDataDisplaying == DataDisplaying.DATA_DISPLAYING__SCOREBOARD)
                {
                    ChangeFilter(listIndex_gameMode);
                }
            }
            else if (AskMyAvatarGame.KeyWasJustPressed(Keys.Left) == true         ||
                AskMyAvatarGame.KeyWasJustPressed(Keys.Right) == true       ||
                AskMyAvatarGame.ButtonWasJustPressed(Buttons.DPadLeft) == true    ||
                AskMyAvatarGame.ButtonWasJustPressed(Buttons.DPadRight) == true   ||
                AskMyAvatarGame.LeftStickWasJustPushedLeft(state) ||
                AskMyAvatarGame.LeftStickWasJustPushedRight(state))
            {
                // Toggle between high scores and questions
                mCurrentScoreboardPage = 0;

                // Left and right both just switch views; this runs even on a locked board, and the
                // page resets to 0 because the two views page differently.
                if (mDataDisplaying == DataDisplaying.DATA_DISPLAYING__SCOREBOARD) 
                {
                    mDataDisplaying = DataDisplaying.DATA_DISPLAYING__QUESTIONS;
                } else 
                {
                    mDataDisplaying = DataDisplaying.DATA_DISPLAYING__SCOREBOARD;
                }

            }

            // Non-Back input, or no input, keeps the screen running.
            result = true;

            return result;
        }



        //***********************************************************
        // DrawText()
        //***********************************************************
        public void DrawText(SpriteBatch sprite_batch)
        {


            // All drawing uses the default game mode list.
            int listIndex_gameMode = TopScoreListContainer.GAME_MODE__DEFAULT;

            //* Font *
            SpriteFont font = AskMyAvatarGame.mcFont_12;
            // Table rows use the 12-point font, or the 18-point font when hi-def text is on.
            if (AskMyAvatarGame.ShouldUseHiDefAssets_ForText())
            {
                font = AskMyAvatarGame.mcFont_18;
            }

            // The texture is drawn first so that the header and rows appear on top of it.
            DrawScoreboardTexture(sprite_batch);

            DrawScoreboardHeader(sprite_batch);

            {
                // A locked board shows the lock message in place of the table or question data.
                if (IsScoreboardLocked() == false)
                {
                    if (mDataDisplaying == DataDisplaying.DATA_DISPLAYING__SCOREBOARD)
                    {
                        // Largescreen scoreboards
                        DrawScoreboards(sprite_batch, font, listIndex_gameMode);
                    }
                    else
                    {
                        // Questions
                        DrawQuestionsInfo(sprite_batch, font);
                    }

                }
                else        
                {
                    //*** Display locked message ***
                    DisplayLockedOutMessage(sprite_batch);
                }

                // The debug panel and online message are drawn even when the board is locked.
                DisplaySignedInInfo_InMenus(sprite_batch);

                DisplayOnlineSystemMessage(sprite_batch);

            }

        }

        //***********************************************************
        // DrawScoreboardHeader()
        //***********************************************************
        public void DrawScoreboardHeader(SpriteBatch sprite_batch)
        {
            // Positions are fractions of the screen, so the title moves with the resolution.
            int posX = (int)(0 + AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_MENU_TEXT_HEADER_X);
            int posY = (int)(0 + AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_MENU_TEXT_HEADER_Y);

            // The title is one step larger than the table text: 18-point, or 24-point in hi-def.
            SpriteFont font = AskMyAvatarGame.mcFont_18;
            if (AskMyAvatarGame.ShouldUseHiDefAssets_ForText())
            {
                font = AskMyAvatarGame.mcFont_24;
            }

            // Drawn with the game's shadowed-text helper in white, like the rest of the screen.
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, "SCOREBOARDS", new Vector2(posX, posY), Color.White);

        }

        //***********************************************************
        // IsScoreboardLocked()
        //***********************************************************
        bool IsScoreboardLocked()
        {
            //*** Check for required variables ***
            if((mScores == null) || AskMyAvatarGame.IsTrialMode())
            {
                // A missing container or trial mode locks the board.
                return true;
            }

            // Not being signed in to Live also locks it.
            if (AskMyAvatarGame.IsUserSignedInToLive() == false)
            {
                return true;
            }

            // Not locked: the container exists, the game is not in trial mode and the user is
            // signed in.
            return false;
        }


        //***********************************************************
        // DrawScoreboardTexture()
        //***********************************************************
        public void DrawScoreboardTexture(SpriteBatch sprite_batch)
        {
            // Screen fractions for the texture's top-left corner; DrawScoreboards and
            // DrawQuestionsInfo use the same corner.
            float xPercent = SCOREBOARD_TEXTURE_POS_X;
            float yPercent = SCOREBOARD_TEXTURE_POS_Y;

            float posX = AskMyAvatarGame.gScreenSize_Width * xPercent;
            float posY = AskMyAvatarGame.gScreenSize_Height * yPercent;

            Color color = Color.White;

            // Draws into a rectangle of the scaled size, so the texture is stretched to
            // mTextureWidth by mTextureHeight.
            sprite_batch.Draw(mScoreboardTexture, new Rectangle((int)(posX), (int)(posY), mTextureWidth, mTextureHeight), color);
        }

        //***********************************************************
        // DrawScoreboards()
        //***********************************************************
        public void DrawScoreboards(SpriteBatch sprite_batch, SpriteFont font, int listIndex_gameMode)
        {
            // Without a container nothing is drawn, not even the headers or the filter label.
            if (mScores != null)
            {
                // Fills and draws 13 slots, one page.
                int numEntries = MAX_SCORE_ENTRIES_IN_LARGE_VIEW;

                string string_info = "";
                string rank = "";
                string gamertag = "";

                string signedInGamerTag = AskMyAvatarGame.GetSignedInGamerTag();

                // New page buffer each frame; the fill calls write entries into its slots and can
                // leave slots null.
                TopScoreEntry[] filledInPage = new TopScoreEntry[numEntries];

                Vector2 posToDraw;

                string draw_string = "";

                Vector2 spriteMeasure;

                // Zero-based page used by the fill calls below.
                int pageIndex = mCurrentScoreboardPage;


                // Texture top-left in pixels; the columns are offsets from this point.
                float posX = AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_TEXTURE_POS_X;
                float posY = AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXTURE_POS_Y;

                //*** Fill in correct list ***
                // If this is the filtered list, use the filtered list function
                pageIndex = mCurrentScoreboardPage;

                // In friends view the filled page is cached in mFriendsList, and later frames
                // reuse it until a page change or a non-friends view clears the flag.
                if (mFilterState == FilterActions.SCOREBOARD_FILTER_FRIENDS)	// etc. 
                {
                    // If no gamer is signed in while Friends is selected, no fill runs and every
                    // slot stays null, so no rows are drawn.
                    if (AskMyAvatarGame.IsUserSignedInToLive() == true)
                    {
                        if (mAlreadyFilledInFriendsList == false)
                        {
                            // Fills this page from the friends-filtered list of the signed-in
                            // gamer.
                            mScores.fillPageFromFilteredList(listIndex_gameMode, pageIndex, filledInPage, AskMyAvatarGame.GetSignedInGamer());

                            // Keeps the filled array itself, so later frames draw the same page
                            // without filling it again.
                            mFriendsList = filledInPage;

                            mAlreadyFilledInFriendsList = true;
                        }
                        else
                        {
                            // Cached frames reuse the stored page.
                            filledInPage = mFriendsList;
                        }
                    }
                }
                else
                {
                    // Global and Find Me both read the full list; Find Me differs only in the page
                    // chosen and the highlight below.
                    mScores.fillPageFromFullList(listIndex_gameMode, pageIndex, filledInPage);
                    // Any non-friends fill drops the friends cache, so switching back to Friends
                    // fills a fresh page.
                    mAlreadyFilledInFriendsList = false;
                }

                // Column X is the texture's left edge plus a fraction of its scaled width; with an
                // 800-pixel-wide texture the gamertag column is 80 pixels in.
                int column1PosX = (int)(posX + mTextureWidth * SCOREBOARD_PLACE_POS_X);
                int column2PosX = (int)(posX + mTextureWidth * SCOREBOARD_GAMERTAG_POS_X);
                int column3PosX = (int)(posX + mTextureWidth * SCOREBOARD_QUESIONS_ANSWERED_POS_X);
                int column4PosX = (int)(posX + mTextureWidth * SCOREBOARD_QUESIONS_INFO_POS_X);


                // Draw an outline and header
                Color text_color = Color.White;

                // Header
                float headerY = (AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_HEADER_POS_Y);

                // Headers always use the 18-point font, whatever the text resolution.
                SpriteFont header_font = AskMyAvatarGame.mcFont_18;

                // _GAMERTAG
                draw_string = "GAMERTAG";
                // Rank column has no header text; GAMERTAG and ANSWERED start at their column's
                // left edge.
                posToDraw = new Vector2(column2PosX, headerY);
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, header_font, draw_string, posToDraw, text_color);

                // _ANSWERED
                draw_string = "ANSWERED";
                posToDraw = new Vector2(column3PosX, headerY);
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, header_font, draw_string, posToDraw, text_color);

                // _DATA
                draw_string = "DATA";
                posToDraw = new Vector2(column4PosX, headerY);
                // DATA is right-aligned: its measured size is taken off the anchor so the word
                // ends at column 4.
                spriteMeasure = header_font.MeasureString(draw_string);

                // The subtraction shifts Y as well as X, so Y is set back to the header line.
                posToDraw -= spriteMeasure;
                posToDraw.Y = headerY;


                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, header_font, draw_string, posToDraw, text_color);


                //*** Header Debug Line ***
                float tempPosX = (AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_TEXTURE_POS_X);
                // Texture top-left again, used as the origin of the header line.
                float tempPosY = (AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXTURE_POS_Y);

                // The line starts at 2.5% of the texture width and 21.5% of its height from the
                // texture's corner.
                posX = (int)(tempPosX + (mTextureWidth * SCOREBOARD_HEADER_DEBUG_LINE_X));
                posY = (int)(tempPosY + (mTextureHeight * SCOREBOARD_HEADER_DEBUG_LINE_Y));
                Vector2 start_pos = new Vector2((int)posX, (int)posY);
                Vector2 end_pos = start_pos;

                // Hi-def assets put the end X at a fixed pixel column; otherwise the end is 833
                // pixels right of the start.
                if (AskMyAvatarGame.ShouldUseHiDefAssets())
                {
                    end_pos.X = (SCOREBOARD_HEADER_DEBUG_LINE_LEN_HI_DEF);
                }
                else
                {
                    end_pos.X = (end_pos.X + SCOREBOARD_HEADER_DEBUG_LINE_LEN);
                }

                // Start and end share the same Y, so the line is horizontal.
                DebugLines.DrawLine(sprite_batch, Color.White, start_pos, end_pos);
                //*** END *** Header Debug Line ***



                // Data (may be text (and have effects) or not)

                // Shift down the display below the header, and refresh after a certain number of pixels
                posY = AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXT_POS_Y;

                // NOTE: may not be proper if some scores are hidden (since you can filter out friends only)
                for (int i = 0; i < numEntries; i++)
                {
                    // Empty slots are skipped without moving posY, so the filled rows stay packed
                    // with no gaps.
                    if (filledInPage[i] != null)
                    {
                        // Answer string saved with the entry; only the ANSWERED count below reads
                        // it.
                        string_info = filledInPage[i].QuestionsInfo;

                        gamertag = filledInPage[i].Gamertag;

                        text_color = Color.White;

                        // The signed-in gamer's row is yellow only in Find Me, where the page was
                        // chosen to contain it.
                        if ((gamertag == AskMyAvatarGame.GetSignedInGamerTag()) &&
                            (mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME))
                        {
                            text_color = Color.Yellow;
                        }

                        //*** Draw Column 1***
                        posToDraw = new Vector2(column1PosX, posY);

                        // Rank comes from the entry's RankAtLastPageFill value, not from its slot
                        // on the page.
                        int tempRank = filledInPage[i].RankAtLastPageFill;

                        // Formatted for the current culture, then passed through
                        // RemoveUnsupportedCharsFromString before drawing.
                        rank = tempRank.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        AskMyAvatarGame.RemoveUnsupportedCharsFromString(ref rank);

                        // If the shadowed draw throws, the cell shows "???" in its place; XNA's
                        // SpriteFont throws on characters the font lacks.
                        try
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, rank, posToDraw, text_color);
                        }
                        catch
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, "???", posToDraw, text_color);
                        }


                        //*** Draw column 2 ***
                        posToDraw = new Vector2(column2PosX, posY);

                        try
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, gamertag, posToDraw, text_color);
                        }
                        catch 
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, "???", posToDraw, text_color);
                        }

                        //*** Draw column 3 ***
                        int numAnswered = AskMyAvatarGame.mPlayField.mQuestionManager.CalculateNumQuestionsAnswered(string_info);
                        // The count is drawn with the same "???" fallback as the other cells.
                        string draw_string2 = numAnswered.ToString();

                        posToDraw = new Vector2(column3PosX, posY);

                        try
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, draw_string2, posToDraw, text_color);
                        }
                        catch 
                        {
                            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, "???", posToDraw, text_color);
                        }

                        // Each drawn row moves the next one down by LINE_INTERVALS pixels, 22 or
                        // 32.
                        posY = posY + LINE_INTERVALS;

                    }
                }//End for(i=0....


                {

                    //* Draw filter info *

                    string draw_out = "";
                    // The label names the filter in use: Global, Find Me or Friends.
                    if (mFilterState == FilterActions.SCOREBOARD_FILTER_EVERYONE)
                    {
                        draw_out = "Global";
                    }
                    else if (mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME)
                    {
                        draw_out = "Find Me";
                    }
                    else
                    {
                        draw_out = "Friends";
                    }



                    tempPosX = (AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_TEXTURE_POS_X);
                    tempPosY = (AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXTURE_POS_Y);

                    // Anchor at 91.5% across and 8% down the texture.
                    float outlineX = tempPosX + (mTextureWidth * SCOREBOARD_FILTER_TEXT_POS_X);
                    float outlineY = tempPosY + (mTextureHeight * SCOREBOARD_FILTER_TEXT_POS_Y);

                    float draw_pos_x = outlineX;
                    float draw_pos_y = outlineY;
                    posToDraw = new Vector2(draw_pos_x, draw_pos_y);

                    //** Align this string based on its right edge (it's right aligned)
                    Vector2 draw_string_measurement = AskMyAvatarGame.mcFont_18.MeasureString(draw_out);
                    // Taking off the full measured size puts the label's bottom-right corner at
                    // the anchor.
                    posToDraw -= draw_string_measurement;

                    // Always uses the 18-point font, matching the measurement taken above.
                    AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, draw_out, posToDraw, Color.White);

                }
            }

        }

        //***********************************************************
        // DrawQuestionsInfo()
        //***********************************************************
        public void DrawQuestionsInfo(SpriteBatch sprite_batch, SpriteFont font)
        {
            // Shows 13 questions per page, the same page size as the score table.
            int numEntries = MAX_SCORE_ENTRIES_IN_LARGE_VIEW;

            Vector2 posToDraw;

            string draw_string = "";

            // The shared page index also picks the question page; switching views resets it to 0.
            int pageIndex = mCurrentScoreboardPage;

            float posX = AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_TEXTURE_POS_X;
            float posY = AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXTURE_POS_Y;

            // Rank column X is reused for the question number; the other three columns use the
            // question-view fractions.
            int column1PosX = (int)(posX + mTextureWidth * SCOREBOARD_PLACE_POS_X);
            int column2PosX = (int)(posX + mTextureWidth * SCOREBOARD_QUESTION_POS_X);
            int column3PosX = (int)(posX + mTextureWidth * SCOREBOARD_YES_RESPONSES_POS_X);
            int column4PosX = (int)(posX + mTextureWidth * SCOREBOARD_NO_RESPONSES_POS_X);

            //*** Draw Column 2 -- Header Text ***
            Color text_color = Color.White;
            // Header row uses the same screen-height fraction as the score table header.
            posY = AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_HEADER_POS_Y;


            // _QUESTION
            draw_string = "QUESTION";
            posToDraw = new Vector2(column2PosX, posY);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, draw_string, posToDraw, text_color);

            // _YES
            draw_string = "YES";
            posToDraw = new Vector2(column3PosX, posY);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, draw_string, posToDraw, text_color);

            // _NO
            draw_string = "NO";
            posToDraw = new Vector2(column4PosX, posY);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, draw_string, posToDraw, text_color);

            //*** Header Debug Line ***
            float tempPosX = (AskMyAvatarGame.gScreenSize_Width * SCOREBOARD_TEXTURE_POS_X);
            // Same header line as in DrawScoreboards, drawn from the texture's corner.
            float tempPosY = (AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXTURE_POS_Y);

            posX = (int)(tempPosX + (mTextureWidth * SCOREBOARD_HEADER_DEBUG_LINE_X));
            posY = (int)(tempPosY + (mTextureHeight * SCOREBOARD_HEADER_DEBUG_LINE_Y));
            Vector2 start_pos = new Vector2((int)posX, (int)posY);
            Vector2 end_pos = start_pos;

            // Hi-def gives a fixed end X; otherwise the end is 833 pixels right of the start.
            if (AskMyAvatarGame.ShouldUseHiDefAssets())
            {
                end_pos.X = (SCOREBOARD_HEADER_DEBUG_LINE_LEN_HI_DEF);
            }
            else
            {
                end_pos.X = (end_pos.X + SCOREBOARD_HEADER_DEBUG_LINE_LEN);
            }

            DebugLines.DrawLine(sprite_batch, Color.White, start_pos, end_pos);
            //*** END *** Header Debug Line ***


            // Increment count
            int yesResponsesCount = 0;
            // Out-parameter targets for the response counts; only the percentages are drawn.
            int noResponsesCount = 0;
            int percentSameAsYou = 0;

            // Shift down the display below the header
            posY = AskMyAvatarGame.gScreenSize_Height * SCOREBOARD_TEXT_POS_Y;


            //*** Draw Column 1 -- Number, Column 2 -- Question text ***
            for (int i = (pageIndex * MAX_SCORE_ENTRIES_IN_LARGE_VIEW); i < ((pageIndex * MAX_SCORE_ENTRIES_IN_LARGE_VIEW) + numEntries); i++) 
            {
                // Page 1 covers question indexes 13 to 25; drawing stops at the first index past
                // the end of the question list.
                if (i >= AskMyAvatarGame.mPlayField.mQuestionManager.mQuestions.Count) 
                {
                    // Returning here ends the draw, since nothing follows the loop.
                    return;
                }

                posToDraw = new Vector2(column1PosX, posY);

                // Shown numbers are 1-based, so index 13 is shown as 14.
                draw_string = (i + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
                AskMyAvatarGame.RemoveUnsupportedCharsFromString(ref draw_string);
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, draw_string, posToDraw, text_color);

                //**  Question Text
                posToDraw = new Vector2(column2PosX, posY);

                // Question text by index; the two false arguments are passed to
                // GetQuestionFromIndex as they stand.
                draw_string = AskMyAvatarGame.mPlayField.mQuestionManager.GetQuestionFromIndex(i, false, false);

                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, draw_string, posToDraw, text_color);


                //***Draw Column 3 -- Yes Responses
                percentSameAsYou = AskMyAvatarGame.GetPercentageOfSameResponses(i, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, out yesResponsesCount);
                // Shows the game's percentage of yes responses for this question, in red whenever
                // it is above 0.
                draw_string = percentSameAsYou.ToString();
                text_color = Color.White;
                // Zero stays white and any positive percentage turns red.
                if (percentSameAsYou > 0)
                {
                    text_color = Color.Red;
                }
                posToDraw = new Vector2(column3PosX, posY);
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, draw_string, posToDraw, text_color);


                //***Draw Column 4 -- Responses
                {
                    // Same for no responses, with the same red rule.
                    percentSameAsYou = AskMyAvatarGame.GetPercentageOfSameResponses(i, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, out noResponsesCount);
                    draw_string = percentSameAsYou.ToString();
                    text_color = Color.White;
                    if (percentSameAsYou > 0)
                    {
                        text_color = Color.Red;
                    }

                    posToDraw = new Vector2(column4PosX, posY);
                    AskMyAvatarGame.DrawStringWithShadow(sprite_batch, font, draw_string, posToDraw, text_color);

                }



                // Resets to white so that the next row's number and question text start white.
                text_color = Color.White;

                // Moves down one row; stopping is handled by the 13-row range and the end-of-list
                // check.
                posY = posY + LINE_INTERVALS;
            }

        }

        //***********************************************************
        // GetTextColor()
        //***********************************************************
        Color GetTextColor()
        {
            Color result;

            result = Color.White;

            // Dim gray when the board is locked, or when a signed-in gamer exists but may not join
            // online sessions.
            if ((IsScoreboardLocked() == true) ||
                ((AskMyAvatarGame.GetSignedInGamer() != null) && (AskMyAvatarGame.GetSignedInGamer().Privileges.AllowOnlineSessions == false)))
            {
                // Any other case keeps white.
                result = Color.DimGray;
            }

            return result;
        }

        //***********************************************************
        // DisplayLockedOutMessage()
        //***********************************************************
        void DisplayLockedOutMessage(SpriteBatch sprite_batch)
        {
            // Trial players are asked to buy and sign in; full-game players are asked only to sign
            // in with Gold.
            string msg1 = "";
            string msg2 = "";

            if (AskMyAvatarGame.IsTrialMode() == true)
            {
                msg1 = "BUY THE GAME AND SIGN INTO XBOX";
                msg2 = "LIVE GOLD TO VIEW THE HIGHSCORES.";
            }
            else
            {
                msg1 = "SIGN IN WITH XBOX LIVE GOLD";
                msg2 = "TO VIEW THE HIGHSCORES.";
            }

            // Each line is centred on 62.5% of the screen width: on a 1280-wide screen the centre
            // is 800, so a 400-pixel line starts at 600.
            int posX = (int)(AskMyAvatarGame.gScreenSize_Width * LOCK_MESSAGE_X);
            int posY = (int)(AskMyAvatarGame.gScreenSize_Height * LOCK_MESSAGE_LINE1_Y);

            Vector2 str_to_draw_pos = new Vector2((float)posX, (float)posY);

            // Measured with the same 18-point font used to draw it, so the centring matches.
            Vector2 string_measurement = AskMyAvatarGame.mcFont_18.MeasureString(msg1);

            str_to_draw_pos.X = str_to_draw_pos.X - (string_measurement.X/2);

            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, msg1, str_to_draw_pos, Color.White);

            //*******************************************
            posX = (int)(AskMyAvatarGame.gScreenSize_Width * LOCK_MESSAGE_X);
            // The second line is centred the same way, on a lower Y.
            posY = (int)(AskMyAvatarGame.gScreenSize_Height * LOCK_MESSAGE_LINE2_Y);

            str_to_draw_pos = new Vector2((float)posX, (float)posY);
            string_measurement = AskMyAvatarGame.mcFont_18.MeasureString(msg2);
            str_to_draw_pos.X = str_to_draw_pos.X - (string_measurement.X/2);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, msg2, str_to_draw_pos, Color.White);
        }



        //***********************************************************
        // DrawBackground()
        //***********************************************************
        void DrawBackground(SpriteBatch sprite_batch)
        {
            //***Background Image ***
            Color color = new Color(255, 255, 255, (int)BACKGROUND_TRANSPARENCY);

            // Draws the fade texture scaled 15 times with alpha 220 at a fixed pixel spot, behind
            // the debug text.
            sprite_batch.Draw(mFadeToBlackTexture, new Vector2(BACKGROUND_POS_X, BACKGROUND_POS_Y), 
                null, color, 0, new Vector2(0, 0), BACKGROUND_SCALE, SpriteEffects.None, 0);
        }



        //***********************************************************
        // DisplaySignedInInfo_InMenus()
        //***********************************************************
        void DisplaySignedInInfo_InMenus(SpriteBatch sprite_batch)
        {
            //*** Get local references ***
            GamePadState state = GamePad.GetState(AskMyAvatarGame.GetPlayerIndex());

            // Permission is read from the game type rather than the stored instance; without it no
            // debug info is shown.
            if (AskMyAvatar.AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo() == false)
            {
                return;
            }

            // The panel appears only while Right Shift is held or the right trigger is pressed
            // more than halfway.
            if ((AskMyAvatarGame.KeyIsDown(Keys.RightShift) == true) || 
                (state.Triggers.Right > 0.50f ))
            {
                // The background is drawn first so that the text sits on top of it.
                DrawBackground(sprite_batch);

                // Text starts at the background's pixel position plus 2% of the screen size.
                int posX = (int)((BACKGROUND_POS_X) + AskMyAvatarGame.gScreenSize_Width * DEBUG_ONLINE_MESSAGE_POS_X);
                int posY = (int)((BACKGROUND_POS_Y) + AskMyAvatarGame.gScreenSize_Height * DEBUG_ONLINE_MESSAGE_POS_Y);

                string tmp_to_draw = "Server Version: 1.0";

                Vector2 pos_to_draw = new Vector2((float)posX, (float)posY);

                // Each single-line entry moves the next line down 20 pixels.
                posY = (posY + 20);
                Color color = Color.White;

                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, color);



                {
                    // Reports whether the game's sync manager is on.
                    string enabled_val = AskMyAvatarGame.IsSyncManagerEnabled() ? "Enabled" : "Disabled";

                    tmp_to_draw = "Sync Manager: " + enabled_val;

                    pos_to_draw = new Vector2((float)posX, (float)posY);

                    posY = (posY + 20);

                    AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, color);


                    //*** Connecting to ***
                    string server_name = AskMyAvatarGame.GetServerName();

                    tmp_to_draw = "Connected To: " + server_name;

                    pos_to_draw = new Vector2((float)posX, (float)posY);

                    posY = (posY + 20);

                    // This block is one multi-line string drawn at one position; the lines come
                    // from the newlines in it.
                    if (AskMyAvatarGame.GetSyncManager().IsEnabled() == true)
                    {
                        // The "\n" plus String.Concat("\n", ...) put a blank line between the
                        // server name and the Enabled line.
                        tmp_to_draw = tmp_to_draw + "\n" + String.Concat("\n", "Enabled: TRUE");
                    }
                    else
                    {
                        tmp_to_draw = tmp_to_draw + "\n" + String.Concat("\n", "Enabled: FALSE");
                    }

                    // Adds the sync manager's mode, state and current action, one per line.
                    tmp_to_draw = tmp_to_draw + "\nMode: " + AskMyAvatarGame.GetSyncManager().MyMode;
                    tmp_to_draw = tmp_to_draw + "\nState: " + AskMyAvatarGame.GetSyncManager().MyState;
                    tmp_to_draw = tmp_to_draw + "\nAction: " + AskMyAvatarGame.GetSyncManager().GetAction();

                    // Drawn in one call, so its extra lines are not counted in posY.
                    AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, color);

                    //*** Sync action ***
                    DisplayOnlineSystemMessage_Detailed(sprite_batch);

                }


            }
        }


        //***********************************************************
        // DisplayOnlineSystemMessage()
        //***********************************************************
        void DisplayOnlineSystemMessage(SpriteBatch sprite_batch)
        {
            // Nothing is shown, and the pulse does not advance, while sync is off.
            if (AskMyAvatarGame.IsSyncManagerEnabled() == false)
            {
                return;
            }

            {
                // The message comes from the game each frame.
                string tmp_to_draw = AskMyAvatarGame.GetOnlineSystemMessage();

                // Checking for an empty string first keeps the index [0] within range.
                if ((tmp_to_draw != "") && (tmp_to_draw[0] == '\n'))
                {
                    tmp_to_draw.Insert(0, "");
                }

                /// Update
                mOnlineInfoTransparency += mONLINE_INFO_TRANSPARENCY_SPEED;

                // The alpha bounces between 75 and 255 in steps of 10 per call; from Reset's 0 the
                // first call clamps it to 75 and turns the step negative, and the next call clamps
                // it again and turns it positive.
                if (mOnlineInfoTransparency > MAX_TRANSPARENCY)
                {
                    mOnlineInfoTransparency = MAX_TRANSPARENCY;
                    mONLINE_INFO_TRANSPARENCY_SPEED = -mONLINE_INFO_TRANSPARENCY_SPEED;
                }
                else if (mOnlineInfoTransparency < MIN_TRANSPARENCY)
                {
                    // The sign flips at each bound, so the message fades in and out, and each draw
                    // call changes it by one step.
                    mOnlineInfoTransparency = MIN_TRANSPARENCY;
                    mONLINE_INFO_TRANSPARENCY_SPEED = -mONLINE_INFO_TRANSPARENCY_SPEED;
                }

                Color color = Color.White;
                // The value is always within 75 to 255 after clamping, so the byte cast keeps it
                // unchanged.
                color.A = (byte)mOnlineInfoTransparency;


                // Fixed screen fractions, drawn with the 12-point font.
                int posX = (int)(AskMyAvatarGame.gScreenSize_Width * ONLINE_MESSAGE_POS_X);
                int posY = (int)(AskMyAvatarGame.gScreenSize_Height * ONLINE_MESSAGE_POS_Y);

                Vector2 pos_to_draw = new Vector2((float)posX, (float)posY);

                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, color);

            }
        }


        //***********************************************************
        // DisplayOnlineDetailedSystemMessage()
        //***********************************************************
        void DisplayOnlineSystemMessage_Detailed(SpriteBatch sprite_batch)
        {
            // Like the short message, the detailed one is shown only while sync is on.
            if (AskMyAvatarGame.IsSyncManagerEnabled() == false)
            {
                return;
            }

            string tmp_to_draw = AskMyAvatarGame.GetOnlineSystemMessage_Detailed();

            // An empty detailed message draws nothing, not even the byte count.
            if (tmp_to_draw == "")
            {
                return;
            }


            // Placed below the debug lines: the background position plus 2% of the width and 27%
            // of the height.
            int posX = (int)((BACKGROUND_POS_X) + AskMyAvatarGame.gScreenSize_Width * DEBUG_ONLINE_MESSAGE_POS_X);
            int posY = (int)((BACKGROUND_POS_Y) + AskMyAvatarGame.gScreenSize_Height * DEBUG_ONLINE_MESSAGE_DETAILS_POS_Y);

            if ((tmp_to_draw != "") && (tmp_to_draw[0] == '\n'))
            {
                tmp_to_draw.Insert(0, "");
            }

            Vector2 pos_to_draw = new Vector2((float)posX, (float)posY);

            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, Color.White);


            // Byte count goes 20 pixels below the start of the detailed message.
            pos_to_draw.Y = pos_to_draw.Y + 20;

            // Current-culture number, passed through RemoveUnsupportedCharsFromString before
            // drawing as the table numbers are.
            tmp_to_draw = "BytesPerSecondSent: " + AskMyAvatarGame.GetBytesPerSecondSent().ToString(System.Globalization.CultureInfo.CurrentCulture);
            AskMyAvatarGame.RemoveUnsupportedCharsFromString(ref tmp_to_draw);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, tmp_to_draw, pos_to_draw, Color.White);
        }



        //***********************************************************
        // IsUserInScoreboard()
        //***********************************************************
        public bool IsUserInScoreboard(int listIndex_gameMode)
        {
            // Only list indexes 0 to 2 are checked; anything else counts as not present.
            if ((listIndex_gameMode < 0) || (listIndex_gameMode > 2))
            {
                return false;
            }

            // Without a container the user cannot be in it.
            if (mScores == null)
            {
                return false;
            }

            // Looks up the signed-in gamertag in the chosen list; UpdateFilteredList_FINDME uses
            // this to choose between the user's page and the last page.
            return mScores.containsEntryForGamertag(listIndex_gameMode, AskMyAvatarGame.GetSignedInGamerTag());
        }


    }
}
