using System;
using Microsoft.Xna.Framework;
using DPSF;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// The burst where a snowball hits: Explode throws debris out from the emitter, falling under
    /// gravity, and sets off a shockwave ring on each enabled axis that grows to ShockwaveSize and
    /// fades out from ShockwaveTransparency over ShockwaveDuration.
    /// </summary>
    public class ExplosionDebrisParticleSystem : ParticleSystem
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        public const int DEBRIS_PER_EXPLOSION = 20;
        // room for a few bursts at once
        public const int MAX_PARTICLES = 200;
        public const float DEBRIS_SPEED_MIN = 2.0f;
        public const float DEBRIS_SPEED_MAX = 5.0f;
        public const float DEBRIS_LIFETIME = 1.0f;
        public const float DEBRIS_SIZE_MIN = 0.05f;
        public const float DEBRIS_SIZE_MAX = 0.15f;
        public const float GRAVITY = -9.8f;
        //
        public bool ShockwaveXAxisEnabled = false;
        public bool ShockwaveYAxisEnabled = false;
        public bool ShockwaveZAxisEnabled = false;
        public bool ShockwaveXYAxisEnabled = false;
        public bool ShockwaveXYNegativeAxisEnabled = false;
        public bool ShockwaveXZAxisEnabled = false;
        public bool ShockwaveXZNegativeAxisEnabled = false;
        public bool ShockwaveYZAxisEnabled = false;
        public bool ShockwaveYZNegativeAxisEnabled = false;
        public Color ShockwaveColor = Color.White;
        // the shockwave's starting opacity, 0 to 1
        public float ShockwaveTransparency = 1.0f;
        // seconds
        public float ShockwaveDuration = 1.0f;
        // the ring's size when it ends
        public float ShockwaveSize = 1.0f;
        //
        // the camera position; particles are kept in drawing order from it
        public Vector3 mCameraPos = Vector3.Zero;
        /////////////////////////////////////////////////////////////////////////

        //
        // a ring: it starts at no size in its colour and opacity
        public class Shockwave : Particle
        {
            public float mEndSize;
            public Color mStartColor;
        }
        /////////////////////////////////////////////////////////////////////////

        public ExplosionDebrisParticleSystem(Game game) : base(game)
        {
            MaxNumberOfParticles = MAX_PARTICLES;
        }

        //
        // one burst at the emitter's position with the shockwave settings as they are now
        //
        public void Explode()
        {
            Vector3 position = Emitter.PositionData.Position;
            for (int index = 0; index < DEBRIS_PER_EXPLOSION; index++)
            {
                Particle debris = new Particle();
                debris.Position = position;
                // out and upwards in any direction
                Vector3 direction = new Vector3(RandomBetween(-1.0f, 1.0f), RandomBetween(0.0f, 1.0f), RandomBetween(-1.0f, 1.0f));
                debris.Velocity = Vector3.Normalize(direction) * RandomBetween(DEBRIS_SPEED_MIN, DEBRIS_SPEED_MAX);
                debris.Acceleration = new Vector3(0.0f, GRAVITY, 0.0f);
                debris.Size = RandomBetween(DEBRIS_SIZE_MIN, DEBRIS_SIZE_MAX);
                debris.Color = Color.White;
                debris.Lifetime = DEBRIS_LIFETIME;
                AddParticle(debris);
            }
            //
            AddShockwave(ShockwaveXAxisEnabled, Vector3.UnitX);
            AddShockwave(ShockwaveYAxisEnabled, Vector3.UnitY);
            AddShockwave(ShockwaveZAxisEnabled, Vector3.UnitZ);
            AddShockwave(ShockwaveXYAxisEnabled, new Vector3(1, 1, 0));
            AddShockwave(ShockwaveXYNegativeAxisEnabled, new Vector3(1, -1, 0));
            AddShockwave(ShockwaveXZAxisEnabled, new Vector3(1, 0, 1));
            AddShockwave(ShockwaveXZNegativeAxisEnabled, new Vector3(1, 0, -1));
            AddShockwave(ShockwaveYZAxisEnabled, new Vector3(0, 1, 1));
            AddShockwave(ShockwaveYZNegativeAxisEnabled, new Vector3(0, 1, -1));
        } // end function Explode()

        private void AddShockwave(bool enabled, Vector3 axis)
        {
            if (!enabled)
            {
                return;
            }
            Shockwave shockwave = new Shockwave();
            shockwave.Position = Emitter.PositionData.Position;
            shockwave.Normal = Vector3.Normalize(axis);
            shockwave.Size = 0.0f;
            shockwave.mStartColor = ShockwaveColor * ShockwaveTransparency;
            shockwave.Color = shockwave.mStartColor;
            shockwave.mEndSize = ShockwaveSize;
            shockwave.Lifetime = ShockwaveDuration;
            AddParticle(shockwave);
        } // end function AddShockwave(bool enabled, Vector3 axis)

        //
        // rings grow and fade with their age
        //
        protected override void UpdateParticleSystem(float elapsed_seconds)
        {
            foreach (Particle particle in Particles)
            {
                Shockwave shockwave = particle as Shockwave;
                if (shockwave != null)
                {
                    shockwave.Size = shockwave.mEndSize * shockwave.NormalizedElapsedTime;
                    shockwave.Color = shockwave.mStartColor * (1.0f - shockwave.NormalizedElapsedTime);
                }
            }
            SortParticlesFarToNear(mCameraPos);
        } // end function UpdateParticleSystem(float elapsed_seconds)

        // end class ExplosionDebrisParticleSystem
    }
}
