using Microsoft.Xna.Framework;
using DPSF;

namespace AskMyAvatar
{
    /// <summary>
    /// The game's audio manager and particle system manager, and the calls that create and
    /// update them.
    /// </summary>
    public partial class AskMyAvatarGame
    {
        public AudioManager mcAudioManager = null;
        public ParticleSystemManager mcParticleSystemManager = null;

        //
        // before the parts that use them are initialized (Snow and Snowball add their systems)
        //
        public void Initialize_AudioAndParticles()
        {
            mcAudioManager = new AudioManager();
            mcAudioManager.Initialize(this);
            mcParticleSystemManager = new ParticleSystemManager();
            mcParticleSystemManager.UpdatesPerSecond = Globals.miPARTICLE_SYSTEM_UPDATES_PER_SECOND;
        }

        //
        // in LoadContent, before any cue plays
        //
        public void LoadContent_Audio()
        {
            mcAudioManager.LoadContent();
        }

        //
        // every frame
        //
        public void Update_Audio()
        {
            mcAudioManager.Update(GetAudioCameraObject());
        }

        //
        // every frame of the game state; the manager steps the systems at its own rate
        //
        public void Update_Particles(GameTime game_time)
        {
            mcParticleSystemManager.UpdateAllParticleSystems((float)game_time.ElapsedGameTime.TotalSeconds);
        }
    }
}
