using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The screens behind the fade to black, the main menu, and what the game reads from its
    // Content folder: the questions, the avatar names, the random picks among the questions and
    // the wrapping of a question in the dialog's font. The trial mode and the working folder are
    // process-wide, so these run with the scores tests.
    //
    [Collection("Scores")]
    public class GameFlowTests : IDisposable
    {
        private const float FADE_SECONDS = 0.7f;

        private readonly string mWorkingFolder = Directory.GetCurrentDirectory();

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            Directory.SetCurrentDirectory(mWorkingFolder);
        }

        // A game without a window, in its build output folder as Program.Main puts it: the fade,
        // the screen changes, the main menu, audio, the online and save managers, and the play
        // field's question manager, which reads the questions as PlayField.Initialize has it.
        private static AskMyAvatarGame NewGame()
        {
            Directory.SetCurrentDirectory(TestGame.OutputDirectory());
            AskMyAvatarGame game = (AskMyAvatarGame)FormatterServices.GetUninitializedObject(typeof(AskMyAvatarGame));
            game.Initialize_AudioAndParticles();
            game.mDebugMenu = new DebugMenu();
            game.mOnlineManager = new OnlineManager();
            game.mOnlineManager.AskMyAvatarGame = game;
            game.mOnlineManager.mSyncManager = new OnlineDataSyncManager(1, game);
            game.mOnlineManager.Init();
            game.Initialize_Scores();
            game.mFadeToBlackSystem = new FadeToBlackSystem();
            game.mFadeToBlackSystem.Initialize(game);
            game.mGameTransitioners = new GameTransitioners();
            game.mGameTransitioners.Initialize(game);
            game.mMainMenu = new MainMenu();
            game.mMainMenu.Initialize(game);
            game.mPlayField = (PlayField)FormatterServices.GetUninitializedObject(typeof(PlayField));
            game.mPlayField.mQuestionManager = new QuestionManager();
            game.mPlayField.mQuestionManager.Initialize(game);
            game.SetGameState(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU);
            return game;
        }

        // The game's frames for the fade until the condition holds (at most 5 seconds); gives the
        // seconds taken.
        private static float RunFadeUntil(AskMyAvatarGame game, Func<bool> condition)
        {
            int frames = 0;
            for (; frames < 300 && condition() == false; frames++)
            {
                game.mFadeToBlackSystem.Update(TestGame.FRAME);
            }
            return frames * (float)TestGame.FRAME.ElapsedGameTime.TotalSeconds;
        }

        // PLAY's change of screen: the request only starts the fade; the main menu stays under it
        // until the screen is fully black, then the loading screen is there and the fade clears.
        [Fact]
        public void ScreenChange_WaitsForTheFullyBlackScreenThenTheFadeClears()
        {
            AskMyAvatarGame game = NewGame();
            FadeToBlackSystem fade = game.mFadeToBlackSystem;
            game.mGameTransitioners.TransitionFromMainMenuToLoadingScreen(TestGame.FRAME);
            Assert.True(fade.IsFadingToBlack());

            bool black_before_change = false;
            float seconds = RunFadeUntil(game, () =>
            {
                bool changed = game.GetGameState() != AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU;
                black_before_change |= (changed == false && fade.IsFullyBlack());
                return changed;
            });
            Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_LOADING_SCREEN, game.GetGameState());
            Assert.False(black_before_change);
            Assert.True(fade.IsFullyBlack());
            Assert.True(seconds > FADE_SECONDS, seconds.ToString());

            seconds = RunFadeUntil(game, () => fade.IsActive() == false);
            Assert.True(seconds > FADE_SECONDS, seconds.ToString());
            Assert.False(fade.IsActive() || fade.IsFullyBlack());
            Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_LOADING_SCREEN, game.GetGameState());
        }

        // BUY GAME! is on offer in trial only; EXIT fades to black and then shuts the game down.
        [Fact]
        public void MainMenu_OffersBuyGameInTrialOnly_AndExitShutsDownBehindTheFade()
        {
            AskMyAvatarGame game = NewGame();
            Assert.Contains(MainMenu.MENU_BUY_GAME, game.mMainMenu.GetMenuLines());
            Guide.SimulateTrialMode = false;
            Assert.DoesNotContain(MainMenu.MENU_BUY_GAME, game.mMainMenu.GetMenuLines());

            game.mMainMenu.Select(MainMenu.MENU_EXIT, TestGame.FRAME);
            Assert.True(game.IsFadingToBlack());
            Assert.False(game.mGameIsExiting);
            RunFadeUntil(game, () => game.mGameIsExiting);
            Assert.True(game.mGameIsExiting);
            Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU, game.GetGameState());
        }

        // The play field's questions and, at press start, the avatar names are read from the
        // files deployed under Content.
        [Fact]
        public void QuestionsAndAvatarNames_AreReadFromTheContentFiles()
        {
            AskMyAvatarGame game = NewGame();
            string[] questions = File.ReadLines(Path.Combine("Content", "Questions", "default_questions.txt")).Skip(1)
                .Where(line => line.Length > 0 && !line.StartsWith("CATEGORY") && !line.StartsWith("VERSION")).ToArray();
            QuestionManager manager = game.mPlayField.mQuestionManager;
            Assert.Equal(questions.Length, manager.mQuestions.Count);
            Assert.Equal(questions[0], manager.GetQuestionFromIndex(0, false, false));

            game.mAvatarManager = new AvatarManagerXbox();
            game.mAvatarManager.Initialize(game);
            game.mAvatarManager.mAvatarLoader.ResetAndLoadContent();
            string[] names = File.ReadLines(Path.Combine("Content", "AvatarNames", "default_names.txt")).ElementAt(1).Split('\t');
            Assert.Equal(names[0], game.mAvatarManager.mAvatarLoader.mMaleNames[0]);
            Assert.Equal(names[1], game.mAvatarManager.mAvatarLoader.mFemaleNames[0]);
        }

        // RNG.GetRandomInt takes both bounds: the pick among the available questions
        // (0 .. count - 1) reaches the first and the last and nothing beyond.
        [Fact]
        public void RandomQuestion_ComesFromTheFirstToTheLastAvailable()
        {
            AskMyAvatarGame game = NewGame();
            QuestionManager manager = game.mPlayField.mQuestionManager;
            manager.mQuestionsAvailable.AddRange(new int[] { 4, 5, 6 });
            HashSet<int> asked = new HashSet<int>();
            for (int i = 0; i < 300; i++)
            {
                int question_index;
                manager.GetNextRandomQuestion(out question_index, 1);
                asked.Add(question_index);
            }
            Assert.Equal(new int[] { 4, 5, 6 }, asked.OrderBy(index => index));
        }

        // As QuestionManager wraps a question for the avatar dialog (450 wide, after its
        // greeting line): the greeting's line break stays, every line fits, no word is lost. The
        // font is one of fixed 10-pixel glyphs, which needs no graphics device.
        [Fact]
        public void WordWrap_KeepsTheGreetingLineAndFitsEveryLineInTheWidth()
        {
            List<char> characters = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
            List<Rectangle> glyphs = characters.Select(c => new Rectangle(0, 0, 10, 12)).ToList();
            SpriteFont font = new SpriteFont(null, glyphs, glyphs, characters, 12, 0.0f,
                characters.Select(c => new Vector3(0, 10, 0)).ToList(), '*');
            string text = "Hello Player,\nWould you rather build a snowman in the park with all of your friends or stay at home by the fire with a good book?";

            string wrapped = WordWrapper.WordWrap(text, 450, font);
            string[] lines = wrapped.Split('\n');
            Assert.Equal("Hello Player,", lines[0]);
            Assert.True(lines.Length > 2, wrapped);
            Assert.All(lines, line => Assert.True(font.MeasureString(line).X <= 450, line));
            Assert.Equal(text.Replace('\n', ' '), wrapped.Replace('\n', ' '));
        }
    }
}
