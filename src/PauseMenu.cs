using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace AskMyAvatar
{
	/// <summary>
	/// Pause menu shown over gameplay; also owns the periodic score auto-save, which runs whether
	/// or not the menu is open.
	/// </summary>
	public class PauseMenu : IAudioEmitter
	{
		private const int			MAX_PAUSE_MENU_LINES = 4;
		private const float			NUM_SECONDS_BETWEEN_AUTO_SAVES = 60;

		private AskMyAvatarGame		askmyavatar_game;

		private Vector3				position;
		private Vector3				forward;
		private Vector3				up;
		private Vector3				velocity;

		private bool				mPauseMenuEnabled;
		public int					mCurrentPauseMenuLineSelected;
		private int					mTotalNumLinesForPauseMenu;
		private string[]			mPauseMenuStrings;
		private Texture2D			mPauseMenuBackground;
		private bool				mDEBUG_ScoreboardsEnabled;
		private int					mBuyGameMenuOptionIndex;

		public bool					mFirstTimeIn;

		private System.TimeSpan		mAutoSaveTimer = System.TimeSpan.Zero;

		private float TEXTURE_POSITION_X		= 0.07f;
		private float TEXTURE_POSITION_Y		= 0.1f;
		private float HEADER_POSITION_X			= 0.4f;
		private float HEADER_POSITION_Y			= 0.01f;
		private float INFO_POSITION_X			= 0.41f;
		private float INFO_POSITION_Y			= 0.16f;
		private float TEXT_POSITION_X			= 0.08f;
		private float TEXT_POSITION_Y			= 0.27f;
		private float SELECTOR_POSITION_X;
		private float SELECTOR_POSITION_Y		= 0.26f;
		private float TEXT_LINE_CARRIAGE		= 0.08f;

		private float SELECT_BUTTON_POSITION_X	= 0.295f;
		private float SELECT_BUTTON_POSITION_Y	= 0.91f;

		private float VERSION_TEXT_X			= 0.95f;
		private float VERSION_TEXT_Y			= 0.93f;

		public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }

		// IAudioEmitter information
		public Vector3 Position { get { return position; } set { position = value; } }
		public Vector3 Forward { get { return forward; } set { forward = value; } }
		public Vector3 Up { get { return up; } set { up = value; } }
		public Vector3 Velocity { get { return velocity; } protected set { velocity = value; } }
		
		//
		// Initialization
		//
		public void Initialize(AskMyAvatarGame askmyavatar)
		{
			AskMyAvatarGame = askmyavatar;

			mFirstTimeIn			= true;
			mPauseMenuEnabled		= false;
			mCurrentPauseMenuLineSelected	= 0;
			mTotalNumLinesForPauseMenu		= 0;

			mPauseMenuStrings		= new string[MAX_PAUSE_MENU_LINES];
			for (int i = 0; i < MAX_PAUSE_MENU_LINES; i++)
			{
				mPauseMenuStrings[i] = "";
			}
			// Index 3 doubles as the buy option's selection check, so it must match the slot the
			// "BUY GAME!" string is stored in.
			mBuyGameMenuOptionIndex = 3;
			mPauseMenuStrings[0] = "ANSWER QUESTIONS!";
			mPauseMenuStrings[1] = "RESET MY ANSWERS";
			mPauseMenuStrings[2] = "QUIT";
			mPauseMenuStrings[mBuyGameMenuOptionIndex] = "BUY GAME!";

			// A zero timer makes the first eligible Update save at once, since any elapsed time
			// drives it below zero.
			mAutoSaveTimer = System.TimeSpan.Zero;
			mDEBUG_ScoreboardsEnabled = false;
		}

		//
		// LoadContent
		//
		public void LoadContent()
		{
			LoadTexturesBasedOnResolution();
		}

		//
		// LoadTexturesBasedOnResolution
		//
		public void LoadTexturesBasedOnResolution()
		{
			AskMyAvatarGame.JustLoadObjectProperly(ref mPauseMenuBackground, "Textures/PauseMenu/PauseMenuPanel");
		}

		//
		// VideoResolutionChanged
		//
		public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
		{
			LoadTexturesBasedOnResolution();
		}

		//
		// UnloadContent
		//
		public void UnloadContent()
		{
			if (mPauseMenuBackground != null)
			{
				mPauseMenuBackground.Dispose(); mPauseMenuBackground = null;
			}
		}

		//
		// Update
		//
		public void Update( GameTime game_time )
		{
			if (mPauseMenuEnabled)
			{
				// While the free camera is active the menu skips player updates and input, but the
				// auto-save below is skipped too because of this early return.
				if ( AskMyAvatarGame.IsFreeCamActive() )
				{
					return;
				}

				// update the camera, since the FSM, for efficiency reasons, won't update the camera when we're in this mode
				AskMyAvatarGame.mPlayField.UpdatePlayer( game_time );

				// if the pause menu is active (and we're not just viewing the scoreboards), then normal processing
				if (!mDEBUG_ScoreboardsEnabled)
				{
					UpdatePauseMenu( game_time );
				}
				else if (mDEBUG_ScoreboardsEnabled)
				{
					// do the scoreboards, though
					bool is_still_running = AskMyAvatarGame.mMainMenu.mScoreboards.Update( game_time );
					if ( !is_still_running )
					{
						// go back to normal processing
						mDEBUG_ScoreboardsEnabled = false;
					}
				}
			}

			// automatically save scores every 60 seconds IF the player is allowed to see detailed online info
			UpdateAutoSave( game_time );
		}

		//
		// UpdateAutoSave
		//
		private void UpdateAutoSave( GameTime game_time )
		{
			// Players who may not see detailed online info never auto-save and their timer is left
			// untouched.
			if (!AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo())
			{
				return;
			}

			mAutoSaveTimer -= game_time.ElapsedGameTime;
			// Strictly below zero, so a frame landing exactly on zero waits one more frame before
			// saving.
			if (mAutoSaveTimer < System.TimeSpan.Zero)
			{
				AskMyAvatarGame.SaveScore();

				// Resetting to a full period rather than adding it drops any overshoot, so saves
				// drift slightly later than every 60 seconds.
				mAutoSaveTimer = System.TimeSpan.FromSeconds( NUM_SECONDS_BETWEEN_AUTO_SAVES );
			}
		}

		//
		// UpdatePauseMenu
		//
		private void UpdatePauseMenu(GameTime game_time)
		{
			// not a trial... disable the buy game option
			if (!AskMyAvatarGame.IsTrialMode())
			{
				// Blanking the string removes the line from drawing and from
				// mTotalNumLinesForPauseMenu, which shrinks the wrap range for up/down navigation.
				mPauseMenuStrings[mBuyGameMenuOptionIndex] = "";
			}

			ProcessInput(game_time);
		}

		//
		// Enable
		//
		public void Enable(GameTime game_time)
		{
			// Normal Enable settings			
			mPauseMenuEnabled = true;
			// Always opens on the first line; Toggle resets this again after the enable sound
			// logic.
			mCurrentPauseMenuLineSelected = 0;

			if (!AskMyAvatarGame.IsAvatarDialogEnabled() && !AskMyAvatarGame.IsStatsDialogEnabled())
			{
				// If user hits start WHILE a question is showing up, and then goes into the Pause Menu...
				// We should hide the question marker that's visible in-game because now it'll float on top of the Pause Screen and that's dumb
				AskMyAvatarGame.mPlayField.HideObjectIfItsInTheWay();
			}

			AskMyAvatarGame.SetRichPresence( GamerPresenceMode.AtMenu );

			if ( !AskMyAvatarGame.IsSyncManagerEnabled() && AskMyAvatarGame.mOnlineManager.IsPlayerAllowedToConnectToServers() )
			{
				AskMyAvatarGame.InitiateSyncManagerToStart();
			}

			// start the Idle animation for the avatar, only if the avatars were loaded
			if (AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex != AvatarManagerBase.INVALID_AVATAR_INDEX
				&& AskMyAvatarGame.mAvatarManager.mAvatars != null
				&& AskMyAvatarGame.mAvatarManager.mAvatars.Count > 0)
			{
				AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation( AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AskMyAvatarGame.mAvatarManager.mAvatarAnimator.GetIdleAnimForPlayer(), true );	
				AskMyAvatarGame.mPlayField.RotatePlayerAvatarToFaceTheCamera();
			}

			// in case we're in the middle of the Debug Scoreboards, reset it 
			mDEBUG_ScoreboardsEnabled = false;


			// only do this if this is the first time we're entering the game...
			if (mFirstTimeIn)
			{
				AskMyAvatarGame.camera.mPlayerOutOfCameraBounds = false;
			}


			// Set FOV 
			AskMyAvatarGame.SetCameraFOVToReach_PAUSE_MENU( game_time );

			// if for some reason, the player is really go fast in-game, we'll want to stop him
			AskMyAvatarGame.mPlayerCollider.CollisionMove.RemoveForces();

			// Restart the auto-save countdown on entry so a save does not fire right after
			// opening; Disable saves on exit anyway.
			mAutoSaveTimer = System.TimeSpan.FromSeconds( NUM_SECONDS_BETWEEN_AUTO_SAVES );
		}

		//
		// Disable
		//
		public void Disable(GameTime game_time)
		{
			mPauseMenuEnabled = false;
			
			
			AskMyAvatarGame.SetRichPresence( GamerPresenceMode.InGame );

			// the FOV reset wont work during an answer... we won't worry about it 'cause there is another FOV call when we receive an answer
			if (!AskMyAvatarGame.IsAvatarDialogEnabled())
			{
				AskMyAvatarGame.SetCameraFOVToReach_IN_GAME( game_time );
			}

			// Same condition Enable used to hide the object, so only what was hidden gets shown
			// again.
			if (!AskMyAvatarGame.IsAvatarDialogEnabled() && !AskMyAvatarGame.IsStatsDialogEnabled())
			{
				// a question was hidden when we clicked start during a question, show the question again
				AskMyAvatarGame.mPlayField.ShowObjectThatWeHidDuringQuestion();
			}

			// save score on exit of the pause menu...
			AskMyAvatarGame.SaveScore();
		}

		public void Toggle(GameTime game_time)
		{
			// if it's not enabled, enable
			if (!mPauseMenuEnabled)
			{
				Enable( game_time );
			}
			else // it's enabled, disable
			{
				// The close sound is played before Disable so it is queued even if Disable changes
				// audio or camera state.
				AskMyAvatarGame.mcAudioManager.Play3DCue("PauseDisabled", AskMyAvatarGame.GetAudioCameraObject());

				Disable( game_time );
			}

			// No PAUSE cues should play the first time we pop the menu-phone out...
			if (mPauseMenuEnabled)
			{
				// by convention, only fire off the sound effect when the user does a manual toggle
				if ( !AskMyAvatarGame.mcAudioManager.IsPlaying("PauseEnabled") )
				{
					// The very first opening is silent; mFirstTimeIn is only cleared here, and
					// only when "PauseEnabled" is not already playing.
					if (mFirstTimeIn)
					{
						// reset this for next time the player enters the pause menu
						mFirstTimeIn = false;
					}
					else
					{
						// for every subsequent time, we want to play the whoosh in sound
						AskMyAvatarGame.mcAudioManager.Play3DCue("PauseEnabled", AskMyAvatarGame.GetAudioCameraObject());
					}
				}

				mCurrentPauseMenuLineSelected = 0;
			}
		}

		public bool IsEnabled()
		{
			return mPauseMenuEnabled;
		}

		public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
		{
			if (mPauseMenuEnabled)
			{
				if (!mDEBUG_ScoreboardsEnabled)
				{
					DrawPauseMenuInfo( sprite_batch );
					DrawVersionNumber( sprite_batch );
				}
				else
				{
					AskMyAvatarGame.mMainMenu.mScoreboards.DrawText( sprite_batch );
				}
			}
		}

		//
		// DrawPauseMenuInfo
		//
		public void DrawPauseMenuInfo(SpriteBatch sprite_batch)
		{
			// if the confirmation dialog is up, we need to fade out the PauseMenu a bit...
			byte eAlpha = 255;
			if (AskMyAvatarGame.IsConfirmationDialogEnabled())
			{
				eAlpha = 130;
			}

			Color overlay_color = Color.White;
			overlay_color.A = eAlpha;

			Color font_color = Color.Black;
			font_color.A = eAlpha;


			// Panel size is scaled from the texture's own pixels, while its position is a fraction
			// of the screen; all text below is placed as fractions of this panel.
			int tex_height = AskMyAvatarGame.CalculateHeightBasedOnResolution_ForHighResTextures( mPauseMenuBackground.Height );
			int tex_width  = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures( mPauseMenuBackground.Width );
			int tex_x = (int) ( (0 + AskMyAvatarGame.gScreenSize_Width) * TEXTURE_POSITION_X);
			int tex_y = (int) ( (0 + AskMyAvatarGame.gScreenSize_Height) * TEXTURE_POSITION_Y);
			sprite_batch.Draw( mPauseMenuBackground, new Rectangle(tex_x, tex_y, tex_width, tex_height), null, overlay_color);

			// draw the static text
			SpriteFont the_font = AskMyAvatarGame.mcFont_18;
			int x = (int) ( tex_x + (tex_width * HEADER_POSITION_X) );
			int y = (int) ( tex_y + (tex_height * HEADER_POSITION_Y) );
			string display_string = "MENU";
			Vector2 pos = new Vector2(x, y);
			// Width is measured with the font the header is drawn with, so it centres on x.
			Vector2 dims = the_font.MeasureString( display_string );
			pos.X -= dims.X / 2.0f;
			AskMyAvatarGame.DrawStringWithShadow( sprite_batch, 
												 the_font,
												 display_string,
												 pos,
												 font_color);

			x = (int) ( tex_x + (tex_width * INFO_POSITION_X) );
			y = (int) ( tex_y + (tex_height * INFO_POSITION_Y) );
			display_string = "What would you like to do?";
			pos = new Vector2(x, y);
			dims = AskMyAvatarGame.mcFont_12.MeasureString( display_string );
			pos.X -= dims.X / 2.0f;
			AskMyAvatarGame.DrawStringWithShadow( sprite_batch, 
												 AskMyAvatarGame.mcFont_12,
												 display_string,
												 pos,
												 font_color);

			// SELECTOR_POSITION_X is never assigned, so it stays 0 and the selector sits at the
			// panel's left edge.
			x = (int) (tex_x + (tex_width * SELECTOR_POSITION_X) );
			// Each line is TEXT_LINE_CARRIAGE of the panel height lower, e.g. line 2 sits at 0.26
			// + 2 * 0.08 = 0.42.
			float calc_pos = SELECTOR_POSITION_Y + (mCurrentPauseMenuLineSelected * TEXT_LINE_CARRIAGE);
			y = (int) ( tex_y + (tex_height * calc_pos) );

			AskMyAvatarGame.DrawFESelector_MainMenu(sprite_batch, x, y);

			x = (int) ( tex_x + (tex_width * TEXT_POSITION_X) );
			y = (int) ( tex_y + (tex_height * TEXT_POSITION_Y) );
			calc_pos = 0.0f;
			// The visible-line count is recomputed on every draw; ProcessInput relies on it for
			// wrapping, so input before the first draw sees 0 lines.
			mTotalNumLinesForPauseMenu = 0;
			for (int i = 0; i < MAX_PAUSE_MENU_LINES; i++)
			{
				// Empty slots are skipped without leaving a gap, so the next visible string moves
				// up into its place.
				if (mPauseMenuStrings[i] != null && mPauseMenuStrings[i] != "")
				{
					AskMyAvatarGame.DrawStringWithShadow( sprite_batch, the_font, mPauseMenuStrings[i], new Vector2(x, y), font_color);
					
					mTotalNumLinesForPauseMenu++;
					
					calc_pos = TEXT_POSITION_Y + (mTotalNumLinesForPauseMenu * TEXT_LINE_CARRIAGE);
					y = (int) ( tex_y + (tex_height * calc_pos) );	
				}
			}

			x = (int) ( tex_x + (tex_width * SELECT_BUTTON_POSITION_X) );
			y = (int) ( tex_y + (tex_height * SELECT_BUTTON_POSITION_Y) );
			AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Select, x, y, overlay_color);
		}

		//
		// DrawVersionNumber
		//
		private void DrawVersionNumber( SpriteBatch sprite_batch )
		{
			// version number
			int screen_x = (int) (AskMyAvatarGame.gScreenSize_Width * VERSION_TEXT_X);
			int screen_y = (int) (AskMyAvatarGame.gScreenSize_Height * VERSION_TEXT_Y);
			int major_version_number = 1;
			string display_string = major_version_number.ToString() + "." + 0.ToString();
			AskMyAvatarGame.DrawStringWithShadow( sprite_batch, AskMyAvatarGame.mcFont_12, display_string, new Vector2(screen_x, screen_y), Color.White );
		}

		//
		// ProcessInput
		//
		private void ProcessInput(GameTime game_time)
		{
			// Confirmation dialogs and fades swallow all menu input, including the close buttons.
			if (AskMyAvatarGame.IsFadingToBlack() || AskMyAvatarGame.IsConfirmationDialogEnabled())
			{
				// no processing when we're fading to black or confirming something
				return;
			}

			if (mDEBUG_ScoreboardsEnabled)
			{
				// no processing in the pause menu when we're viewing the scoreboard
				return;
			}

			if (AskMyAvatarGame.KeyWasJustPressed( AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mKey) 
				|| AskMyAvatarGame.ButtonWasJustPressed( AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mButton )
				|| AskMyAvatarGame.ButtonWasJustPressed( Buttons.Start ))
			{
				Toggle( game_time );
			}
			else if (!AskMyAvatarGame.IsLeftStickInDeadZone() && AskMyAvatarGame.IsUsersInputRequest_DOWN())
			{
				AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());

				// Down wraps from the last visible line to the first.
				if (mCurrentPauseMenuLineSelected < (mTotalNumLinesForPauseMenu - 1))
				{
					mCurrentPauseMenuLineSelected++;
				}
				else
				{
					mCurrentPauseMenuLineSelected = 0;
				}
			}
			else if (!AskMyAvatarGame.IsLeftStickInDeadZone() && AskMyAvatarGame.IsUsersInputRequest_UP())
			{
				AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());

				if (mCurrentPauseMenuLineSelected > 0)
				{
					mCurrentPauseMenuLineSelected--;
				}
				else
				{
					// Up wraps to the last visible line; with a count of 0 this would give -1.
					mCurrentPauseMenuLineSelected = (mTotalNumLinesForPauseMenu - 1);
				}
			}
			else if (AskMyAvatarGame.KeyWasJustPressed(Keys.Enter) || AskMyAvatarGame.ButtonWasJustPressed(Buttons.A))
			{
				// Flushing stops the same Enter/A press from being read again by whatever screen
				// takes over.
				AskMyAvatarGame.FlushKeyboardAndController();

				if (mCurrentPauseMenuLineSelected == 0)
				{
					AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

					Toggle( game_time );
				}
				else if (mCurrentPauseMenuLineSelected == 1)
				{
					AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

					AskMyAvatarGame.AskIfUserWantsToStartOver();
				}
				else if (mCurrentPauseMenuLineSelected == 2)
				{
					AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

					// when we go back to the press start screen, make sure to reset all our question stuff
					AskMyAvatarGame.mGameTransitioners.TransitionFromGameToPressStartScreen( game_time );


					// if we have an avatar dialog up, we need to disable it...
					if ( AskMyAvatarGame.IsAvatarDialogEnabled() )
					{
						AskMyAvatarGame.DisableAvatarDialog();
					}
					// off stats
					if ( AskMyAvatarGame.IsStatsDialogEnabled() )
					{
						AskMyAvatarGame.DisableStatsDialog();
					}

					AskMyAvatarGame.mPlayField.ShowObjectThatWeHidDuringQuestion();

					AskMyAvatarGame.DisableWeather();

					// in case the avatars mysteriously didn't load (due to them being shared between different players during
					// the storage device selection)
					if (AskMyAvatarGame.mAvatarManager.mAvatarLoader.mAvatarLoadingState != AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE)
					{
						AskMyAvatarGame.mAvatarsNeedToBeLoaded = true;
					}

					// this has to come last otherwise my visibility setting will clobber the ShowOBject() above...
					Toggle( game_time );
				}
				else if (mCurrentPauseMenuLineSelected == mBuyGameMenuOptionIndex
						&& AskMyAvatarGame.IsTrialMode()
						&& AskMyAvatarGame.CanUserBuyGame())
				{
					AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

					mCurrentPauseMenuLineSelected = 0;
					AskMyAvatarGame.BuyGame();
				}
			}
			else if (AskMyAvatar.AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo())
			{
				// Both shoulders have to be newly pressed in the same frame to open the
				// scoreboards.
				if (AskMyAvatarGame.KeyWasJustPressed(Keys.Tab) || (AskMyAvatarGame.ButtonWasJustPressed( Buttons.LeftShoulder ) 
					&& AskMyAvatarGame.ButtonWasJustPressed( Buttons.RightShoulder )))
				{
					AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());

					mDEBUG_ScoreboardsEnabled = true;

					// make sure we start from the first mode
					AskMyAvatarGame.mMainMenu.mScoreboards.Reset();
				}
			}
		}
   }
}
