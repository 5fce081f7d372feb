using System;
using Microsoft.Xna.Framework;
using DPSF;

namespace AskMyAvatar
{
    /// <summary>
    /// Snow falling about the emitter (Snow moves it with the player): flakes appear at a steady
    /// rate in a square above and around the emitter, drift a little and fall to its height.
    /// </summary>
    public class SnowParticleSystem : ParticleSystem
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        public const float SNOWFLAKES_PER_SECOND = 150.0f;
        public const int MAX_SNOWFLAKES = 1200;
        // flakes appear within this distance of the emitter along X and Z
        public const float SNOW_AREA_HALF_SIZE = 15.0f;
        // and this high above it
        public const float SNOW_MIN_HEIGHT = 8.0f;
        public const float SNOW_MAX_HEIGHT = 12.0f;
        public const float FALL_SPEED_MIN = 1.5f;
        public const float FALL_SPEED_MAX = 2.5f;
        public const float DRIFT_SPEED = 0.4f;
        public const float SNOWFLAKE_SIZE = 0.05f;
        //
        // the camera position, given every frame; flakes are kept in drawing order from it
        public Vector3 mCameraPos = Vector3.Zero;
        //
        // the part of a flake not yet spawned when the update's time gave a fraction of one
        private float mSnowflakesOwed = 0.0f;
        /////////////////////////////////////////////////////////////////////////

        public SnowParticleSystem(Game game) : base(game)
        {
            MaxNumberOfParticles = MAX_SNOWFLAKES;
        }

        //
        // spawns the flakes due for the elapsed time, then sorts them from the camera
        //
        protected override void UpdateParticleSystem(float elapsed_seconds)
        {
            mSnowflakesOwed += SNOWFLAKES_PER_SECOND * elapsed_seconds;
            for (; mSnowflakesOwed >= 1.0f; mSnowflakesOwed -= 1.0f)
            {
                AddParticle(CreateSnowflake());
            }
            SortParticlesFarToNear(mCameraPos);
        } // end function UpdateParticleSystem(float elapsed_seconds)

        private Particle CreateSnowflake()
        {
            Vector3 emitter_pos = Emitter.PositionData.Position;
            float height = RandomBetween(SNOW_MIN_HEIGHT, SNOW_MAX_HEIGHT);
            float fall_speed = RandomBetween(FALL_SPEED_MIN, FALL_SPEED_MAX);
            //
            Particle snowflake = new Particle();
            snowflake.Position = emitter_pos + new Vector3(RandomBetween(-SNOW_AREA_HALF_SIZE, SNOW_AREA_HALF_SIZE), height, RandomBetween(-SNOW_AREA_HALF_SIZE, SNOW_AREA_HALF_SIZE));
            snowflake.Velocity = new Vector3(RandomBetween(-DRIFT_SPEED, DRIFT_SPEED), -fall_speed, RandomBetween(-DRIFT_SPEED, DRIFT_SPEED));
            snowflake.Size = SNOWFLAKE_SIZE;
            snowflake.Color = Color.White;
            // it lives until it has fallen to the emitter's height
            snowflake.Lifetime = height / fall_speed;
            return snowflake;
        } // end function CreateSnowflake()

        // end class SnowParticleSystem
    }
}
