using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The play field's objectives: the presents that dress the snowman, the postbox that mails an
    // invitation and the snowballs that hit avatars. The signed-in gamer is process-wide, so these
    // run with the scores tests.
    //
    [Collection("Scores")]
    public class ParkTests : IDisposable
    {
        private const int PLAYER = 0;
        private static readonly Vector3 SNOWMAN_POSITION = new Vector3(36.0f, 0.0f, -36.0f);

        private AskMyAvatarGame mGame;

        // The cues count against the process's limit of playing sounds until they are stopped and
        // the framework's frame update (run by the game's loop) lets go of them.
        public void Dispose()
        {
            mGame.mcAudioManager.StopAllAudio();
            FrameworkDispatcher.Update();
            SignedInGamer.SignOut(PlayerIndex.One);
        }

        // A game without a window as it stands in the park: scene, audio, the dialogs with the menus
        // they check, the player's avatar loaded as the avatar loader loads it, and the play
        // field's postbox, snowman and snowball (as PlayField.Initialize makes them).
        private AskMyAvatarGame NewGame()
        {
            AskMyAvatarGame game = mGame = TestGame.NewScene();
            game.Initialize_AudioAndParticles();
            game.LoadContent_Audio();
            game.Initialize_Dialogs();
            game.mPauseMenu = new PauseMenu();
            game.mFadeToBlackSystem = new FadeToBlackSystem();
            game.mDebugMenu = new DebugMenu();
            game.mOnlineManager = new OnlineManager();
            game.mOnlineManager.AskMyAvatarGame = game;

            PlayField play_field = (PlayField)FormatterServices.GetUninitializedObject(typeof(PlayField));
            game.mPlayField = play_field;
            play_field.AskMyAvatarGame = game;
            play_field.mPostbox = new Postbox();
            play_field.mPostbox.Initialize(game, play_field);
            play_field.mSnowman = new Snowman();
            play_field.mSnowman.Initialize(game, play_field);
            play_field.mSnowball = new Snowball();
            play_field.mSnowball.Initialize(game, play_field);
            game.Initialize_AvatarDialog();

            game.mContentRepository = new ContentManager(new GameServiceContainer(), TestGame.ContentDirectory());
            game.mAvatarManager = new AvatarManagerXbox();
            game.mAvatarManager.Initialize(game);
            game.mAvatarManager.mAvatarAnimator.LoadAllAnimations();
            game.mAvatarManager.mSignedInPlayerIndex = PLAYER;
            LoadAvatar(game, PLAYER, PlayerCollider.START_POSITION);
            return game;
        }

        // An avatar loaded and spawned by the avatar loader, then put at the position facing
        // forward, with its collider one unit above its root (as AvatarManagerBase.Update keeps it).
        private static void LoadAvatar(AskMyAvatarGame game, int avatar_index, Vector3 position)
        {
            Assert.True(game.mAvatarManager.mAvatarLoader.LoadAvatar(avatar_index, AvatarDescription.CreateRandom(), position, 0.0f, "Avatar" + avatar_index));
            game.SetAvatarPositionAndRotation(avatar_index, position, 0.0f);
            AvatarCollider collider = game.mAvatarManager.mAvatars[avatar_index].mAvatarCollider;
            if (collider != null)
            {
                collider.World = Matrix.CreateTranslation(position + Vector3.Up);
            }
        }

        // A scene object of the park, found by its name as Environment_1 links it.
        private static SceneObject Place(AskMyAvatarGame game, string name, Vector3 position)
        {
            SceneObject scene_object = new SceneObject(name, new BoundingBox(new Vector3(-0.3f, 0.0f, -0.3f), new Vector3(0.3f, 1.0f, 0.3f)));
            scene_object.World = Matrix.CreateTranslation(position);
            game.mSceneInterface.ObjectManager.Submit(scene_object);
            return scene_object;
        }

        // The player has walked to the object and stopped there.
        private static void StandAt(AskMyAvatarGame game, SceneObject scene_object)
        {
            Vector3 position = scene_object.World.Translation;
            position.Y = game.mPlayerCollider.World.Translation.Y;
            game.mPlayerCollider.World = Matrix.CreateTranslation(position);
            game.mPlayField.mPlayerIsMoving = false;
        }

        // The player taps the key (down one frame, up the next) until the dialog has gone.
        private static void Tap(AskMyAvatarGame game, Keys key, Func<bool> dialog_is_open)
        {
            for (int frame = 0; frame < 12 && dialog_is_open(); frame++)
            {
                TestGame.KeysDown(game, (frame % 2 == 0) ? new Keys[] { key } : new Keys[0]);
                game.Update_Dialogs(TestGame.FRAME);
            }
            Assert.False(dialog_is_open());
        }

        // Each visible present gives a part ("Your gift is ..."); taken to the snowman and
        // answered Yes it is put on, and the next present shows. The fifth part dresses him.
        [Fact]
        public void Presents_DressTheSnowmanPartByPart()
        {
            AskMyAvatarGame game = NewGame();
            Snowman snowman = game.mPlayField.mSnowman;
            snowman.mSnowmanObject = Place(game, "Snowman", SNOWMAN_POSITION);
            string[] part_names = { "Snowman_Carrot", "Snowman_Coal", "Snowman_Scarf", "Snowman_Hat", "Snowman_Buttons" };
            SceneObject[] parts = part_names.Select(name => Place(game, name, SNOWMAN_POSITION)).ToArray();
            snowman.mCarrotObject = parts[0];
            snowman.mCoalObject = parts[1];
            snowman.mScarfObject = parts[2];
            snowman.mHatObject = parts[3];
            snowman.mButtonsObject = parts[4];
            for (int i = 0; i < Snowman.MAX_PRESENTS; i++)
            {
                snowman.AddPresentObject(Place(game, "Present", new Vector3(26.0f + 4.0f * i, 0.0f, -44.0f)));
            }
            snowman.Game_StartNew(TestGame.FRAME);

            for (int attached = 0; attached < Snowman.MAX_SNOWMAN_PARTS; attached++)
            {
                SceneObject present = snowman.mPresentObjects.Single(p => p.Visibility != ObjectVisibility.None);
                StandAt(game, present);
                snowman.Update(TestGame.FRAME);
                Assert.Equal(ObjectVisibility.None, present.Visibility);
                Assert.True(game.IsMessageDialogEnabled());
                Assert.StartsWith("Your gift is\n", game.mMessageDialog.mMessageText);
                Assert.True(game.mMessageDialog.mMessageText.Length > "Your gift is\n".Length);
                Tap(game, Keys.Y, game.IsMessageDialogEnabled);
                snowman.Update(TestGame.FRAME);

                StandAt(game, snowman.mSnowmanObject);
                snowman.Update(TestGame.FRAME);
                Assert.True(game.IsAvatarDialogEnabled_AndAttachedToSnowman());
                Tap(game, Keys.Y, game.IsAvatarDialogEnabled);
                Assert.Equal(attached + 1, parts.Count(part => part.Visibility != ObjectVisibility.None));
            }

            Assert.True(game.IsMessageDialogEnabled());
            Assert.Equal(Globals.DRESSING_SNOWMAN_ACHIEVEMENT_MESSAGE, game.mMessageDialog.mMessageText);
            Assert.All(snowman.mPresentObjects, p => Assert.Equal(ObjectVisibility.None, p.Visibility));
        }

        // Stopping at the postbox asks to mail an invitation; Yes opens the Guide's compose screen
        // (the stand-in writes the message to standard output).
        [Fact]
        public void Postbox_YesMailsTheInvitation()
        {
            AskMyAvatarGame game = NewGame();
            game.mGamerServices = (GamerServicesComponent)FormatterServices.GetUninitializedObject(typeof(GamerServicesComponent));
            SignedInGamer.SignOut(PlayerIndex.One);
            game.mOnlineManager.mSignedInPlayer = SignedInGamer.SignIn(PlayerIndex.One, "Mailer");
            Postbox postbox = game.mPlayField.mPostbox;
            postbox.mPostboxObject = Place(game, "Postbox", new Vector3(44.0f, 0.0f, -34.0f));

            StandAt(game, postbox.mPostboxObject);
            postbox.Update(TestGame.FRAME);
            Assert.True(game.IsAvatarDialogEnabled_AndAttachedToPostbox());
            Assert.Equal(Globals.POSTBOX_GAME_INVITE_MESSAGE, game.mAvatarDialog.GetCurrentMessage());

            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Tap(game, Keys.Y, game.IsAvatarDialogEnabled);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Mailer", output.ToString());
            Assert.Contains("Season's Greetings from Ask My Avatar (Winter)!", output.ToString());
        }

        // A thrown snowball that hits an avatar marks it ("!" for five seconds) and counts it in
        // the hits shown as "n/30" while the avatars are loading. The snowball's pool slot is made
        // as Snowball.LoadContent makes it, without the model that needs a graphics device.
        [Fact]
        public void Snowball_HitOnAnAvatarMarksItAndCountsIt()
        {
            AskMyAvatarGame game = NewGame();
            LoadAvatar(game, 1, PlayerCollider.START_POSITION + new Vector3(0.0f, 0.0f, -4.5f));
            Snowball snowball = game.mPlayField.mSnowball;
            Snowball.tSnowballInfo slot = new Snowball.tSnowballInfo();
            slot.mSnowballObject = new SceneObject("SnowBall", new BoundingBox());
            slot.mSnowballCollider = new SnowballCollider();
            game.mSceneInterface.ObjectManager.Submit(slot.mSnowballCollider);
            MethodInfo on_collision = typeof(Snowball).GetMethod("OnSnowballCollision", BindingFlags.Instance | BindingFlags.NonPublic);
            slot.mSnowballCollider.CollisionReactEvent += (CollisionReactDelegate)Delegate.CreateDelegate(typeof(CollisionReactDelegate), snowball, on_collision);
            ((List<Snowball.tSnowballInfo>)typeof(Snowball).GetField("mSnowballInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(snowball)).Add(slot);

            snowball.ThrowSnowball();
            TestGame.RunScene(game, 1.0f);

            AvatarManagerBase.tAvatarInfo avatar = game.mAvatarManager.mAvatars[1];
            Assert.True(avatar.mWasHitBySnowball);
            Assert.True(avatar.mHitBySnowballTimer > TimeSpan.Zero);
            Snowball.tSnowballHitsInfo hits = (Snowball.tSnowballHitsInfo)typeof(Snowball).GetField("mSnowballHitsInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(snowball);
            Assert.Equal("1/30", hits.mMessage);
        }
    }
}
