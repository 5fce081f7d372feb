// Stand-in for the DPSF particle system library (namespaces DPSF and DPSF.ParticleSystems), as the
// game uses it. A plain stand-in written from the game's calls: particles are emitted, move, age and
// are removed when their lifetime ends; nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    //
    // Disabled keeps the particle buffer at its set size; the other modes let it grow (and shrink)
    //
    public enum AutoMemoryManagerModes
    {
        Disabled,
        ExpandOnly,
        ExpandAndShrink
    }

    public class AutoMemoryManagerSettings
    {
        public AutoMemoryManagerModes MemoryManagementMode = AutoMemoryManagerModes.ExpandAndShrink;
    }

    public class PositionData
    {
        public Vector3 Position = Vector3.Zero;
    }

    public class ParticleEmitter
    {
        public PositionData PositionData = new PositionData();
    }

    //
    // one particle: where it is, how it moves, how it looks and how long it lives
    //
    public class Particle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        // the facing of flat particles (e.g. a shockwave ring lies across this axis)
        public Vector3 Normal = Vector3.Up;
        public Color Color = Color.White;
        public float Size;
        public float Lifetime;
        public float ElapsedTime;

        public float NormalizedElapsedTime { get { return (Lifetime > 0.0f) ? MathHelper.Clamp(ElapsedTime / Lifetime, 0.0f, 1.0f) : 1.0f; } }
        public bool IsAlive { get { return ElapsedTime < Lifetime; } }
    }

    //
    // the base of the game's particle systems
    //
    public abstract class ParticleSystem
    {
        public Game Game { get; private set; }
        public int DrawOrder { get; set; }
        public bool IsInitialized { get; private set; }
        public ParticleEmitter Emitter { get; private set; }
        public AutoMemoryManagerSettings AutoMemoryManagerSettings { get; private set; }
        public List<Particle> Particles { get; private set; }
        // with memory management Disabled no more than this many particles are alive at once
        public int MaxNumberOfParticles { get; set; }

        private Random mRandom = new Random();

        public ParticleSystem(Game game)
        {
            Game = game;
            Emitter = new ParticleEmitter();
            AutoMemoryManagerSettings = new AutoMemoryManagerSettings();
            Particles = new List<Particle>();
            MaxNumberOfParticles = 1000;
        }

        // the graphics objects would be for drawing, which this stand-in does not do
        public void AutoInitialize(GraphicsDevice graphics_device, ContentManager content_manager, SpriteBatch sprite_batch)
        {
            Particles.Clear();
            IsInitialized = true;
        }

        public void Destroy()
        {
            Particles.Clear();
            IsInitialized = false;
        }

        public bool AddParticle(Particle particle)
        {
            if (AutoMemoryManagerSettings.MemoryManagementMode == AutoMemoryManagerModes.Disabled && Particles.Count >= MaxNumberOfParticles)
            {
                return false;
            }
            Particles.Add(particle);
            return true;
        }

        //
        // ages and moves every particle, removes the dead ones, then lets the system do its own work
        //
        public void Update(float elapsed_seconds)
        {
            if (!IsInitialized)
            {
                return;
            }
            for (int index = Particles.Count - 1; index >= 0; index--)
            {
                Particle particle = Particles[index];
                particle.ElapsedTime += elapsed_seconds;
                if (!particle.IsAlive)
                {
                    Particles.RemoveAt(index);
                    continue;
                }
                particle.Velocity += particle.Acceleration * elapsed_seconds;
                particle.Position += particle.Velocity * elapsed_seconds;
            }
            UpdateParticleSystem(elapsed_seconds);
        }

        protected abstract void UpdateParticleSystem(float elapsed_seconds);

        protected float RandomBetween(float min, float max)
        {
            return min + ((float)mRandom.NextDouble() * (max - min));
        }

        // far particles first, the order alpha-blended particles are drawn in
        protected void SortParticlesFarToNear(Vector3 camera_position)
        {
            Particles.Sort((a, b) => Vector3.DistanceSquared(b.Position, camera_position).CompareTo(Vector3.DistanceSquared(a.Position, camera_position)));
        }
    }

    //
    // holds the particle systems and updates them together, at most UpdatesPerSecond times a second
    // (0: every call), each update covering the time since the last
    //
    public class ParticleSystemManager
    {
        private List<ParticleSystem> mParticleSystems = new List<ParticleSystem>();
        private float mSecondsSinceLastUpdate = 0.0f;
        public int UpdatesPerSecond = 0;

        public void AddParticleSystem(ParticleSystem particle_system)
        {
            if (!mParticleSystems.Contains(particle_system))
            {
                mParticleSystems.Add(particle_system);
            }
        }

        public void UpdateAllParticleSystems(float elapsed_seconds)
        {
            mSecondsSinceLastUpdate += elapsed_seconds;
            if (UpdatesPerSecond > 0 && mSecondsSinceLastUpdate < 1.0f / UpdatesPerSecond)
            {
                return;
            }
            foreach (ParticleSystem particle_system in mParticleSystems)
            {
                particle_system.Update(mSecondsSinceLastUpdate);
            }
            mSecondsSinceLastUpdate = 0.0f;
        }
    }
}
