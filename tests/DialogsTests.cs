using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The message, stats and confirmation dialogs as the game joins them, and the question the
    // debug menu forces. The trial mode is process-wide, so these run with the scores tests.
    //
    [Collection("Scores")]
    public class DialogsTests : IDisposable
    {
        private const int NUM_QUESTIONS = 10;
        private const int AVATAR = 1;
        private const int QUESTION = 2;

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
        }

        // A game without a window: the park's camera, the dialogs, the questions of a play field,
        // the score list, and two avatars (the player and one that asked QUESTION) with their
        // animations.
        private static AskMyAvatarGame NewGame()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            game.Initialize_Dialogs();
            game.mPauseMenu = new PauseMenu();
            game.mFadeToBlackSystem = new FadeToBlackSystem();
            game.mDebugMenu = new DebugMenu();
            game.mOnlineManager = new OnlineManager();
            game.mOnlineManager.AskMyAvatarGame = game;
            game.mOnlineManager.Init();
            game.Initialize_Scores();

            game.mPlayField = (PlayField)FormatterServices.GetUninitializedObject(typeof(PlayField));
            game.mPlayField.AskMyAvatarGame = game;
            game.mPlayField.mHotSquare.mSceneObj = new SceneObject("HotSquare", new BoundingBox());
            typeof(PlayField).GetField("mSceneObjectsToHideDuringQuestion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game.mPlayField, new System.Collections.Generic.List<SceneObject>());
            QuestionManager questions = new QuestionManager();
            questions.AskMyAvatarGame = game;
            for (int i = 0; i < NUM_QUESTIONS; i++)
            {
                QuestionManager.tQuestionsInfo info = new QuestionManager.tQuestionsInfo();
                info.Init();
                info.mMessage = "Question " + i + "?";
                questions.mQuestions.Add(info);
                questions.mQuestionsAvailable.Add(i);
            }
            game.mPlayField.mQuestionManager = questions;
            game.Initialize_AvatarDialog();

            game.mMainMenu = (MainMenu)FormatterServices.GetUninitializedObject(typeof(MainMenu));
            game.mMainMenu.mScoreboards = new Scoreboards();
            game.mMainMenu.mScoreboards.AskMyAvatarGame = game;
            game.mMainMenu.mScoreboards.CreateScores();

            // the built animations, in the game's build output
            game.mContentRepository = new ContentManager(new GameServiceContainer(), TestGame.ContentDirectory());
            game.mAvatarManager = new AvatarManagerXbox();
            game.mAvatarManager.AskMyAvatarGame = game;
            for (int i = 0; i <= AVATAR; i++)
            {
                AvatarManagerBase.tAvatarInfo avatar = new AvatarManagerBase.tAvatarInfo();
                avatar.Init();
                avatar.mAvatarDescription = AvatarDescription.CreateRandom();
                avatar.mQuestionIndex = (i == AVATAR) ? QUESTION : -1;
                game.mAvatarManager.mAvatars.Add(avatar);
            }
            game.mAvatarManager.mAvatarAnimator = new AvatarAnimatorXbox();
            game.mAvatarManager.mAvatarAnimator.Initialize(game, game.mAvatarManager);
            game.mAvatarManager.mAvatarAnimator.LoadAllAnimations();
            return game;
        }

        private static void Frame(AskMyAvatarGame game, params Keys[] keys)
        {
            TestGame.KeysDown(game, keys);
            game.Update_Dialogs(TestGame.FRAME);
        }

        // Snowball's "You've hit Everyone!": the key press that raised it does not close it, the
        // next press of the confirm key does.
        [Fact]
        public void MessageDialog_StaysUpUntilThePlayerConfirms()
        {
            AskMyAvatarGame game = NewGame();
            TestGame.KeysDown(game, Keys.Enter);
            game.EnableMessageDialog("You've hit\nEveryone!", "CONGRATS!");
            game.Update_Dialogs(TestGame.FRAME);
            Assert.True(game.IsMessageDialogEnabled());
            Frame(game, Keys.Enter);
            Frame(game);
            Frame(game, Keys.N);
            Assert.True(game.IsMessageDialogEnabled());
            Assert.Equal("CONGRATS!", game.mMessageDialog.mHeaderText);

            Frame(game, Keys.Enter);
            Assert.False(game.IsMessageDialogEnabled());
        }

        // After the player says YES (as AvatarDialog answers): the dialog gives how many players
        // said YES to that question and their share, the avatar plays a response move, and
        // closing it sends the question away for 30 seconds.
        [Fact]
        public void StatsDialog_BoughtGame_GivesTheSameAnswers_AndClosingSendsTheQuestionAway()
        {
            Guide.SimulateTrialMode = false;
            AskMyAvatarGame game = NewGame();
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("A", "0020"));
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("B", "0030"));
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("C", "2223"));
            int count;
            int percent = (int)game.GetPercentageOfSameResponses(QUESTION, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, out count);
            Assert.Equal(2, count);

            game.mPlayField.mQuestionManager.SetQuestionState(QUESTION, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES);
            TestGame.KeysDown(game, Keys.Y);
            game.EnableStatsDialog(AVATAR, true);
            game.Update_Dialogs(TestGame.FRAME);
            Assert.True(game.IsStatsDialogEnabled());
            Assert.Contains("2 players answered YES", game.mStatsDialog.mMessageText);
            Assert.Contains(percent + "%", game.mStatsDialog.mMessageText);

            AvatarAnimatorBase animator = game.mAvatarManager.mAvatarAnimator;
            AvatarAnimatorBase.AnimationType move = game.mAvatarManager.mAvatars[AVATAR].mCurrentAnimationType;
            Assert.Contains(move, animator.mMaleAnswerResponsesAnims.Concat(animator.mFemaleAnswerResponsesAnims));

            Frame(game);
            Frame(game, Keys.Enter);
            Assert.False(game.IsStatsDialogEnabled());
            Assert.False(game.IsAvatarDialogEnabled());
            Assert.DoesNotContain(QUESTION, game.mPlayField.mQuestionManager.mQuestionsAvailable);
            Assert.Equal(TimeSpan.FromSeconds(30), game.mAvatarManager.mAvatars[AVATAR].mTimeUntilMessageDisplay);
            Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, game.mPlayField.mQuestionManager.mQuestions[QUESTION].mState);
        }

        // The licence check: in trial the dialog shows the trial message, not the others' answers.
        [Fact]
        public void StatsDialog_Trial_ShowsTheTrialMessage()
        {
            AskMyAvatarGame game = NewGame();
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("A", "0030"));
            game.EnableStatsDialog(AVATAR, false);
            Assert.Equal(Globals.TRIAL_MESSAGE, game.mStatsDialog.mMessageText);
        }

        // The pause menu's RESET MY ANSWERS: No keeps the answers, Yes makes every question
        // available again.
        [Fact]
        public void StartOver_NoKeepsTheAnswers_YesMakesEveryQuestionAvailable()
        {
            AskMyAvatarGame game = NewGame();
            QuestionManager questions = game.mPlayField.mQuestionManager;
            questions.SetQuestionState(QUESTION, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO);
            questions.mQuestionsAvailable.Remove(QUESTION);

            game.AskIfUserWantsToStartOver();
            Frame(game, Keys.Y);
            Assert.True(game.IsConfirmationDialogEnabled());
            Frame(game);
            Frame(game, Keys.N);
            Assert.False(game.IsConfirmationDialogEnabled());
            Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, questions.mQuestions[QUESTION].mState);
            Assert.Equal(NUM_QUESTIONS - 1, questions.mQuestionsAvailable.Count);

            game.AskIfUserWantsToStartOver();
            Frame(game);
            Frame(game, Keys.Y);
            Assert.False(game.IsConfirmationDialogEnabled());
            Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__NOT_DISPLAYED, questions.mQuestions[QUESTION].mState);
            Assert.Equal(NUM_QUESTIONS, questions.mQuestionsAvailable.Count);
        }

        // The debug menu's Force Question: that question is asked even when it is not among the
        // available ones.
        [Fact]
        public void ForceQuestion_IsTheQuestionAsked()
        {
            AskMyAvatarGame game = NewGame();
            QuestionManager questions = game.mPlayField.mQuestionManager;
            questions.mQuestionsAvailable.Remove(7);
            game.mDebugMenu.mForceQuestionIndex = 7;

            int question_index;
            questions.GetNextRandomQuestion(out question_index, AVATAR);
            Assert.Equal(7, question_index);
            Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__DISPLAYED, questions.mQuestions[7].mState);
        }
        // The answers counted from the player's entry in the score list: the tenth brings the
        // milestone message, the ninth none.
        [Fact]
        public void TenthAnswer_BringsTheMilestoneMessage()
        {
            AskMyAvatarGame game = NewGame();
            game.Initialize_AudioAndParticles();
            game.LoadContent_Audio();
            game.mOnlineManager.mSignedInPlayer = SignedInGamer.SignIn(PlayerIndex.One, "Tester");
            typeof(OnlineManager).GetField("mSignedInGamerTag", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game.mOnlineManager, "Tester");
            QuestionManager questions = game.mPlayField.mQuestionManager;
            try
            {
                for (int answered = 1; answered <= 10; answered++)
                {
                    questions.SetQuestionState(answered - 1, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES);
                    game.AddScoreToList();
                    questions.SetQuestionToDone(AVATAR, TestGame.FRAME);
                    Assert.Equal(answered == 10, game.IsMessageDialogEnabled());
                }
                Assert.Equal("CONGRATS!", game.mMessageDialog.mHeaderText);
                Assert.Contains("10 questions", game.mMessageDialog.mMessageText);
            }
            finally
            {
                game.mcAudioManager.StopAllAudio();
                FrameworkDispatcher.Update();
                SignedInGamer.SignOut(PlayerIndex.One);
            }
        }
    }
}
