using System;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CustomAvatarAnimation;
using DPSF;
using DPSF.ParticleSystems;
using Xunit;

namespace AskMyAvatar.Tests
{
    //
    // The throw and walk animations, the snow about the player, the snowball's hit burst and the
    // audio manager. The audio tests need OpenAL; with no sound card run them with
    // ALSOFT_DRIVERS=null in the environment.
    //
    public class AudioAndEffectsTests
    {
        private static readonly TimeSpan FRAME = TimeSpan.FromSeconds(1.0 / 60.0);

        private static AskMyAvatarGame NewGame()
        {
            AskMyAvatarGame game = (AskMyAvatarGame)FormatterServices.GetUninitializedObject(typeof(AskMyAvatarGame));
            game.Initialize_AudioAndParticles();
            return game;
        }

        private static CustomAvatarAnimationPlayer LoadAnimation(string name)
        {
            ContentManager content = new ContentManager(new GameServiceContainer(), TestGame.ContentDirectory());
            CustomAvatarAnimationData data = content.Load<CustomAvatarAnimationData>("AvatarAnimations/Xbox/" + name);
            return new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
        }

        private static void RunParticles(AskMyAvatarGame game, float seconds)
        {
            for (float t = 0.0f; t < seconds; t += (float)FRAME.TotalSeconds)
            {
                game.Update_Particles(new GameTime(TimeSpan.Zero, FRAME));
            }
        }

        // As AvatarAnimatorBase.UpdateAllAnimations reads it: the position before each Update
        // passes through the 0.7-0.8 s throw window once, then reaches the length (back to idle).
        [Fact]
        public void ThrowAnimation_PassesTheThrowWindowThenEnds()
        {
            CustomAvatarAnimationPlayer throw_anim = LoadAnimation("throw");
            int frames_in_window = 0;
            for (int frame = 0; frame < 300 && throw_anim.CurrentPosition < throw_anim.Length; frame++)
            {
                TimeSpan pos = throw_anim.CurrentPosition;
                frames_in_window += (pos > TimeSpan.FromSeconds(0.7) && pos < TimeSpan.FromSeconds(0.8)) ? 1 : 0;
                throw_anim.Update(FRAME, false);
            }
            Assert.True(frames_in_window > 0);
            Assert.Equal(throw_anim.Length, throw_anim.CurrentPosition);
            throw_anim.Update(FRAME, false);
            Assert.Equal(throw_anim.Length, throw_anim.CurrentPosition);
        }

        [Fact]
        public void WalkAnimation_LoopsWhileWalking()
        {
            CustomAvatarAnimationPlayer walk_anim = LoadAnimation("walk");
            TimeSpan walked = TimeSpan.Zero;
            while (walked < walk_anim.Length + walk_anim.Length)
            {
                walk_anim.Update(FRAME, true);
                walked += FRAME;
                Assert.True(walk_anim.CurrentPosition < walk_anim.Length);
            }
            Assert.Equal(TimeSpan.FromTicks(walked.Ticks % walk_anim.Length.Ticks), walk_anim.CurrentPosition);
        }

        // Snow keeps falling about the emitter that Snow.Update moves with the player.
        [Fact]
        public void Snow_FallsAboutTheMovingEmitter()
        {
            AskMyAvatarGame game = NewGame();
            SnowParticleSystem snow = new SnowParticleSystem(game);
            game.mcParticleSystemManager.AddParticleSystem(snow);
            snow.AutoInitialize(null, null, null);
            snow.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            Vector3 player = new Vector3(40, 0, -29.5f);
            snow.Emitter.PositionData.Position = player;
            RunParticles(game, 20.0f);

            Assert.NotEmpty(snow.Particles);
            Assert.True(snow.Particles.Count <= SnowParticleSystem.MAX_SNOWFLAKES);
            Assert.All(snow.Particles, flake => Assert.True(flake.Velocity.Y < 0 && flake.Position.Y > player.Y && Math.Abs(flake.Position.X - player.X) < SnowParticleSystem.SNOW_AREA_HALF_SIZE + 5));

            Vector3 walked_to = player + new Vector3(-25, 0, 0);
            snow.Emitter.PositionData.Position = walked_to;
            RunParticles(game, (SnowParticleSystem.SNOW_MAX_HEIGHT / SnowParticleSystem.FALL_SPEED_MIN) + 0.5f);
            Assert.All(snow.Particles, flake => Assert.True(Math.Abs(flake.Position.X - walked_to.X) < SnowParticleSystem.SNOW_AREA_HALF_SIZE + 5));

            snow.Destroy();
            RunParticles(game, 1.0f);
            Assert.Empty(snow.Particles);
        }

