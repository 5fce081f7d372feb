using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AskMyAvatar.Tests
{
    //
    // Where the tests find the game's build output (bin/[config]/net8.0 beside tests/): the game
    // runs from there, with its built content under Content/.
    //
    internal static class TestGame
    {
        public static string OutputDirectory()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "AskMyAvatar.csproj")))
            {
                dir = dir.Parent;
            }
            string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            return Path.Combine(dir.FullName, "bin", config, "net8.0");
        }

        public static string ContentDirectory()
        {
            return Path.Combine(OutputDirectory(), "Content");
        }

        public static readonly GameTime FRAME = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0));

        // A game without a window, with the park's scene, camera and player collider.
        public static AskMyAvatarGame NewScene()
        {
            AskMyAvatarGame game = (AskMyAvatarGame)FormatterServices.GetUninitializedObject(typeof(AskMyAvatarGame));
            game.Initialize_Scene();
            return game;
        }

        // The scene and its physics, a frame at a time.
        public static void RunScene(AskMyAvatarGame game, float seconds)
        {
            for (float t = 0.0f; t < seconds; t += (float)FRAME.ElapsedGameTime.TotalSeconds)
            {
                game.mSceneInterface.Update(FRAME);
            }
        }

        // One frame of input as the game reads it: the keys held now, against the last frame's.
        public static void KeysDown(AskMyAvatarGame game, params Keys[] keys)
        {
            FieldInfo current = typeof(AskMyAvatarGame).GetField("mKeyboardState", BindingFlags.Instance | BindingFlags.NonPublic);
            typeof(AskMyAvatarGame).GetField("mKeyboardState_Previous", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, current.GetValue(game));
            current.SetValue(game, new KeyboardState(keys));
        }
    }
}
