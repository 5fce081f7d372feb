using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The park: the scene and its physics (snowballs hitting avatars), the placeholder scene, the
    // player's walking and the camera. None of these needs a graphics device.
    //
    public class SceneTests
    {
        private static readonly TimeSpan FRAME = TimeSpan.FromSeconds(1.0 / 60.0);
        private static readonly GameTime FRAME_TIME = new GameTime(TimeSpan.Zero, FRAME);

        private class CollisionRecord
        {
            public IMovableObject mCollider;
            public IMovableObject mCollidee;
            public int mCount;
        }

        // a snowball placed as Snowball.ThrowSnowball places it for a thrower at the position
        // facing the direction, with the throw force applied
        private static CollisionRecord Throw(AskMyAvatarGame game, SnowballCollider snowball, Vector3 thrower, Vector3 direction)
        {
            float throw_force = (float)typeof(Snowball).GetField("THROW_FORCE", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            snowball.World = Matrix.CreateScale(0.01f) * Matrix.CreateTranslation(thrower + new Vector3(0.0f, 1.3f, 0.0f) + direction);
            game.mSceneInterface.ObjectManager.Submit(snowball);
            CollisionRecord record = new CollisionRecord();
            snowball.CollisionReactEvent += (IMovableObject collider, IMovableObject collidee, CollisionPoint point, ref bool handled) =>
            {
                if (record.mCount++ == 0)
                {
                    record.mCollider = collider;
                    record.mCollidee = collidee;
                }
            };
            snowball.CollisionMove.ApplyObjectForce(direction * throw_force);
            return record;
        }

        // AvatarManagerBase keeps an avatar's collider one unit above the avatar's root;
        // Snowball.OnSnowballCollision counts the hit by the collidee being that AvatarCollider.
        [Fact]
        public void ThrownSnowball_HitsTheColliderOfTheAvatarItFliesAt()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            AvatarCollider avatar_collider = new AvatarCollider();
            avatar_collider.World = Matrix.CreateTranslation(new Vector3(40.0f, 1.0f, -34.0f));
            game.mSceneInterface.ObjectManager.Submit(avatar_collider);
            SnowballCollider snowball = new SnowballCollider();

            CollisionRecord record = Throw(game, snowball, new Vector3(40.0f, 0.0f, -29.5f), Vector3.Forward);
            TestGame.RunScene(game, 1.0f);

            Assert.Same(snowball, record.mCollider);
            Assert.Same(avatar_collider, record.mCollidee);
        }

        // The throw force over the snowball's mass gives its speed for one update; gravity brings
        // it down onto the ground, a collision with no collidee, where it stops.
        [Fact]
        public void ThrownSnowball_FliesAtForceOverMassAndLandsWithNoCollidee()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            SnowballCollider snowball = new SnowballCollider();
            CollisionRecord record = Throw(game, snowball, new Vector3(40.0f, 0.0f, -29.5f), Vector3.Left);
            Vector3 start = snowball.World.Translation;

            TestGame.RunScene(game, (float)FRAME.TotalSeconds);
            float speed = 950.0f / snowball.Mass * (float)FRAME.TotalSeconds;
            Assert.Equal(start.X - speed * (float)FRAME.TotalSeconds, snowball.World.Translation.X, 3);
            Assert.Equal(0, record.mCount);

            TestGame.RunScene(game, 2.0f);
            Assert.Equal(1, record.mCount);
            Assert.Null(record.mCollidee);
            Assert.Equal(snowball.Height / 2.0f, snowball.World.Translation.Y, 3);
            Assert.Equal(Vector3.Zero, snowball.CollisionMove.Velocity);
            Assert.True(start.X - snowball.World.Translation.X > 3.0f);
        }

        // Only objects that take part in collisions stop a snowball: a snowman part (None) on the
        // way is flown through, the snowman (Collide) behind it is hit.
        [Fact]
        public void Snowball_PassesObjectsWithoutCollisionAndHitsTheOthers()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            BoundingBox box = new BoundingBox(new Vector3(-0.5f, 0.0f, -0.5f), new Vector3(0.5f, 1.8f, 0.5f));
            SceneObject part = new SceneObject("Snowman_Scarf", box);
            part.World = Matrix.CreateTranslation(40.0f, 0.0f, -33.0f);
            SceneObject snowman = new SceneObject("Snowman", box);
            snowman.World = Matrix.CreateTranslation(40.0f, 0.0f, -35.0f);
            snowman.CollisionType = CollisionType.Collide;
            game.mSceneInterface.ObjectManager.Submit(part);
            game.mSceneInterface.ObjectManager.Submit(snowman);

            CollisionRecord record = Throw(game, new SnowballCollider(), new Vector3(40.0f, 0.0f, -29.5f), Vector3.Forward);
            TestGame.RunScene(game, 1.0f);

            Assert.Same(snowman, record.mCollidee);
        }

        // the game's build output (bin/[config]/net8.0 beside tests/), where the placeholder scene is built
        private static string SceneContentDirectory()
        {
            string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            return Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "bin", config, "net8.0", "Content_Scene_1");
        }

        // Environment_1 loads Content_Scene_1 and finds the play field's objects in the scene by
        // name: the postbox, the snowman, its five parts and Snowman.MAX_PRESENTS presents, all
        // inside the park and out of reach from the player's start.
        [Fact]
        public void ParkScene_PutsTheNamedObjectsInsideTheParkAwayFromTheStart()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            ContentManager content = new ContentManager(new GameServiceContainer(), SceneContentDirectory());
            ContentRepository repository = content.Load<ContentRepository>("Content_Scene_1");

            game.mEnvironmentManager.Load_EnvironmentSceneLights(repository, "../Content_Scene_1/");
            List<SceneEntity> entities = new List<SceneEntity>();
            game.mSceneInterface.ObjectManager.FindFast(entities);
            List<SceneObject> found = entities.OfType<SceneObject>().ToList();

            string[] names = { "Postbox", "Snowman", "Snowman_Carrot", "Snowman_Coal", "Snowman_Scarf", "Snowman_Hat", "Snowman_Buttons" };
            foreach (string name in names)
            {
                Assert.Single(found, entity => entity.Name == name);
            }
            Assert.Equal(Snowman.MAX_PRESENTS, found.Count(entity => entity.Name == "Present"));
            Assert.Equal(names.Length + Snowman.MAX_PRESENTS, found.Count);
            foreach (SceneObject scene_object in found)
            {
                Vector3 position = scene_object.RenderableMeshes[0].World.Translation;
                BoundingBox bounds = scene_object.WorldBoundingBox;
                Assert.True(bounds.Min.X >= Globals.WORLD_BOUNDS__LEFT && bounds.Max.X <= Globals.WORLD_BOUNDS__RIGHT, scene_object.Name);
                Assert.True(bounds.Min.Z >= Globals.WORLD_BOUNDS__TOP && bounds.Max.Z <= Globals.WORLD_BOUNDS__BOTTOM, scene_object.Name);
                Assert.True(Vector3.Distance(new Vector3(40.0f, 0.0f, -29.5f), position) > 3.0f, scene_object.Name);
            }
        }

        // The player walks the way the camera looks with input up, turns to where it walks, and
        // stops at the hard world bounds (pushing into them is no move).
        [Fact]
        public void Player_WalksRelativeToTheCameraAndStopsAtTheHardBounds()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            game.CreatePlayerCollider();
            PlayerCollider player = game.mPlayerCollider;
            Vector3 start = player.World.Translation;

            Assert.True(player.Walk(new Vector2(0.0f, 1.0f), 1.0f, game.camera));
            Assert.Equal(start.Z - PlayerCollider.WALK_SPEED, player.World.Translation.Z, 3);
            Assert.Equal(Vector3.Forward, player.direction);

            Assert.True(player.Walk(new Vector2(1.0f, 0.0f), 1.0f, game.camera));
            Assert.Equal(start.X + PlayerCollider.WALK_SPEED, player.World.Translation.X, 3);
            Assert.Equal(MathHelper.PiOver2, player.RotationY, 3);

            Assert.False(player.Walk(new Vector2(0.05f, 0.0f), 1.0f, game.camera));
            Assert.True(player.Walk(new Vector2(-1.0f, 0.0f), 60.0f, game.camera));
            Assert.Equal(Globals.HARD_WORLD_BOUNDS__LEFT, player.World.Translation.X, 3);
            Assert.False(player.Walk(new Vector2(-1.0f, 0.0f), 1.0f, game.camera));
        }

        // The camera goes from next to the player (PlayField.ResetPlayerPosition) to its place
        // behind and above it, looking at it, and eases its field of view to the questions' and
        // back to the game's.
        [Fact]
        public void Camera_FollowsThePlayerAndEasesTheFieldOfView()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            game.CreatePlayerCollider();
            Vector3 player_position = game.mPlayerCollider.World.Translation;
            game.camera.Position = new Vector3(player_position.X, 0.0f, player_position.Z - 1.0f);

            game.SetCameraFOVToReach_QUESTIONS(FRAME_TIME);
            for (int frame = 0; frame < 120; frame++)
            {
                game.camera.Update(FRAME_TIME, PlayerIndex.One);
            }

            Vector3 look_at = new Vector3(player_position.X, Camera.LOOK_AT_HEIGHT, player_position.Z);
            Assert.True(Vector3.Distance(look_at + Camera.FOLLOW_OFFSET, game.camera.Position) < 0.1f);
            Vector3 in_view = Vector3.Transform(look_at, game.GetCameraView());
            Assert.True(Math.Abs(in_view.X) < 0.01f && Math.Abs(in_view.Y) < 0.01f && in_view.Z < 0.0f);
            Assert.Equal(Globals.CAMERA_FOV__QUESTIONS, game.camera.mFieldOfView, 2);

            game.SetCameraFOVToReach_IN_GAME(FRAME_TIME);
            for (int frame = 0; frame < 5; frame++)
            {
                game.camera.Update(FRAME_TIME, PlayerIndex.One);
            }
            Assert.Equal(Globals.CAMERA_FOV__IN_GAME, game.camera.mFieldOfView, 2);
        }

        // The debug menu's free camera flies by itself, away from the player, and goes back to
        // following the player once disabled.
        [Fact]
        public void FreeCam_FliesOnItsOwnAndFollowsThePlayerAgainWhenDisabled()
        {
            AskMyAvatarGame game = TestGame.NewScene();
            game.CreatePlayerCollider();
            Vector3 place = game.mPlayerCollider.World.Translation;
            place.Y = Camera.LOOK_AT_HEIGHT;
            place += Camera.FOLLOW_OFFSET;
            game.camera.Position = place;

            game.FreeCamEnabled();
            Assert.True(game.IsFreeCamActive());
            Vector3 forward = game.camera.Forward;
            game.camera.UpdateFreeCam(1.0f, new GamePadState(), new KeyboardState(Keys.W));
            Assert.True(Vector3.Distance(place + forward * Camera.FREE_CAM_MOVE_SPEED, game.camera.Position) < 0.01f);

            game.FreeCamDisabled();
            Assert.False(game.IsFreeCamActive());
            for (int frame = 0; frame < 180; frame++)
            {
                game.camera.Update(FRAME_TIME, PlayerIndex.One);
            }
            Assert.True(Vector3.Distance(place, game.camera.Position) < 0.1f);
        }
    }
}
