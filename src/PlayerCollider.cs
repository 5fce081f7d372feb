using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Collision.Controllers;

namespace AskMyAvatar
{
    /// <summary>
    /// The player's body in the park: a box as tall as an avatar that the player walks with the
    /// left stick or the keyboard, relative to the camera, inside the hard world bounds.
    /// </summary>
    public class PlayerCollider : CollidableEntity
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        // where the player starts, on the ground
        public static readonly Vector3 START_POSITION = new Vector3(40.0f, 0.0f, -29.5f);
        // units walked per second with the stick all the way over
        public const float WALK_SPEED = 3.0f;
        // smaller stick movements are ignored
        public const float INPUT_DEAD_ZONE = 0.2f;
        //
        // the way the player faces (and walks); RotationY turns +Z onto it
        public Vector3 direction = Vector3.Forward;
        public float RotationY = MathHelper.Pi;
        /////////////////////////////////////////////////////////////////////////

        public PlayerCollider()
        {
            UpdateType = UpdateType.Full;
            CollisionType = CollisionType.Both;
            AffectedByGravity = true;
            HullType = HullType.Box;

            Width = 0.5f;
            Depth = 0.5f;
            Height = 1.8f;
        }

        // Input ////////////////////////////////////////////////////////////////
        //
        // Walks by the controller's player's left stick, or the arrow keys or WASD, and returns
        // whether the player moved.
        //
        public bool UpdateThirdPersonInput(GameTime game_time, Camera camera, PhysicsMoveCharacterController controller)
        {
            Vector2 input = GamePad.GetState(controller.PlayerIndex).ThumbSticks.Left;
            KeyboardState keyboard_state = Keyboard.GetState();
            //
            if (keyboard_state.IsKeyDown(Keys.Up) || keyboard_state.IsKeyDown(Keys.W)) input.Y += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Down) || keyboard_state.IsKeyDown(Keys.S)) input.Y -= 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Right) || keyboard_state.IsKeyDown(Keys.D)) input.X += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Left) || keyboard_state.IsKeyDown(Keys.A)) input.X -= 1.0f;
            //
            return Walk(input, (float)game_time.ElapsedGameTime.TotalSeconds, camera);
        } // end function UpdateThirdPersonInput
        //
        // Input up walks the way the camera looks, right to its right. The player turns to where
        // it walks and stays inside the hard world bounds. Returns whether the player moved.
        //
        public bool Walk(Vector2 input, float seconds, Camera camera)
        {
            if (input.Length() < INPUT_DEAD_ZONE)
            {
                return false;
            }
            if (input.Length() > 1.0f)
            {
                input.Normalize();
            }
            //
            Vector3 camera_forward = camera.Forward;
            camera_forward.Y = 0.0f;
            camera_forward.Normalize();
            Vector3 camera_right = Vector3.Cross(camera_forward, Vector3.Up);
            Vector3 walk = camera_right * input.X + camera_forward * input.Y;
            //
            direction = Vector3.Normalize(walk);
            RotationY = (float)Math.Atan2(direction.X, direction.Z);
            //
            Vector3 old_position = World.Translation;
            Vector3 new_position = old_position + walk * WALK_SPEED * seconds;
            new_position.X = MathHelper.Clamp(new_position.X, Globals.HARD_WORLD_BOUNDS__LEFT, Globals.HARD_WORLD_BOUNDS__RIGHT);
            new_position.Z = MathHelper.Clamp(new_position.Z, Globals.HARD_WORLD_BOUNDS__TOP, Globals.HARD_WORLD_BOUNDS__BOTTOM);
            World = Matrix.CreateTranslation(new_position);
            //
            return new_position != old_position;
        } // end function Walk
        /////////////////////////////////////////////////////////////////////////

        // end class PlayerCollider
    }
}