        // Snowball.DoSnowballCollisionEffect's settings: debris and one X-axis ring that grows
        // and fades, all gone after the shockwave's duration.
        [Fact]
        public void SnowballHit_BurstsDebrisAndAnXAxisShockwave()
        {
            AskMyAvatarGame game = NewGame();
            ExplosionDebrisParticleSystem burst = new ExplosionDebrisParticleSystem(game);
            game.mcParticleSystemManager.AddParticleSystem(burst);
            burst.AutoInitialize(null, null, null);
            burst.ShockwaveXAxisEnabled = true;
            burst.ShockwaveTransparency = 0.8f;
            burst.ShockwaveColor = Color.White;
            burst.ShockwaveDuration = 1.0f;
            burst.ShockwaveSize = 5;
            Vector3 hit = new Vector3(30, 1, -20);
            burst.Emitter.PositionData.Position = hit;
            burst.Explode();

            ExplosionDebrisParticleSystem.Shockwave ring = burst.Particles.OfType<ExplosionDebrisParticleSystem.Shockwave>().Single();
            Assert.Equal(Vector3.UnitX, ring.Normal);
            Assert.Equal(ExplosionDebrisParticleSystem.DEBRIS_PER_EXPLOSION, burst.Particles.Count - 1);
            RunParticles(game, 0.5f);
            Assert.InRange(ring.Size, 2.0f, 3.0f);
            Assert.InRange(ring.Color.A, 80, 125);
            Assert.Contains(burst.Particles, p => p != ring && Vector3.Distance(p.Position, hit) > 0.5f);
            RunParticles(game, 0.6f);
            Assert.Empty(burst.Particles);
        }

        // The debug menu's pause: the other sounds stop, the music pauses and alone resumes.
        [Fact]
        public void Audio_PauseStopsCuesAndResumeBringsBackOnlyMusic()
        {
            AskMyAvatarGame game = NewGame();
            AudioManager audio = game.mcAudioManager;
            game.LoadContent_Audio();
            audio.PlayMusic();
            audio.Play3DCue("PauseEnabled", new PlainEmitter());
            Assert.True(audio.IsPlaying("PauseEnabled"));

            audio.StopAllAudioExceptMusic();
            audio.PauseAllAudio();
            Assert.False(audio.IsPlaying(AudioManager.MUSIC_CUE));
            audio.ResumeAllAudio();
            Assert.True(audio.IsPlaying(AudioManager.MUSIC_CUE));
            Assert.False(audio.IsPlaying("PauseEnabled"));

            audio.StopAllAudio();
            Assert.False(audio.IsPlaying(AudioManager.MUSIC_CUE));
        }

        // PlayField calls this as the player walks; it sounds at the audio camera.
        [Fact]
        public void Audio_FootstepsPlayWhileThePlayerWalks()
        {
            AskMyAvatarGame game = NewGame();
            game.camera = new Camera();
            game.LoadContent_Audio();
            game.mcAudioManager.PlayPlayerFootstepsAudio();
            game.Update_Audio();
            Assert.True(game.mcAudioManager.IsPlaying(AudioManager.FOOTSTEPS_CUE));
            game.mcAudioManager.StopAllAudio();
        }

        private class PlainEmitter : IAudioEmitter
        {
            public Vector3 Position { get { return Vector3.Zero; } }
            public Vector3 Forward { get { return Vector3.Forward; } }
            public Vector3 Up { get { return Vector3.Up; } }
            public Vector3 Velocity { get { return Vector3.Zero; } }
        }
    }
}
