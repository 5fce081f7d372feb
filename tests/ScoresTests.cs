using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The score list, the scoreboards over it, saving and loading it across runs, and sharing it
    // with another console.
    //
    [Collection("Game")]
    public class ScoresTests
    {
        // questions info with the first num_answered questions answered YES
        private static string Answered(AskMyAvatarGame game, int num_answered)
        {
            return new string('2', num_answered) + new string('0', game.mPlayField.mQuestionManager.mQuestions.Count - num_answered);
        }

        // The player's answers (YES for those in yes, NO for those in no), put in the list as
        // AvatarDialog puts them.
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

        // SCOREBOARDS on the main menu. In trial the boards are locked: Down turns no page. Bought,
        // 31 entries make 3 pages of 13 that Down turns (and wraps); F filters to the player's page
        // (Find Me), then to the player's friends (the player alone, at the global rank); Right
        // switches to the questions view; Back returns to the main menu.
        [Fact]
        public void Scoreboards_LockedInTrial_PagesFiltersAndQuestionsViewWhenBought()
        {
            using (TestGame test = new TestGame("Me"))
            {
                AskMyAvatarGame game = test.Game;
                Scoreboards boards = game.mMainMenu.mScoreboards;
                test.ToMainMenu();
                // 30 other players, Other 1 having answered 1 question ... Other 19 and later 19 each
                for (int i = 1; i <= 30; i++)
                {
                    boards.AddScoreToList(TopScoreListContainer.GAME_MODE__DEFAULT, new TopScoreEntry("Other " + i, Answered(game, Math.Min(i, 19))));
                }
                Answer(game, new int[] { 0, 1, 2, 3, 4 }, new int[] { 5, 6, 7, 8, 9 });
                TopScoreListContainer scores = game.GetScores();
                Assert.Equal(31, scores.getFullListSize(TopScoreListContainer.GAME_MODE__DEFAULT));

                test.Press(Keys.Down);
                test.Press(Keys.Enter);
                Assert.True(game.mMainMenu.IsScoreboardsEnabled());
                test.Press(Keys.Down);
                Assert.Equal(0, TestGame.Read<int>(boards, "mCurrentScoreboardPage"));
                test.Press(Keys.Back);
                Assert.False(game.mMainMenu.IsScoreboardsEnabled());

                Guide.SimulateTrialMode = false;
                test.Press(Keys.Enter);
                test.Press(Keys.Down);
                Assert.Equal(1, TestGame.Read<int>(boards, "mCurrentScoreboardPage"));
                // the second page holds ranks 14 to 26: the players with 19 answers first, in the
                // order they came
                TopScoreEntry[] page = new TopScoreEntry[13];
                scores.fillPageFromFullList(TopScoreListContainer.GAME_MODE__DEFAULT, 1, page);
                Assert.Equal(14, page[0].RankAtLastPageFill);
                Assert.Equal("Other 17", page[0].Gamertag);
                Assert.Equal("Me", page[8].Gamertag);
                scores.fillPageFromFullList(TopScoreListContainer.GAME_MODE__DEFAULT, 2, page);
                Assert.Equal("Other 1", page[4].Gamertag);
                Assert.Null(page[5]);
                test.Press(Keys.Down);
                test.Press(Keys.Down);
                Assert.Equal(0, TestGame.Read<int>(boards, "mCurrentScoreboardPage"));

                test.Press(Keys.F);
                Assert.Equal(Scoreboards.FilterActions.SCOREBOARD_FILTER_FIND_ME, TestGame.Read<Scoreboards.FilterActions>(boards, "mFilterState"));
                Assert.Equal(1, TestGame.Read<int>(boards, "mCurrentScoreboardPage"));
                test.Press(Keys.F);
                Assert.Equal(Scoreboards.FilterActions.SCOREBOARD_FILTER_FRIENDS, TestGame.Read<Scoreboards.FilterActions>(boards, "mFilterState"));
                Assert.Equal(1, scores.getFilteredListSize(TopScoreListContainer.GAME_MODE__DEFAULT, game.GetSignedInGamer()));
                scores.fillPageFromFilteredList(TopScoreListContainer.GAME_MODE__DEFAULT, 0, page, game.GetSignedInGamer());
                Assert.Equal("Me", page[0].Gamertag);
                Assert.Equal(22, page[0].RankAtLastPageFill);

                test.Press(Keys.Right);
                Assert.Equal(Scoreboards.DataDisplaying.DATA_DISPLAYING__QUESTIONS, TestGame.Read<Scoreboards.DataDisplaying>(boards, "mDataDisplaying"));
                test.Press(Keys.Back);
                Assert.False(game.mMainMenu.IsScoreboardsEnabled());
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU, game.GetGameState());
            }
        }

        // The questions view: of those who answered a question, the share that said YES and NO;
        // a player who only saw it or skipped it does not count.
        [Fact]
        public void QuestionsView_GivesTheShareOfEachAnswer()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToMainMenu();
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
        }

        // Answer questions, leave the pause menu (which saves), quit; start again with the same
        // gamertag: the same questions stay answered, and the others' entries are back in order.
        [Fact]
        public void SaveAndLoad_KeepsTheAnswersAcrossRuns()
        {
            string folder = TestGame.NewSaveFolder();
            try
            {
                string saved;
                using (TestGame first = new TestGame("Me", folder))
                {
                    first.ToPark();
                    first.Game.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("Other", Answered(first.Game, 12)));
                    Answer(first.Game, new int[] { 1, 3 }, new int[] { 4 });
                    first.Press(Keys.Escape);
                    first.Press(Keys.Escape);
                    saved = first.Game.GetScores().getQuestionsInfoFromGamertag(0, "Me");
                }

                using (TestGame second = new TestGame("Me", folder))
                {
                    second.ToMainMenu();
                    TopScoreListContainer scores = second.Game.GetScores();
                    Assert.Equal(saved, scores.getQuestionsInfoFromGamertag(0, "Me"));
                    TopScoreEntry[] page = new TopScoreEntry[3];
                    scores.fillPageFromFullList(0, 0, page);
                    Assert.Equal(new[] { "Other", "Me" }, new[] { page[0].Gamertag, page[1].Gamertag });
                    Assert.Null(page[2]);
                    QuestionManager questions = second.Game.mPlayField.mQuestionManager;
                    Assert.Equal(QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO, questions.mQuestions[4].mState);
                    Assert.DoesNotContain(3, questions.mQuestionsAvailable);
                    Assert.Contains(2, questions.mQuestionsAvailable);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // A file of another save version is not read: the game starts with a list of the player
        // alone and every question new.
        [Fact]
        public void Load_OtherSaveVersion_StartsAnEmptyList()
        {
            string folder = TestGame.NewSaveFolder();
            Directory.CreateDirectory(Path.Combine(folder, "SaveData"));
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, "SaveData", "Scores.sav"))))
            {
                writer.Write(TopScoreListContainer.SAVE_MAJOR_VERSION + 1);
                writer.Write(0);
                writer.Write("PLAY_FIELD");
                writer.Write(1);
            }
            try
            {
                using (TestGame test = new TestGame("Me", folder))
                {
                    test.ToMainMenu();
                    Assert.Equal(1, test.Game.GetScores().getFullListSize(0));
                    Assert.Equal(test.Game.mPlayField.mQuestionManager.mQuestions.Count, test.Game.mPlayField.mQuestionManager.mQuestionsAvailable.Count);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // The other console of the sharing test: its score list, questions and sync manager, with
        // the gamer signed in at its controller.
        private static AskMyAvatarGame OtherConsole(string gamertag, PlayerIndex player_index, int num_questions, string save_folder)
        {
            AskMyAvatarGame game = (AskMyAvatarGame)FormatterServices.GetUninitializedObject(typeof(AskMyAvatarGame));
            typeof(AskMyAvatarGame).GetField("mPlayerIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, player_index);
            game.mPlayField = (PlayField)FormatterServices.GetUninitializedObject(typeof(PlayField));
            game.mPlayField.mQuestionManager = new QuestionManager();
            game.mPlayField.mQuestionManager.AskMyAvatarGame = game;
            for (int i = 0; i < num_questions; i++)
            {
                QuestionManager.tQuestionsInfo info = new QuestionManager.tQuestionsInfo();
                info.Init();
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
            SignedInGamer.SignIn(player_index, gamertag);
            Environment.SetEnvironmentVariable("ASKMYAVATAR_SAVE_DIR", save_folder);
            game.mOnlineManager.PressStartActivated();
            game.mOnlineManager.Update(TestGame.FRAME);
            return game;
        }

        // Two consoles' lists merge: each one's entries end in the other's list. The other console
        // held an older entry of this player, which the newer one replaces, and which does not
        // come back over the newer one.
        [Fact]
        public void ScoreSharing_TwoConsolesExchangeTheirEntries()
        {
            Guide.SimulateTrialMode = false;
            using (TestGame test = new TestGame("Alice"))
            {
                AskMyAvatarGame alice = test.Game;
                test.ToMainMenu();
                string bob_folder = TestGame.NewSaveFolder();
                AskMyAvatarGame bob = OtherConsole("Bob", PlayerIndex.Two, alice.mPlayField.mQuestionManager.mQuestions.Count, bob_folder);
                try
                {
                    bob.mMainMenu.mScoreboards.AddScoreToList(0, new TopScoreEntry("Alice", Answered(alice, 1)));
                    Answer(alice, new int[] { 0, 1, 2 }, new int[] { 3 });
                    Answer(bob, new int[] { 7 }, new int[0]);
                    Assert.True(alice.GetSyncManager().IsEnabled() && bob.GetSyncManager().IsEnabled());

                    test.RunUntil(() =>
                    {
                        bob.GetSyncManager().Update(TestGame.FRAME);
                        return bob.GetScores().getQuestionsInfoFromGamertag(0, "Alice").StartsWith("2223")
                            && alice.GetScores().containsEntryForGamertag(0, "Bob");
                    });
                    test.RunFor(0.5f);
                    Assert.Equal(bob.GetScores().getQuestionsInfoFromGamertag(0, "Bob"), alice.GetScores().getQuestionsInfoFromGamertag(0, "Bob"));
                    Assert.Equal(alice.GetScores().getQuestionsInfoFromGamertag(0, "Alice"), bob.GetScores().getQuestionsInfoFromGamertag(0, "Alice"));
                }
                finally
                {
                    bob.mOnlineManager.StopSyncManager();
                    SignedInGamer.SignOut(PlayerIndex.Two);
                    if (Directory.Exists(bob_folder))
                    {
                        Directory.Delete(bob_folder, true);
                    }
                }
            }
        }

        // The licence check: in trial the sync manager does not start, even when asked directly.
        [Fact]
        public void Trial_SyncManagerDoesNotStart()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToMainMenu();
                game.GetSyncManager().start(game.GetSignedInGamer(), game.GetScores());
                test.RunFor(0.5f);
                Assert.False(game.IsSyncManagerEnabled());
                Assert.False(game.GetSyncManager().IsEnabled());
                Assert.Equal(1, game.GetScores().getFullListSize(0));
            }
        }

        // One entry per gamertag, in rank order, and no more than the list's size.
        [Fact]
        public void AddEntry_KeepsOneEntryPerGamertagInRankOrderWithinItsSize()
        {
            using (TestGame test = new TestGame())
            {
                test.RunUntil(() => test.Game.AreGlobalAssetsLoaded());
                AskMyAvatarGame game = test.Game;
                TopScoreListContainer scores = new TopScoreListContainer(1, 3, game);
                scores.addEntry(0, new TopScoreEntry("A", Answered(game, 2)), null);
                scores.addEntry(0, new TopScoreEntry("B", Answered(game, 5)), null);
                scores.addEntry(0, new TopScoreEntry("C", Answered(game, 3)), null);
                scores.addEntry(0, new TopScoreEntry("A", Answered(game, 6)), null);
                scores.addEntry(0, new TopScoreEntry("D", Answered(game, 1)), null);

                TopScoreEntry[] page = new TopScoreEntry[4];
                scores.fillPageFromFullList(0, 0, page);
                Assert.Equal(new[] { "A", "B", "C" }, new[] { page[0].Gamertag, page[1].Gamertag, page[2].Gamertag });
                Assert.Null(page[3]);
                Assert.Equal("", scores.getQuestionsInfoFromGamertag(0, "D"));
            }
        }
    }
}
