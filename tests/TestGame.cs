using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AskMyAvatar.Tests
{
    // One MonoGame game can exist at a time, and the trial mode, the signed-in gamer and the
    // settings are process-wide, so no two tests run at once.
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }

    //
    // The game as src/Program.cs makes it: new AskMyAvatarGame() in the folder it runs from (the
    // game's built content is copied beside the tests), with its own Initialize and LoadContent and
    // then its own frames, as MonoGame's RunOneFrame runs them. Keys go in through the keyboard the
    // game reads. The gamertag and the save folder are the game's settings; the save folder is a
    // new one, deleted afterwards, unless a test gives its own.
    //
    internal sealed class TestGame : IDisposable
    {
        public static readonly GameTime FRAME = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0));

        public readonly AskMyAvatarGame Game;
        private readonly string mOwnSaveFolder;

        public TestGame(string gamertag = "Player", string save_folder = null)
        {
            if (save_folder == null)
            {
                save_folder = mOwnSaveFolder = NewSaveFolder();
            }
            Environment.SetEnvironmentVariable("ASKMYAVATAR_GAMERTAG", gamertag);
            Environment.SetEnvironmentVariable("ASKMYAVATAR_SAVE_DIR", save_folder);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // MonoGame shuts its sound system down with a disposed game and starts it only once in
            // a process; the next game finds it as a new process would.
            FieldInfo sound_system = typeof(SoundEffect).GetField("_systemState", BindingFlags.Static | BindingFlags.NonPublic);
            sound_system.SetValue(null, Enum.ToObject(sound_system.FieldType, 0));
            Game = new AskMyAvatarGame();
            // one update a frame, also when the machine falls behind
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            Game.RunOneFrame();
        }

        // The player signs out (the game goes back to PRESS START) and the game shuts down.
        public void Dispose()
        {
            Keyboard().Clear();
            if (Guide.IsVisible)
            {
                Guide.TypeIntoKeyboardPrompt(Keys.Escape, '\u001b');
            }
            SignedInGamer.SignOut(PlayerIndex.One);
            Game.Dispose();
            Guide.SimulateTrialMode = true;
            if (mOwnSaveFolder != null && Directory.Exists(mOwnSaveFolder))
            {
                Directory.Delete(mOwnSaveFolder, true);
            }
        }

        public static string NewSaveFolder()
        {
            return Path.Combine(Path.GetTempPath(), "amaTest_" + Guid.NewGuid().ToString("N"));
        }

        // what the game keeps to itself, read for a check
        public static T Read<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        // the keys held down, as MonoGame's keyboard keeps them for Keyboard.GetState
        private static List<Keys> Keyboard()
        {
            return (List<Keys>)typeof(Microsoft.Xna.Framework.Input.Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        // One frame of the game (update and draw) with these keys held down and every other key up.
        public void Frame(params Keys[] keys)
        {
            Keyboard().Clear();
            Keyboard().AddRange(keys);
            Game.RunOneFrame();
        }

        // The key pressed in one frame and let go in the next.
        public void Press(Keys key)
        {
            Frame(key);
            Frame();
        }

        public void RunFor(float seconds)
        {
            for (float t = 0.0f; t < seconds; t += (float)FRAME.ElapsedGameTime.TotalSeconds)
            {
                Frame();
            }
        }

        // Frames until the condition holds; the test fails when it does not within the seconds.
        public void RunUntil(Func<bool> condition, float seconds = 10.0f)
        {
            for (float t = 0.0f; condition() == false; t += (float)FRAME.ElapsedGameTime.TotalSeconds)
            {
                Assert.True(t < seconds, "the game did not get there in " + seconds + " seconds");
                Frame();
            }
        }

        // The player taps the key (down one frame, up the next) until the condition holds.
        public void TapUntil(Keys key, Func<bool> condition, float seconds = 5.0f)
        {
            for (int frame = 0; condition() == false; frame++)
            {
                Assert.True(frame < seconds * 60.0f, "tapping " + key + " did not do it in " + seconds + " seconds");
                Frame((frame % 2 == 0) ? new Keys[] { key } : new Keys[0]);
            }
            Frame();
        }

        public bool IsOnScreen(AskMyAvatarGame.Actions screen)
        {
            return Game.GetGameState() == screen && Game.IsFadeToBlackSystemActive() == false;
        }

        // Past the splash to PRESS START; Enter signs the profile in and the main menu follows.
        public void ToMainMenu()
        {
            RunUntil(() => IsOnScreen(AskMyAvatarGame.Actions.GAMESTATE_PRESS_START_SCREEN));
            Press(Keys.Enter);
            RunUntil(() => IsOnScreen(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU));
        }

        // PLAY, the first line of the main menu, loads the park, which opens with the pause menu
        // up; Escape closes it.
        public void ToPark()
        {
            ToMainMenu();
            Play();
        }

        // PLAY on the main menu, as ToPark takes it.
        public void Play()
        {
            Press(Keys.Enter);
            RunUntil(() => IsOnScreen(AskMyAvatarGame.Actions.GAMESTATE_GAME));
            Assert.True(Game.IsPauseMenuEnabled());
            Press(Keys.Escape);
            Assert.False(Game.IsPauseMenuEnabled());
        }

        // The player has walked to the place and stopped there.
        public void StandAt(Vector3 position)
        {
            position.Y = Game.mPlayerCollider.World.Translation.Y;
            Game.mPlayerCollider.World = Matrix.CreateTranslation(position);
            Frame();
        }
    }
}
