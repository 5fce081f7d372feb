using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AskMyAvatar
{
    /// <summary>
    /// The game's camera. It follows the player from behind and above at a fixed angle, or, as the
    /// free camera, flies where the player steers it. It is also where the game's sounds are heard.
    /// </summary>
    public class Camera : IAudioEmitter
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        // the camera looks at the player's LOOK_AT_HEIGHT from this far behind (+Z) and above it
        public static readonly Vector3 FOLLOW_OFFSET = new Vector3(0.0f, 3.5f, 7.5f);
        public const float LOOK_AT_HEIGHT = 1.0f;
        // part of the way to its place the camera goes each 60th of a second
        public const float FOLLOW_SPEED = 0.15f;
        // out of fixed mode the camera stays put until its place is this far away, then catches up
        public const float PLAYER_BOUNDS_DISTANCE = 3.0f;
        public const float CAUGHT_UP_DISTANCE = 0.05f;
        //
        public const float FREE_CAM_MOVE_SPEED = 10.0f;
        public const float FREE_CAM_TURN_SPEED = 1.5f;
        public const float FREE_CAM_MAX_PITCH = 1.4f;
        public const float NEAR_PLANE_DISTANCE = 0.1f;
        //
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; private set; }
        public Vector3 Up { get { return Vector3.Up; } }
        public Vector3 Velocity { get; private set; }
        //
        public PlayerCollider player = null;
        public bool mPlayerOutOfCameraBounds = false;
        public bool mFreeCamActive = false;
        //
        // the field of view in degrees eases toward its target at its speed
        public float mFieldOfView = Globals.CAMERA_FOV__IN_GAME;
        public float mTargetFieldOfView = Globals.CAMERA_FOV__IN_GAME;
        public float mFieldOfViewSpeed = Globals.FOV_TRANSITION_SPEED_DEFAULT;
        //
        private float mFreeCamYaw = 0.0f;
        private float mFreeCamPitch = 0.0f;
        /////////////////////////////////////////////////////////////////////////

        public Camera()
        {
            Forward = Vector3.Normalize(-FOLLOW_OFFSET);
        }

        public Matrix View { get { return Matrix.CreateLookAt(Position, Position + Forward, Vector3.Up); } }

        public Matrix GetProjection(float aspect_ratio, float visible_distance)
        {
            return Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFieldOfView), aspect_ratio, NEAR_PLANE_DISTANCE, visible_distance);
        } // end function GetProjection
        //
        // the part of the way a move of the given speed per 60th of a second makes in the time
        private static float GetStepAmount(float speed_per_frame, float seconds)
        {
            return 1.0f - (float)Math.Pow(1.0f - speed_per_frame, seconds * 60.0f);
        } // end function GetStepAmount
        //
        public void SetFieldOfViewTarget(float field_of_view, float speed)
        {
            mTargetFieldOfView = field_of_view;
            mFieldOfViewSpeed = speed;
        } // end function SetFieldOfViewTarget
        //
        public void SetFreeCamActive(bool active)
        {
            mFreeCamActive = active;
            mFreeCamYaw = (float)Math.Atan2(-Forward.X, -Forward.Z);
            mFreeCamPitch = (float)Math.Asin(Forward.Y);
        } // end function SetFreeCamActive

        // Update ////////////////////////////////////////////////////////////
        //
        public void Update(GameTime game_time, PlayerIndex player_index)
        {
            float seconds = (float)game_time.ElapsedGameTime.TotalSeconds;
            Vector3 old_position = Position;
            //
            if (mFreeCamActive)
            {
                UpdateFreeCam(seconds, GamePad.GetState(player_index), Keyboard.GetState());
            }
            else if (player != null)
            {
                FollowPlayer(seconds);
            }
            //
            mFieldOfView = MathHelper.Lerp(mFieldOfView, mTargetFieldOfView, GetStepAmount(mFieldOfViewSpeed, seconds));
            Velocity = (seconds > 0.0f) ? (Position - old_position) / seconds : Vector3.Zero;
        } // end function Update
        //
        private void FollowPlayer(float seconds)
        {
            Vector3 look_at = player.World.Translation;
            look_at.Y = LOOK_AT_HEIGHT;
            Vector3 camera_place = look_at + FOLLOW_OFFSET;
            //
            float bounds_distance = Globals.USE_FIXED_CAMERA_MODE ? 0.0f : PLAYER_BOUNDS_DISTANCE;
            if (Vector3.Distance(Position, camera_place) > bounds_distance)
            {
                mPlayerOutOfCameraBounds = true;
            }
            if (mPlayerOutOfCameraBounds)
            {
                Position = Vector3.Lerp(Position, camera_place, GetStepAmount(FOLLOW_SPEED, seconds));
                mPlayerOutOfCameraBounds = Vector3.Distance(Position, camera_place) > CAUGHT_UP_DISTANCE;
            }
            Forward = Vector3.Normalize(-FOLLOW_OFFSET);
        } // end function FollowPlayer
        //
        // The left stick or WASD flies the camera, the right stick or the arrow keys turn it.
        //
        public void UpdateFreeCam(float seconds, GamePadState gamepad_state, KeyboardState keyboard_state)
        {
            Vector2 move = gamepad_state.ThumbSticks.Left;
            Vector2 turn = gamepad_state.ThumbSticks.Right;
            if (keyboard_state.IsKeyDown(Keys.W)) move.Y += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.S)) move.Y -= 1.0f;
            if (keyboard_state.IsKeyDown(Keys.D)) move.X += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.A)) move.X -= 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Up)) turn.Y += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Down)) turn.Y -= 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Right)) turn.X += 1.0f;
            if (keyboard_state.IsKeyDown(Keys.Left)) turn.X -= 1.0f;
            //
            mFreeCamYaw -= turn.X * FREE_CAM_TURN_SPEED * seconds;
            mFreeCamPitch = MathHelper.Clamp(mFreeCamPitch + turn.Y * FREE_CAM_TURN_SPEED * seconds, -FREE_CAM_MAX_PITCH, FREE_CAM_MAX_PITCH);
            Forward = Vector3.Transform(Vector3.Forward, Matrix.CreateFromYawPitchRoll(mFreeCamYaw, mFreeCamPitch, 0.0f));
            //
            Vector3 right = Vector3.Normalize(Vector3.Cross(Forward, Vector3.Up));
            Position += (Forward * move.Y + right * move.X) * FREE_CAM_MOVE_SPEED * seconds;
        } // end function UpdateFreeCam
        /////////////////////////////////////////////////////////////////////////

        // end class Camera
    }
}
