using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The screens as a player goes through them: the splash, PRESS START, the main menu, the
    // park's loading, the keyboard prompt of ASK A QUESTION and the debug menu; and what the game
    // reads from its Content folder.
    //
    [Collection("Game")]
    public class GameFlowTests
    {
        // PRESS START signs in the profile of the setting; the main menu offers BUY GAME! in trial
        // only (buying sells nothing here), and EXIT fades to black and then shuts the game down.
        [Fact]
        public void PressStart_SignsInTheProfile_AndTheMainMenuExitsBehindTheFade()
        {
            using (TestGame test = new TestGame("Snowfan"))
            {
                AskMyAvatarGame game = test.Game;
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_SPLASH_SCREEN, game.GetGameState());
                test.ToMainMenu();
                Assert.Equal("Snowfan", game.GetSignedInGamerTag());
                Assert.Equal(MainMenu.MENU_PLAY, game.mMainMenu.GetMenuLines()[game.mMainMenu.mCurrentLineSelected]);
                Assert.Contains(MainMenu.MENU_BUY_GAME, game.mMainMenu.GetMenuLines());

                test.Press(Keys.Up);
                test.Press(Keys.Up);
                test.Press(Keys.Enter);
                Assert.True(game.IsTrialMode());
                Guide.SimulateTrialMode = false;
                Assert.DoesNotContain(MainMenu.MENU_BUY_GAME, game.mMainMenu.GetMenuLines());

                // the line below BUY GAME! is EXIT
                test.Press(Keys.Enter);
                Assert.True(game.IsFadingToBlack());
                Assert.False(game.mGameIsExiting);
                test.RunUntil(() => game.mGameIsExiting);
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU, game.GetGameState());
            }
        }

        // PLAY's change of screen: the main menu stays under the fade until the screen is fully
        // black, then the loading screen is there and the fade clears, each way taking longer
        // than a moment.
        [Fact]
        public void ScreenChange_WaitsForTheFullyBlackScreenThenTheFadeClears()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToMainMenu();
                test.Frame(Keys.Enter);
                Assert.True(game.IsFadingToBlack());

                bool black_before_change = false;
                int frames = 0;
                test.RunUntil(() =>
                {
                    bool changed = game.GetGameState() != AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU;
                    black_before_change |= (changed == false && game.mFadeToBlackSystem.IsFullyBlack());
                    frames++;
                    return changed;
                });
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_LOADING_SCREEN, game.GetGameState());
                Assert.False(black_before_change);
                Assert.True(game.mFadeToBlackSystem.IsFullyBlack());
                Assert.True(frames > 30, frames.ToString());

                frames = 0;
                test.RunUntil(() =>
                {
                    frames++;
                    return game.IsFadeToBlackSystemActive() == false;
                });
                Assert.True(frames > 30, frames.ToString());
                Assert.False(game.mFadeToBlackSystem.IsFullyBlack());
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_LOADING_SCREEN, game.GetGameState());
            }
        }

        // PLAY loads the park: the play field's objects stand in the scene by their names, inside
        // the park and out of reach from the player's start; the questions are those of the
        // questions file, the avatars' names those of the names file, and avatars come to the park,
        // a Live friend's among them under the friend's gamertag, until every slot is filled. An
        // avatar whose loading fails leaves the avatars loaded before it in place.
        [Fact]
        public void Play_LoadsTheParkWithItsObjectsQuestionsAndAvatars()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToMainMenu();
                // read at press start, before any avatar takes a name from them
                string[] avatar_names = File.ReadLines(Path.Combine("Content", "AvatarNames", "default_names.txt")).ElementAt(1).Split('\t');
                Assert.Equal(avatar_names[0], game.mAvatarManager.mAvatarLoader.mMaleNames[0]);
                Assert.Equal(avatar_names[1], game.mAvatarManager.mAvatarLoader.mFemaleNames[0]);
                test.Play();
                AvatarLoaderXbox loader = game.mAvatarManager.mAvatarLoader;
                // the player's friends list, as the friends service would hand it in
                FriendGamer friend = (FriendGamer)Activator.CreateInstance(typeof(FriendGamer), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "SnowFriend" }, null);
                loader.mFriendsList = (FriendCollection)Activator.CreateInstance(typeof(FriendCollection), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new List<FriendGamer> { friend } }, null);

                List<SceneEntity> entities = new List<SceneEntity>();
                game.mSceneInterface.ObjectManager.FindFast(entities);
                List<SceneObject> park = entities.OfType<SceneObject>().Where(entity => entity.Name != null && entity.Name.Length > 0).ToList();
                string[] names = { "Postbox", "Snowman", "Snowman_Carrot", "Snowman_Coal", "Snowman_Scarf", "Snowman_Hat", "Snowman_Buttons" };
                foreach (string name in names)
                {
                    Assert.Single(park, entity => entity.Name == name);
                }
                Assert.Equal(Snowman.MAX_PRESENTS, game.mPlayField.mSnowman.mPresentObjects.Count);
                Assert.Same(park.Single(entity => entity.Name == "Postbox"), game.mPlayField.mPostbox.mPostboxObject);
                foreach (SceneObject scene_object in park.Where(entity => names.Contains(entity.Name) || entity.Name == "Present"))
                {
                    BoundingBox bounds = scene_object.WorldBoundingBox;
                    Assert.True(bounds.Min.X >= Globals.WORLD_BOUNDS__LEFT && bounds.Max.X <= Globals.WORLD_BOUNDS__RIGHT, scene_object.Name);
                    Assert.True(bounds.Min.Z >= Globals.WORLD_BOUNDS__TOP && bounds.Max.Z <= Globals.WORLD_BOUNDS__BOTTOM, scene_object.Name);
                    Assert.True(Vector3.Distance(PlayerCollider.START_POSITION, scene_object.World.Translation) > 3.0f, scene_object.Name);
                }

                string[] questions = File.ReadLines(Path.Combine("Content", "Questions", "default_questions.txt")).Skip(1)
                    .Where(line => line.Length > 0 && !line.StartsWith("CATEGORY") && !line.StartsWith("VERSION")).ToArray();
                QuestionManager manager = game.mPlayField.mQuestionManager;
                Assert.Equal(questions.Length, manager.mQuestions.Count);
                Assert.Equal(questions[0], manager.GetQuestionFromIndex(0, false, false));
                Assert.Equal(questions.Length, manager.mQuestionsAvailable.Count);
                test.RunUntil(() => game.mAvatarManager.mAvatars.Count(avatar => avatar.IsActive()) > 2);
                test.RunUntil(() => loader.mAvatarLoadingState == AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE, 30.0f);
                Assert.Single(game.mAvatarManager.mAvatars, avatar => avatar.mSunburnsAvatarObject.Name == "SnowFriend");

                // the scene fails the avatar's submit
                AvatarManagerBase.tAvatarInfo last_avatar = game.mAvatarManager.mAvatars.Last();
                SceneInterface scene = game.mSceneInterface;
                game.mSceneInterface = null;
                Assert.False(loader.LoadAvatar(game.mAvatarManager.mAvatars.Count, AvatarDescription.CreateRandom(), Vector3.Zero, 0.0f, "Failed"));
                game.mSceneInterface = scene;
                Assert.Equal(Globals.MAX_AVATARS, game.mAvatarManager.mAvatars.Count);
                Assert.Same(last_avatar.mSunburnsAvatarObject, game.mAvatarManager.mAvatars.Last().mSunburnsAvatarObject);
            }
        }

        // RNG.GetRandomInt takes both bounds: the pick among the available questions
        // (0 .. count - 1) reaches the first and the last and nothing beyond.
        [Fact]
        public void RandomQuestion_ComesFromTheFirstToTheLastAvailable()
        {
            using (TestGame test = new TestGame())
            {
                test.RunUntil(() => test.Game.AreGlobalAssetsLoaded());
                QuestionManager manager = test.Game.mPlayField.mQuestionManager;
                manager.mQuestionsAvailable.Clear();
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

        // ASK A QUESTION opens the Guide's keyboard prompt (shown in the window title). The Enter
        // that closes it is no new press for the game: on an empty prompt the main menu is back
        // with no prompt, and a typed question gets the thanks, which stays until confirmed.
        [Fact]
        public void KeyboardPrompt_EnterClosesIt_AndATypedQuestionGetsTheThanks()
        {
            using (TestGame test = new TestGame())
            {
                AskMyAvatarGame game = test.Game;
                test.ToMainMenu();
                test.Press(Keys.Down);
                test.Press(Keys.Down);
                test.Press(Keys.Enter);
                Assert.True(Guide.IsVisible);
                Assert.StartsWith("Ask My Avatar (Winter) - Enter your question!", game.Window.Title);

                // the window's text input hands each typed key to the prompt
                Guide.TypeIntoKeyboardPrompt(Keys.Enter, '\r');
                test.Frame(Keys.Enter);
                test.Frame();
                Assert.False(Guide.IsVisible);
                Assert.False(game.IsMessageDialogEnabled());
                Assert.Equal("Ask My Avatar (Winter)", game.Window.Title);
                Assert.Equal(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU, game.GetGameState());

                test.Press(Keys.Enter);
                Assert.True(Guide.IsVisible);
                foreach (char c in "Snow?")
                {
                    Guide.TypeIntoKeyboardPrompt(Keys.None, c);
                }
                test.Frame();
                Assert.Contains(": Snow?_", game.Window.Title);
                Guide.TypeIntoKeyboardPrompt(Keys.Enter, '\r');
                test.Frame(Keys.Enter);
                test.Frame();
                Assert.True(game.IsMessageDialogEnabled());
                Assert.StartsWith("Thanks for your question!", game.mMessageDialog.mMessageText);
                test.Press(Keys.Enter);
                Assert.False(game.IsMessageDialogEnabled());
                Assert.False(Guide.IsVisible);
            }
        }
    }
}
