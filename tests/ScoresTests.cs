using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AskMyAvatar.Tests
{
    // These tests change the trial mode, the signed-in gamer and the save folder, which are
    // process-wide, so they run apart from the other tests.
    [CollectionDefinition("Scores", DisableParallelization = true)]
    public class ScoresCollection
    {
    }

    //
    // The score list, the scoreboards over it, saving and loading it, and sharing it between two
    // sync managers in one process.
    //
    [Collection("Scores")]
    public class ScoresTests : IDisposable
    {
        private const int NUM_QUESTIONS = 20;
        private static readonly GameTime FRAME = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0));

        private readonly string mSaveRoot = Path.Combine(Path.GetTempPath(), "amaScores_" + Guid.NewGuid().ToString("N"));

        public ScoresTests()
        {
            SignedInGamer.SignOut(PlayerIndex.One);
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            SignedInGamer.SignOut(PlayerIndex.One);
            Environment.SetEnvironmentVariable("ASKMYAVATAR_SAVE_DIR", null);
            if (Directory.Exists(mSaveRoot))
            {
                Directory.Delete(mSaveRoot, true);
            }
        }

        // A game without a window: its play field's questions, the main menu's scoreboards, the
        // online manager with its sync manager, and the save/load manager.
        private static AskMyAvatarGame NewGame()
        {
            AskMyAvatarGame game = (AskMyAvatarGame)FormatterServices.GetUninitializedObject(typeof(AskMyAvatarGame));
            game.mPlayField = (PlayField)FormatterServices.GetUninitializedObject(typeof(PlayField));
            game.mPlayField.mQuestionManager = new QuestionManager();
            game.mPlayField.mQuestionManager.AskMyAvatarGame = game;
            for (int i = 0; i < NUM_QUESTIONS; i++)
            {
                QuestionManager.tQuestionsInfo info = new QuestionManager.tQuestionsInfo();
                info.Init();
                info.mMessage = "Question " + i;
                game.mPlayField.mQuestionManager.mQuestions.Add(info);
            }
            game.mMainMenu = (MainMenu)FormatterServices.GetUninitializedObject(typeof(MainMenu));
            game.mMainMenu.mScoreboards = new Scoreboards();
            game.mMainMenu.mScoreboards.AskMyAvatarGame = game;
            game.mOnlineManager = new OnlineManager();
            game.mOnlineManager.AskMyAvatarGame = game;
            game.mOnlineManager.mSyncManager = new OnlineDataSyncManager(1, game);
            game.mOnlineManager.Init();
            game.SetOnlineSystemMessage("");
            game.SetOnlineSystemMessage_Detailed("");
            game.Initialize_Scores();
            return game;
        }

        // As at the press-start screen: the gamer signs in, and the online manager opens the save
        // device in its folder, loads the data and starts the sync manager where it may.
        private void SignInAndLoad(AskMyAvatarGame game, string gamertag, string save_folder)
        {
            SignedInGamer.SignOut(PlayerIndex.One);
            SignedInGamer.SignIn(PlayerIndex.One, gamertag);
            Environment.SetEnvironmentVariable("ASKMYAVATAR_SAVE_DIR", Path.Combine(mSaveRoot, save_folder));
            game.mOnlineManager.PressStartActivated();
            game.mOnlineManager.Update(FRAME);
        }

        // The player answers questions: YES for those in yes, NO for those in no; the answer is
        // added to the list as AvatarDialog adds it.
        private static void Answer(AskMyAvatarGame game, int[] yes, int[] no)
        {
            QuestionManager questions = game.mPlayField.mQuestionManager;
            foreach (int i in yes)
            {
                questions.SetQuestionState(i, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES);
            }
            foreach (int i in no)
            {
                questions.SetQuestionState(i, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO);
            }
            game.AddScoreToList();
        }

        // Questions info with the first num_answered questions answered YES
        private static string Answered(int num_answered)
        {
            return new string('2', num_answered) + new string('0', NUM_QUESTIONS - num_answered);
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        private static FieldInfo Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        [Fact]
        public void BoughtGame_ScoreboardsPageAndFilterTheList()
        {
            Guide.SimulateTrialMode = false;
            AskMyAvatarGame game = NewGame();
            SignInAndLoad(game, "Me", "boards");
            Scoreboards boards = game.mMainMenu.mScoreboards;

            // 30 other players, Other 1 having answered 1 question ... Other 19 and later 19 each
            for (int i = 1; i <= 30; i++)
            {
                boards.AddScoreToList(TopScoreListContainer.GAME_MODE__DEFAULT, new TopScoreEntry("Other " + i, Answered(Math.Min(i, 19))));
            }
            Answer(game, new int[] { 0, 1, 2, 3, 4 }, new int[] { 5, 6, 7, 8, 9 });

            TopScoreListContainer scores = game.GetScores();
            Assert.Equal(31, scores.getFullListSize(TopScoreListContainer.GAME_MODE__DEFAULT));
            Assert.False((bool)Call(boards, "IsScoreboardLocked"));

            // Global: 31 entries make 3 pages of 13; the second page holds ranks 14 to 26, the
            // players with 19 answers first, in the order they came
            Assert.Equal(3, (int)Call(boards, "GetTotalNumPagesWithData", TopScoreListContainer.GAME_MODE__DEFAULT));
            TopScoreEntry[] page = new TopScoreEntry[13];
            scores.fillPageFromFullList(TopScoreListContainer.GAME_MODE__DEFAULT, 0, page);
            Assert.Equal("Other 19", page[0].Gamertag);
            Assert.Equal(1, page[0].RankAtLastPageFill);
            scores.fillPageFromFullList(TopScoreListContainer.GAME_MODE__DEFAULT, 1, page);
            Assert.Equal(14, page[0].RankAtLastPageFill);
            Assert.Equal("Other 17", page[0].Gamertag);
            Assert.Equal("Me", page[8].Gamertag);
            Assert.Equal("Other 9", page[9].Gamertag);
            scores.fillPageFromFullList(TopScoreListContainer.GAME_MODE__DEFAULT, 2, page);
            Assert.Equal("Other 1", page[4].Gamertag);
            Assert.Null(page[5]);

            // Find Me: the page that holds the player (rank 22)
            Field(boards, "mFilterState").SetValue(boards, Scoreboards.FilterActions.SCOREBOARD_FILTER_FIND_ME);
            Call(boards, "UpdateFilteredList_FINDME", TopScoreListContainer.GAME_MODE__DEFAULT);
            Assert.Equal(1, (int)Field(boards, "mCurrentScoreboardPage").GetValue(boards));

            // Friends: the player (the stand-in's profile has no friends), at their global rank
            Field(boards, "mFilterState").SetValue(boards, Scoreboards.FilterActions.SCOREBOARD_FILTER_FRIENDS);
            Assert.Equal(1, (int)Call(boards, "GetTotalNumPagesWithData", TopScoreListContainer.GAME_MODE__DEFAULT));
            scores.fillPageFromFilteredList(TopScoreListContainer.GAME_MODE__DEFAULT, 0, page, game.GetSignedInGamer());
            Assert.Equal("Me", page[0].Gamertag);
            Assert.Equal(22, page[0].RankAtLastPageFill);
            Assert.Null(page[1]);
        }

        // The questions view: of those who answered a question, the share that said YES and NO
        [Fact]
        public void QuestionsView_GivesTheShareOfEachAnswer()
        {
            AskMyAvatarGame game = NewGame();
            game.mMainMenu.mScoreboards.CreateScores();
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("A", "2230"));
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("B", "2300"));
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("C", "3100"));
            game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("D", "21"));

            int count;
            Assert.Equal(75, game.GetPercentageOfSameResponses(0, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, out count));
            Assert.Equal(3, count);
            Assert.Equal(25, game.GetPercentageOfSameResponses(0, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, out count));
            // Question 1: A said YES, B said NO; C only saw it and D skipped it
            Assert.Equal(50, game.GetPercentageOfSameResponses(1, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, out count));
            Assert.Equal(0, game.GetPercentageOfSameResponses(3, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES, out count));
        }

        // Answer questions, quit, start again with the same gamertag: the same questions stay
        // answered, and the others' entries are back in their order.
        [Fact]
        public void SaveAndLoad_KeepsTheAnswersAcrossRuns()
        {
            AskMyAvatarGame first = NewGame();
            SignInAndLoad(first, "Me", "run");
            first.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("Other", Answered(12)));
            Answer(first, new int[] { 1, 3 }, new int[] { 4 });
            first.SaveScore();
            string saved = first.GetScores().getQuestionsInfoFromGamertag(0, "Me");

            AskMyAvatarGame second = NewGame();
            SignInAndLoad(second, "Me", "run");

            TopScoreListContainer scores = second.GetScores();
            Assert.Equal(saved, scores.getQuestionsInfoFromGamertag(0, "Me"));
            TopScoreEntry[] page = new TopScoreEntry[2];
            scores.fillPageFromFullList(0, 0, page);
            Assert.Equal(new[] { "Other", "Me" }, new[] { page[0].Gamertag, page[1].Gamertag });
            QuestionManager questions = second.mPlayField.mQuestionManager;
            Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, questions.mQuestions[4].mState);
            Assert.DoesNotContain(3, questions.mQuestionsAvailable);
            Assert.Contains(2, questions.mQuestionsAvailable);
        }

        // A file of another save version is not read: the game starts with an empty list
        [Fact]
        public void Load_OtherSaveVersion_StartsAnEmptyList()
        {
            string folder = Path.Combine(mSaveRoot, "old", "SaveData");
            Directory.CreateDirectory(folder);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, "Scores.sav"))))
            {
                writer.Write(TopScoreListContainer.SAVE_MAJOR_VERSION + 1);
                writer.Write(0);
                writer.Write("PLAY_FIELD");
                writer.Write(1);
            }

            AskMyAvatarGame game = NewGame();
            SignInAndLoad(game, "Me", "old");

            Assert.Equal(1, game.GetScores().getFullListSize(0));
            Assert.Equal(NUM_QUESTIONS, game.mPlayField.mQuestionManager.mQuestionsAvailable.Count);
        }

        // Two consoles' lists merge: each sync manager's entries end in the other's list. The
        // second one held an older entry of the first player, which the newer one replaces, and
        // which does not come back over the newer one.
        [Fact]
        public void TwoSyncManagers_ExchangeTheirEntries()
        {
            Guide.SimulateTrialMode = false;
            AskMyAvatarGame a = NewGame();
            AskMyAvatarGame b = NewGame();
            SignInAndLoad(a, "Alice", "a");
            SignInAndLoad(b, "Bob", "b");
            b.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("Alice", Answered(1)));
            Answer(a, new int[] { 0, 1, 2 }, new int[] { 3 });
            Answer(b, new int[] { 7 }, new int[0]);
            Assert.True(a.GetSyncManager().IsEnabled() && b.GetSyncManager().IsEnabled());

            for (int i = 0; i < 10; i++)
            {
                a.GetSyncManager().Update(FRAME);
                b.GetSyncManager().Update(FRAME);
            }

            string alice = a.GetScores().getQuestionsInfoFromGamertag(0, "Alice");
            Assert.Equal("2223", alice.Substring(0, 4));
            Assert.Equal(alice, b.GetScores().getQuestionsInfoFromGamertag(0, "Alice"));
            Assert.Equal(b.GetScores().getQuestionsInfoFromGamertag(0, "Bob"), a.GetScores().getQuestionsInfoFromGamertag(0, "Bob"));
            Assert.Equal(OnlineDataSyncManager.eSyncState.STATE__SLEEPING, a.GetSyncManager().MyState);

            a.mOnlineManager.StopSyncManager();
            b.mOnlineManager.StopSyncManager();
            Assert.False(a.GetSyncManager().IsEnabled());
        }

        // In trial the sync manager does not start, even when asked directly
        [Fact]
        public void Trial_SyncManagerDoesNotStart()
        {
            AskMyAvatarGame game = NewGame();
            SignInAndLoad(game, "Me", "trial");
            game.GetSyncManager().start(game.GetSignedInGamer(), game.GetScores());

            Assert.False(game.IsSyncManagerEnabled());
            Assert.False(game.GetSyncManager().IsEnabled());
            Assert.Equal(1, game.GetScores().getFullListSize(0));
        }

        // One entry per gamertag, in rank order, and no more than the list's size
        [Fact]
        public void AddEntry_KeepsOneEntryPerGamertagInRankOrderWithinItsSize()
        {
            AskMyAvatarGame game = NewGame();
            TopScoreListContainer scores = new TopScoreListContainer(1, 3, game);
            scores.addEntry(0, new TopScoreEntry("A", Answered(2)), null);
            scores.addEntry(0, new TopScoreEntry("B", Answered(5)), null);
            scores.addEntry(0, new TopScoreEntry("C", Answered(3)), null);
            scores.addEntry(0, new TopScoreEntry("A", Answered(6)), null);
            scores.addEntry(0, new TopScoreEntry("D", Answered(1)), null);

            TopScoreEntry[] page = new TopScoreEntry[4];
            scores.fillPageFromFullList(0, 0, page);
            Assert.Equal(new[] { "A", "B", "C" }, new[] { page[0].Gamertag, page[1].Gamertag, page[2].Gamertag });
            Assert.Null(page[3]);
            Assert.Equal("", scores.getQuestionsInfoFromGamertag(0, "D"));
        }
    }
}
