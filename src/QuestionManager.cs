using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace AskMyAvatar
{
    public class QuestionManager
    {
        public const string QUESTIONS_FOLDER_NAME = "Questions";

        private const string QUESTIONS_FILE_NAME = "default_questions.txt";

        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        private string DEFINITIONS_FULL_PATH;

        //=============================================================

        // Questions
        public struct tQuestionsInfo
        {
            public string mMessage; // Not saved in a save file

            public eQuestionState mState; // Saved in a save file

            public void Init()
            {
                mMessage = "";
                mState = eQuestionState.QUESTION_STATE__NOT_DISPLAYED;
            }
        }

        public List<tQuestionsInfo> mQuestions = new List<tQuestionsInfo>(Globals.MAX_QUESTIONS);


        // This is a collection of indices that refer to entries in the mQuestions:
        public List<int> mQuestionsAvailable = new List<int>(Globals.MAX_QUESTIONS);

        public bool mNoMoreQuestionsToView = false;

        public enum eQuestionState
        {
            QUESTION_STATE__NOT_DISPLAYED = 0,

            QUESTION_STATE__DISPLAYED,
            QUESTION_STATE__RESPONSE_YES,
            QUESTION_STATE__RESPONSE_NO,
        };

        IAsyncResult mVirtualKeyboardEntryResult = null;
        bool mTextEntryComplete = false;
        string mTextEntered = "";

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;

            DEFINITIONS_FULL_PATH = System.IO.Path.Combine("Content", QuestionManager.QUESTIONS_FOLDER_NAME, QUESTIONS_FILE_NAME);

            mNoMoreQuestionsToView = false;

            mVirtualKeyboardEntryResult = null;
            mTextEntryComplete = false;
            mTextEntered = "";

            LoadContent();
        }

        public void LoadContent()
        {
            bool success = ParseQuestions();

            if (!success)
                mNoMoreQuestionsToView = true;
        }

        public void UnloadContent()
        {
            mQuestions = null;
            mQuestionsAvailable = null;
        }

        public string GetNextRandomQuestion(out int question_index, int avatar_index)
        {
            // GetRandomInt is called with an upper bound of Count - 1, so both bounds are treated
            // as inclusive. The caller must ensure mQuestionsAvailable is not empty, or this index
            // throws.
            int a_mapped_array_index = RNG.GetRandomInt(0, mQuestionsAvailable.Count - 1);

            question_index = mQuestionsAvailable[a_mapped_array_index];
            // The debug menu's Force Question asks its question in place of the random one, when
            // the question list holds it.
            if (this.AskMyAvatarGame.mDebugMenu.mForceQuestionIndex > Globals.INVALID_QUESTION_INDEX && this.AskMyAvatarGame.mDebugMenu.mForceQuestionIndex < mQuestions.Count)
                question_index = this.AskMyAvatarGame.mDebugMenu.mForceQuestionIndex;
            SetQuestionState(question_index, eQuestionState.QUESTION_STATE__DISPLAYED);

            return BuildQuestionMessage(question_index, true, true);
        }

        public string GetQuestionFromIndex(int question_index, bool with_greeting_text, bool with_word_wrap)
        {
            if (question_index < 0 || question_index >= mQuestions.Count)
            {
                return "";
            }

            return BuildQuestionMessage(question_index, with_greeting_text, with_word_wrap);
        }

        public void SetQuestionToDone(int avatar_index, GameTime game_time)
        {
            AvatarManagerBase.tAvatarInfo avatar_info = this.AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index];

            // Avatar won't display the same question and all further ones for the next 30 seconds.
            int question_index = avatar_info.mQuestionIndex;


            // An out-of-range index only raises a dialog here. Execution continues, and the Remove
            // below then finds nothing.
            if (question_index < 0 || question_index >= mQuestions.Count)
            {
                if (AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo() == true)
                {
                    this.AskMyAvatarGame.EnableMessageDialog("INVALID QUESTION INDEX!", "ERROR");
                }
            }

            // This is a struct copy, so the changed timers take effect only after it is written
            // back into mAvatars below.
            avatar_info.mTimeUntilMessageDisplay = TimeSpan.FromSeconds(Globals.NUM_SECONDS_UNTIL_AVATAR_CAN_DISPLAY_MESSAGE_AGAIN); // This will get decremented from the Update() method.
            avatar_info.mTimeForNewMessageTimer = TimeSpan.Zero;

            this.AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index] = avatar_info;


            this.AskMyAvatarGame.DisableStatsDialog();
            this.AskMyAvatarGame.DisableAvatarDialog();
            this.AskMyAvatarGame.mPlayField.DisableHotSquare();

            // Remove deletes the first match by value, not by position. It can fail when a
            // debug-forced index was never in the list, which is why the error is skipped when
            // mForceQuestionIndex is set.
            bool success = mQuestionsAvailable.Remove(question_index);
            if (success == false && this.AskMyAvatarGame.mDebugMenu.mForceQuestionIndex <= Globals.INVALID_QUESTION_INDEX)
            {
                if (AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo() == true)
                {
                    this.AskMyAvatarGame.EnableMessageDialog("FAILED TO REMOVE QUESTION FROM LIST!", "ERROR");
                }

                // Fail-safe...
                for (int i = 0; i < mQuestionsAvailable.Count; ++i)
                {
                    if (mQuestionsAvailable[i] == question_index)
                    {
                        mQuestionsAvailable.RemoveAt(i);
                        break;
                    }
                }
            }

            DoSanityCheckForAvailableQuestions();

            // Check to see if there are no questions left for this round.
            if (mQuestionsAvailable.Count == 0)
            {
                mNoMoreQuestionsToView = true;
            }

            this.AskMyAvatarGame.mPlayField.ShowObjectThatWeHidDuringQuestion();
            this.AskMyAvatarGame.SetCameraFOVToReach_IN_GAME(game_time);


            ShowAchievement();
        }

        private void ShowAchievement()
        {
            if (this.AskMyAvatarGame.IsUserSignedInToLive() == false)
            {
                return;
            }

            // Immediately check to see if we achieved something!
            TopScoreEntry[] top_score_entry = new TopScoreEntry[1];
            // The milestone count comes from the stored score entry, not from mQuestions. It
            // therefore reflects whatever was last written to the scores for this gamertag.
            this.AskMyAvatarGame.GetScores().fillPageThatContainsGamertagFromFilteredList(0, top_score_entry, this.AskMyAvatarGame.GetSignedInGamer());

            int num_questions_answered = 0;
            if (top_score_entry[0] != null)
            {
                string q_info = top_score_entry[0].QuestionsInfo;
                for (int i = 0; i < q_info.Length; ++i)
                {
                    eQuestionState question_state = this.GetQuestionState(q_info, i);
                    if (question_state == QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES ||
                        question_state == QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO)
                    {
                        num_questions_answered++;
                    }
                }
            }


            // Milestone triggered!
            switch (num_questions_answered)
            {
                case 10:
                case 25:
                case 50:
                case 100:
                case 250:
                case 500:
                    {
                        this.AskMyAvatarGame.mcAudioManager.Play3DCue("MilestoneAchieved", this.AskMyAvatarGame.GetAudioCameraObject());

                        this.AskMyAvatarGame.EnableMessageDialog("You've answered\n" + num_questions_answered + " questions!","CONGRATS!");
                    }
                    break;
            
                    default:
                    {
                    }
                    break;
            }

        }



        private string BuildQuestionMessage(int question_index, bool with_greeting_text, bool with_word_wrap)
        {
            string message = "";

            string message_prefix = "";
            // The intro is picked even when no greeting is wanted, so each build advances the
            // random sequence the same way.
            int random_intro_index = RNG.GetRandomInt(0, mIntros.Length - 1);
            if (with_greeting_text == true)
            {
                // A random float below 0.1 adds the gamertag, so roughly one greeting in ten uses
                // the player's name.
                if (RNG.GetRandomFloat(0,1) < 0.1f)
                {

                    message_prefix = mIntros[random_intro_index] + " " +
                        this.AskMyAvatarGame.GetSignedInGamerTag() +
                        ",\n";
                }
                else
                {
                    message_prefix = mIntros[random_intro_index] + ",\n";
                }
            }
                
            message = message_prefix + mQuestions[question_index].mMessage;


            if (with_word_wrap == true)
            {
                // Call WordWrapper class
                try
                {
                    // The message is wrapped to a width of 450 using the avatar dialog's font.
                    message = WordWrapper.WordWrap(message, Globals.MAX_WITDH_FOR_WORD_WRAPPING, this.AskMyAvatarGame.mAvatarDialog.mMessageFont);
                }
                catch 
                {
                    // If this fails, show nothing rather than overflow the dialog box.
                    message = "";
                }
            }

            return message;
        }

        public void SetQuestionState(int question_index, eQuestionState state)
        {
            // tQuestionsInfo is a struct, so the element must be copied out, changed, and stored
            // back. Changing mQuestions[i].mState directly would not compile.
            tQuestionsInfo info = mQuestions[question_index];
            info.mState = state;
            mQuestions[question_index] = info;
        }

        public eQuestionState GetQuestionState(string question_info, int question_index)
        {
            eQuestionState state = eQuestionState.QUESTION_STATE__NOT_DISPLAYED;

            // Indices past the end of the saved string read as NOT_DISPLAYED, so questions added
            // after a save start out as unseen.
            if (question_index < question_info.Length)
            {
                string char_at_qs_index = question_info.Substring(question_index, 1);
                // Each question takes exactly one character in the saved string, so a state must
                // stay a single digit (0 to 3). A non-digit character throws a FormatException
                // here.
                int question_state_value = int.Parse(char_at_qs_index);

                state = (eQuestionState)(question_state_value);
            }
            else
            {
                state = eQuestionState.QUESTION_STATE__NOT_DISPLAYED;
            }

            return state;
        }


        public void PromptForQuestion()
        {
            // Don't show another request if one is already present.
            if (Guide.IsVisible == false)
            {

                // Prompt for a title
                string titleText = "Ask My Avatar (Winter)";

                // Prompt for a description
                string descriptionText = "Enter your question!";

                // Set the default text that will show up
                string defaultText = "";

                // Show the keyboard
                try
                {
                    mVirtualKeyboardEntryResult = Guide.BeginShowKeyboardInput(AskMyAvatarGame.GetPlayerIndex(), titleText, descriptionText, defaultText, VirtualKeyboardCallback, null);
                }
                catch
                {
                    // We expect an exception here to be thrown at times, because
                    // the 'guide' spent the time executing another instance of
                    // BeginShowKeyboardInput();
                    // So, we'll just abort out of this and we should get stopped by
                    // our 'if' statement above and be able to try again very soon.
                    mTextEntryComplete = true;
                }
            }
        }

        private void VirtualKeyboardCallback(System.IAsyncResult result)
        {
            // The callback uses the stored IAsyncResult rather than the result argument. Input
            // that arrives before BeginShowKeyboardInput returns is therefore ignored.
            if (mVirtualKeyboardEntryResult != null)
            {
                // Store the result of the text.
                string keyboard_input = Guide.EndShowKeyboardInput(mVirtualKeyboardEntryResult);

                if (keyboard_input == null)
                {
                    mTextEntered = "";
                }
                else
                {
                    mTextEntered = keyboard_input;
                }

                // let the caller know that we have some text
                if (mTextEntered != "")
                {
                    this.AskMyAvatarGame.EnableMessageDialog("Thanks for your question!\n\nIt will be made available to\neveryone once it's approved.", "");
                }
            }

            // We don't want to mess around with old values.
            mTextEntryComplete = true;
        }

        private static string[] mIntros = {
            "Hey",
            "Hey there",
            "Hi",
            "Hi there",
            "Hello",
            "Howdy"
        };

        private bool ParseQuestions()
        {
            // Questions are parsed only once for the whole session. A later call keeps the list
            // already loaded.
            if (mQuestions.Count > 0)
            {
                // Don't bother parsing the Questions again.
                return true;
            }


            // If we move to a different context later on (e.g. windows instead of Xbox 360), just swap out this part.
            if (!File.Exists(DEFINITIONS_FULL_PATH))
            {
                System.Console.WriteLine("{0} does not exist.", DEFINITIONS_FULL_PATH);

                return false;
            }

            //-----------------------------------------------------------------
            // Read the file line by line.
            using (StreamReader sr = File.OpenText(DEFINITIONS_FULL_PATH))
            {
                // The first line is read and thrown away as the header.
                string full_string = sr.ReadLine();

                //-------------------------------------------------------------
                // The first line is a header and is skipped.
                full_string = sr.ReadLine();

                //-------------------------------------------------------------

                while (full_string != null)
                {
                    // Blank (or only spaces and tabs), CATEGORY and VERSION lines add no entry, so
                    // question indices count only real question lines. Reordering the file changes
                    // which saved state belongs to which question.
                    if (full_string.StartsWith("CATEGORY") ||
                        full_string.StartsWith("VERSION") ||
                        full_string.Trim() == "")
                    {
                        // Skip any category
                        full_string = sr.ReadLine();
                    }
                    else
                    {
                        full_string = full_string.Trim();
                        
                        // catch gifted non-breaking spaces
                        if (full_string.Contains(AvatarManagerBase.BAD_SPACE))
                        {
                            full_string = full_string.Replace(AvatarManagerBase.BAD_SPACE, " ");
                        }

                        tQuestionsInfo info = new tQuestionsInfo();
                        info.Init();

                        info.mMessage = full_string;

                        mQuestions.Add(info);

                        full_string = sr.ReadLine();
                    }
                }


                sr.Close();
            }

            return true;
        }

        public bool BuildQuestionsAvailable()
        {
            mQuestionsAvailable.Clear();

            string profile_score_questions_info = this.AskMyAvatarGame.GetScores().getQuestionsInfoFromGamertag(0, this.AskMyAvatarGame.GetSignedInGamerTag());

            bool is_valid = false;
            if (profile_score_questions_info != "")
            {
                // A saved string longer than the loaded question list would index past mQuestions,
                // so it is rejected and every question is reset instead.
                if (profile_score_questions_info.Length > mQuestions.Count)
                {
                    // No change made, keep the defaults.
                    is_valid = false;
                }
                else
                {
                    is_valid = true;

                    for (int i = 0; i < profile_score_questions_info.Length; ++i)
                    {
                        // Store which questions are available for this player.
                        eQuestionState question_state = this.GetQuestionState(profile_score_questions_info, i);
                        this.SetQuestionState(i, question_state);
                        if (question_state == eQuestionState.QUESTION_STATE__NOT_DISPLAYED)
                        {
                            AddQuestionToAvailableList(i);
                        }
                    }

                    // Questions beyond the saved length did not exist when the progress was saved,
                    // so they are marked unseen and offered.
                    for (int i = profile_score_questions_info.Length; i < mQuestions.Count; ++i)
                    {
                        SetQuestionState(i, eQuestionState.QUESTION_STATE__NOT_DISPLAYED);
                        AddQuestionToAvailableList(i);
                    }
                }
            }

            if (is_valid == false)
            {
                // Resetting also adds and saves a fresh score entry, so an empty or oversized
                // profile string is replaced by an all-zero one.
                ResetAndMakeAllQuestionsAvailable();
            }

            if (mQuestionsAvailable.Count == 0)
            {
                mNoMoreQuestionsToView = true;
            }
            else
            {
                mNoMoreQuestionsToView = false;
            }
                
            DoSanityCheckForAvailableQuestions();

            return is_valid;
        }

        private void DoSanityCheckForAvailableQuestions()
        {
        }

        // Selectivity of questions pulled from the main pool.
        private void AddQuestionToAvailableList(int question_index)
        {
            // Questions starting with PLACEHOLDER and ones containing vulgar words keep a state
            // slot but are never offered.
            if (mQuestions[question_index].mMessage.StartsWith("PLACEHOLDER") == false &&
                this.AskMyAvatarGame.ContainsVulgarWord(mQuestions[question_index].mMessage) == false)
            {
                mQuestionsAvailable.Add(question_index);
            }
        }

        public void ResetAndMakeAllQuestionsAvailable()
        {
            mQuestionsAvailable.Clear();


            for (int i = 0; i < mQuestions.Count; ++i)
            {
                SetQuestionState(i, eQuestionState.QUESTION_STATE__NOT_DISPLAYED);
                
                AddQuestionToAvailableList(i);
            }

            this.AskMyAvatarGame.AddScoreToList();
            this.AskMyAvatarGame.SaveScore();

            mNoMoreQuestionsToView = false;
        }

        public string BuildQuestionsInfoToSave()
        {
            string questions_info = "";

            // Go through all hot square's assigned question states and write them
            // to the save profile.
            for (int i = 0; i < mQuestions.Count; ++i)
            {
                eQuestionState question_state = this.mQuestions[i].mState;
                int question_state_number = (int)question_state;

                // This writes one digit per question in list order, such as "0123" for four
                // questions. It is the format GetQuestionState reads back.
                questions_info = questions_info + question_state_number.ToString();
            }

            return questions_info;
        }

        public int CalculateNumQuestionsAnswered(string questions_info)
        {
            int num_questions_answered = 0;

            for (int i = 0; i < questions_info.Length; ++i)
            {
                eQuestionState question_state = this.GetQuestionState(questions_info, i);
                if (question_state == QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES ||
                    question_state == QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO)
                {
                    num_questions_answered++;
                }
            }

            return num_questions_answered;
        }


        public void DEBUG_SimulateQuestionsAnswers(GameTime game_time)
        {
            List<string> debug_questions = new List<string>();


            // Mark all questions as answered, until we have exhausted the available number of questions.
            while (mQuestionsAvailable.Count > 0)
            {
                // Set a new question.
                {
                    AvatarManagerBase.tAvatarInfo avatar_info = this.AskMyAvatarGame.mAvatarManager.mAvatars[1];

                    avatar_info.mQuestionIndex = mQuestionsAvailable[0];
                    this.AskMyAvatarGame.mAvatarManager.mAvatars[1] = avatar_info;

                    string question = this.GetQuestionFromIndex(avatar_info.mQuestionIndex, false, false);


                    debug_questions.Add(question);


                    this.AskMyAvatarGame.EnableAvatarDialog(question, AvatarDialog.eDialogOwner.DIALOG_OWNER__AVATAR, 1);

                    SetQuestionToDone(1, game_time);
                }
            }
        }


        // Each run of equal answers becomes one line:
        // the answer digit followed by the run length.
        public string CompressQuestionInfo(string questions_info)
        {
            string compressed_questions_info = "";

            // More details about these variables.
            // s1 = char at i
            // s2 = char at i + n
            // 
            // if s1 == s2  
            // Total Count total_count += 1
            //
            // else
            // apply the total_count to compressed_questions_info
            // Reset the total_count to zero and contine 

            char char1 = '\0';

            // This starts at one for the character itself, so every emitted run is at least 1 and
            // decompression never writes a zero-length run.
            int total_count_initialized_at_one;
            int index1, index2 = 0;
            for (index1 = 0; index1 < questions_info.Length; ++index1)
            {
                char1 = questions_info[index1];

                total_count_initialized_at_one = 1;

                index2 = index1 + 1;
                for (; index2 < questions_info.Length; ++index2)
                {
                    if (questions_info[index2] != char1)
                    {
                        break;
                    }
                    else
                    {
                        // We need to start the total count initialized with at least a value of one.
                        // This is important for the decompression math. Otherwise, we would end up with a zero,
                        // which is wrong.
                        total_count_initialized_at_one++;
                    }
                }

                int answer = int.Parse(questions_info.Substring(index1, 1));

                // Only states 0 to 3 exist in eQuestionState, so any other digit is written as 0
                // (not displayed). A non-digit character makes int.Parse throw before this check.
                if (answer != 0 &&
                    answer != 1 &&
                    answer != 2 &&
                    answer != 3)
                {
                    answer = 0;
                }

                compressed_questions_info = compressed_questions_info + answer.ToString() + total_count_initialized_at_one.ToString() + "\n";

                // This jumps past the run just counted. The loop's ++index1 then lands on the
                // first differing character. For example, "1112" gives runs "13" and "21".
                index1 = index2 - 1;
            }

            return compressed_questions_info;
        }

        // Reverse of CompressQuestionInfo
        public string DecompressQuestionInfo(string compressed_questions_info)
        {
            string questions_info = "";

            //----------------------------------
            // A: count the newlines in order to create the string array
            long count = 0;
            {
                int index = 0;
                // Only lines that end in '\n' are counted, so a trailing fragment with no newline
                // is ignored rather than decoded.
                while ((index = compressed_questions_info.IndexOf('\n', index)) != -1)
                {
                    count++;
                    index++;
                }
            }

            //----------------------------------
            // B: split into a new array of compressed_questions_info strings
            // Also, remove the pesky carriage returns, if they are present.
            string[] decompressed_answers = compressed_questions_info.Replace("\r", "").Split('\n');

            //----------------------------------
            // C: Go through the strings that have the following format:
            // '#' + total_count.ToString() + '\n' 
            // In other words, something like:
            // 23
            // 12
            // 33
            // 11
            // 32
            // 21
            // etc.
            // where the first character is the answer to the question, and the second(s) is the total_count.
            for (int i = 0; i < count; ++i)
            {
                // Each line is a one-digit state followed by the run length, so character 0 is the
                // state and the rest is the count. An empty line inside the first count lines
                // would throw here, and so would a non-digit state.
                string number_in_string_format = decompressed_answers[i][0].ToString();
                int decompressed_answer = int.Parse(number_in_string_format);
                if (decompressed_answer != 0 &&
                    decompressed_answer != 1 &&
                    decompressed_answer != 2 &&
                    decompressed_answer != 3)
                {
                    // Out-of-range states decode as 0 (not displayed), which matches the clamp in
                    // CompressQuestionInfo.
                    number_in_string_format = 0.ToString();
                }

                string answer_repeation_count_in_string_format = decompressed_answers[i];
                answer_repeation_count_in_string_format = answer_repeation_count_in_string_format.Remove(0, 1);

                int answer_repeation_count = int.Parse(answer_repeation_count_in_string_format);

                for (int j = 0; j < answer_repeation_count; ++j)
                {
                    questions_info = questions_info + number_in_string_format;
                }
            }

            return questions_info;
        }
    }
}
