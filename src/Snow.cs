/*
 * Wraps a DPSF snow particle system. LoadContent creates it and hands it to the game's particle
 * system manager, Enable initializes it on first use, Disable destroys it, and Update keeps its
 * emitter on the signed-in player's avatar each frame. Enable, Disable and Update all use the
 * system that LoadContent creates, so LoadContent has to run first.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using DPSF;
using DPSF.ParticleSystems;


namespace AskMyAvatar
{
	public class Snow
	{
		private AskMyAvatarGame							arcadecraft_game;
		private SnowParticleSystem						mcSnowParticleSystem;

		public AskMyAvatarGame  AskMyAvatarGame { get { return arcadecraft_game; } set { arcadecraft_game = value; } }


		//
		// Initialize
		//
		public void Initialize(AskMyAvatarGame askmyavatar_game)
		{
			AskMyAvatarGame = askmyavatar_game;
		}

		//
		// LoadContent
		//
		public void LoadContent()
		{
			// auto-create the system and add it to the game for automatic updating and drawing
			mcSnowParticleSystem = new SnowParticleSystem( AskMyAvatarGame );
			if (mcSnowParticleSystem != null)
			{
				// make sure Z ordering draws these below the clouds
				mcSnowParticleSystem.DrawOrder = 130;
				AskMyAvatarGame.mcParticleSystemManager.AddParticleSystem( mcSnowParticleSystem );
			}
		}

		//
		// UnloadContent
		//
		public void UnloadContent()
		{
		}

		//
		// Enable
		//
		public void Enable()
		{
			if (!mcSnowParticleSystem.IsInitialized)
			{
				// The system is only set up while it is not yet initialized, so calling Enable
				// again leaves a running snowfall alone.
				mcSnowParticleSystem.AutoInitialize( AskMyAvatarGame.GraphicsDevice, AskMyAvatarGame.Content, AskMyAvatarGame.mcSpriteBatch );
				mcSnowParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;

				// Fixed starting spot for the emitter; it stays here until Update finds a loaded
				// avatar.
				Vector3 newPosition = new Vector3(5, 5, 5);
				mcSnowParticleSystem.Emitter.PositionData.Position = newPosition;
			}
		}

		//
		// Disable
		//
		public void Disable()
		{
			mcSnowParticleSystem.Destroy();
		}

		//
		// Update
		//
		public void Update(GameTime game_time)
		{
			// Until Enable has initialized the system, Update does nothing.
			if (!mcSnowParticleSystem.IsInitialized)
			{
				return;
			}

			// Guards the list lookup below: for example, an index of -1, or an index of 2 with
			// only 2 avatars, returns early.
			if (AskMyAvatarGame.mAvatarManager.mAvatars.Count == 0 || AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex < 0 || AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex >= AskMyAvatarGame.mAvatarManager.mAvatars.Count)
			{
				// don't do anything when the avatars haven't even been loaded yet...
				return;
			}

			Vector3 newPosition = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mPosition;
			mcSnowParticleSystem.Emitter.PositionData.Position = newPosition;

			// The camera position is copied to the system every frame along with the emitter
			// position.
			mcSnowParticleSystem.mCameraPos = AskMyAvatarGame.camera.Position;
		}
	}
}
