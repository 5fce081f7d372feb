/*
 * Draws the text overlay layer of the screen: a centred online-status message, and a block of
 * server and sync details for two specific gamer tags. It also draws question counts and
 * avatar-loading progress when the game allows detailed online info, and memory statistics when
 * debug info is on. Initialize stores the game and playfield, and LoadContent or
 * VideoResolutionChanged then pick fonts and the top HUD position from the current resolution.
 * DrawText does all the drawing and reads its state from the game object on every call, so it
 * assumes Initialize ran first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AskMyAvatar
{
 public class HUD
  {
  /// <summary>
  /// Fractions of screen size for the top HUD anchor; at 0.0 the anchor resolves to pixel 0 at any
  /// resolution.
  /// </summary>
  const float HUD_POSITION_X = 0.0f;
  const float HUD_POSITION_Y = 0.0f;

  /// <summary>
  /// Pixel offsets for the memory readout: X from the left edge, Y measured upward from the bottom
  /// edge.
  /// </summary>
  const int MEM_POS_X	= 30;
  const int MEM_POS_Y	= 150;

  /// <summary>
  /// Position as a fraction of screen size; at 1280x720 this gives pixel (921, 597) after
  /// truncation.
  /// </summary>
  float	QUESTION_MESSAGE_POS_X	= 0.72f;
  float	QUESTION_MESSAGE_POS_Y	= 0.83f;

  /// <summary>
  /// Anchor for the centred online message; X is the centre of the text, not its left edge.
  /// </summary>
  float	ONLINE_MESSAGE_POS_X	=	0.5f;
  float	ONLINE_MESSAGE_POS_Y	=	0.9f;
  
  float	ONLINE_DEBUG_MESSAGE_POS_X	= 0.02f;
  float	ONLINE_DEBUG_MESSAGE_POS_Y	= 0.83f;
  
  AskMyAvatarGame	askmyavatar_game;
  PlayField				mPlayField;
  SpriteFont			mFontToUse_1;
  SpriteFont			mFontToUse_2;

  int								mTopHUD_PositionY;
  int								mTopHUD_PositionX;

  /// <summary>
  /// Public flag that Game_StartNew clears.
  /// </summary>
  public bool					mPulseMenuHUDbutton;


  public AskMyAvatarGame AskMyAvatarGame
		{
		get { return askmyavatar_game; }
		set { askmyavatar_game = value; }
		}
    

    /// <summary>
    /// Only stores references and calls the empty Init; fonts and positions are set later by
    /// LoadContent.
    /// </summary>
    public void	Initialize( AskMyAvatarGame askmyavatar, PlayField	playfield )
		{
		this.AskMyAvatarGame = askmyavatar;

		mPlayField				= playfield;

		Init();
		}
	//--------------------------------------------
	void	SetVarsBasedOnResolution()
		{
		// Each font defaults to the smaller size and is replaced by a larger one when the game
		// asks for hi-def text assets.
		mFontToUse_1 = AskMyAvatarGame.mcFont_18;

		if ( AskMyAvatarGame.ShouldUseHiDefAssets_ForText() )
			{
			mFontToUse_1 = AskMyAvatarGame.mcFont_24;
			}

		mFontToUse_2	=	AskMyAvatarGame.mcFont_24;

		if ( AskMyAvatarGame.ShouldUseHiDefAssets_ForText() )
			{
			mFontToUse_2	=	AskMyAvatarGame.mcFont_36;
			}

		// Base plus screen size times the same fraction; with both constants at 0.0, 1280x720
		// yields (0, 0).
		mTopHUD_PositionX = (int)(HUD_POSITION_X + (AskMyAvatarGame.gScreenSize_Width * HUD_POSITION_X) );
		mTopHUD_PositionY	= (int)(HUD_POSITION_Y + (AskMyAvatarGame.gScreenSize_Height * HUD_POSITION_Y) );
		}
	//---------------------------------------------
	private void Init()
		{      
		}
	//----------------------------------------------
    public void LoadContent()
      {
	  LoadContentBasedOnResolution();
	
      }
	//----------------------------------------------
	private void	LoadContentBasedOnResolution()
		{
		SetVarsBasedOnResolution();
		}
	//---------------------------------------------
	public void	VideoResolutionChanged( bool is_swapping_hi_low_res_textures )
		{
		LoadContentBasedOnResolution();
		}
	//-----------------------------------------------
	public void UnloadContent()
        {
        
        }
	//-----------------------------------------------

	public void DrawText(  SpriteBatch sprite_batch )
		{
		// The online message is drawn first, then question info, then memory stats, and the
		// avatar-loading text last so it sits on top.
		DisplaySignedInInfo_InMenus( sprite_batch );
		
			DisplayDebugQuestionsInfo( sprite_batch );
			
		DrawDebugInfo( sprite_batch );
			
		
		
		// Loading progress shows only while avatars are still loading and the player may see
		// detailed online info.
		if ( AskMyAvatarGame.mAvatarManager.mAvatarLoader.mAvatarsHaveBeenLoaded == false
			&& AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo() )
			{
			string	avatar_loading1_text;
			float		screen_y_to_use;
			float		screen_x_to_use;
			Vector2 measured_text_size;
			Vector2	screen_position;
			Color	color_to_use;
			
			avatar_loading1_text =	"AVATARS LOADING:\n"
												 + "Avatars = " + AskMyAvatarGame.mAvatarManager.mAvatars.Count;
			// An empty friend name is treated as loading a random avatar, so only the avatar count
			// and that label are shown.
			if (AskMyAvatarGame.mAvatarManager.mAvatarLoader.mCurrentFriendsName != "" )
				{
				avatar_loading1_text +=	", mCurrentFriendIndex = " + AskMyAvatarGame.mAvatarManager.mAvatarLoader.mCurrentFriendIndex
															+ ", mCurrentFriendsName = " + AskMyAvatarGame.mAvatarManager.mAvatarLoader.mCurrentFriendsName
															+ "\n"
															+ AskMyAvatarGame.mAvatarManager.mAvatarLoader.mAvatarLoadingState;
				}
			else
				{
				avatar_loading1_text +=	"\nRandom Avatar" ;
				}

			// Text is centred horizontally at 70% of screen height; a 300-pixel-wide string on a
			// 1280 screen starts at X 640 - 150 = 490.
			screen_y_to_use =	AskMyAvatarGame.gScreenSize_Height * 0.7f;
			screen_x_to_use =	AskMyAvatarGame.gScreenSize_Width / 2f;
			measured_text_size = AskMyAvatarGame.mcFont_12.MeasureString( avatar_loading1_text );
			screen_position	= new	Vector2( screen_x_to_use, screen_y_to_use );
			screen_position.X -= measured_text_size.X / 2;

			color_to_use		= Color.White;
			// Alpha follows the front-end selector transparency, so this text fades together with
			// the menu selector.
			color_to_use.A	= (byte)AskMyAvatarGame.Get_mFESelectorTransparency();

	AskMyAvatarGame.DrawStringWithShadow( sprite_batch, AskMyAvatarGame.mcFont_12, avatar_loading1_text, screen_position, color_to_use );
			}
		}
	//---------------------------------------------------

	void	DisplayDebugQuestionsInfo( SpriteBatch	sprite_batch )
		{
		// Question debug text is hidden unless the game allows detailed online info.
		if ( AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo() == false )
			{
			return;
			}
		
		string text_to_display;
		int screen_x_to_use;
		int screen_y_to_use;
		Vector2	screen_position;

		text_to_display =	"\nMax Questions: " + AskMyAvatarGame.mPlayField.mQuestionManager.mQuestions.Count.ToString();

		text_to_display +=	"\nAvailable Questions: " + AskMyAvatarGame.mPlayField.mQuestionManager.mQuestionsAvailable.Count.ToString();

		if ( AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToAvatar() )
			{
			int avatar_index;
			int question_index;

			avatar_index = AskMyAvatarGame.mAvatarDialog.mAvatarIndex;
			// Relies on the dialog's avatar index being valid for mAvatars; an out-of-range index
			// throws during drawing.
			question_index = AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index].mQuestionIndex;
			text_to_display += "\nCurrent Question: " + question_index.ToString();
			}
		
		// Unlike the centred messages, this block is left-aligned at its anchor.
		screen_x_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Width * QUESTION_MESSAGE_POS_X);
		screen_y_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Height * QUESTION_MESSAGE_POS_Y);
		screen_position	= new	Vector2( screen_x_to_use, screen_y_to_use );

		AskMyAvatarGame.DrawStringWithShadow( sprite_batch, AskMyAvatarGame.mcFont_12, text_to_display, screen_position, Color.Gray );
		}
	//---------------------------------------------------
	void	DisplaySignedInInfo_InMenus( SpriteBatch	sprite_batch )
		{
		string	message_to_display;
		int			screen_x_to_use;
		int			screen_y_to_use;
		Vector2	x_y_for_string;

		message_to_display = AskMyAvatarGame.GetOnlineSystemMessage();
		screen_x_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Width * ONLINE_MESSAGE_POS_X);
		screen_y_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Height * ONLINE_MESSAGE_POS_Y);

		if ( message_to_display != "" && message_to_display[0] == '\n' )
			{
			message_to_display.Insert( 0, "" );
			}

			{
			// Draw string centered about X.			
			Color	color_to_use;
			Vector2 measure_string;

			color_to_use			= Color.White;
			// Same fade alpha as the avatar-loading text.
			color_to_use.A		= (byte)AskMyAvatarGame.Get_mFESelectorTransparency();

			measure_string		= AskMyAvatarGame.mcFont_12.MeasureString( message_to_display );		
			// Half the measured width is subtracted so the string centres on the anchor; a
			// 200-pixel message at X 640 starts at 540.
			screen_x_to_use		-= (int)measure_string.X / 2;

			x_y_for_string		= new Vector2( screen_x_to_use, screen_y_to_use );

			AskMyAvatarGame.DrawStringWithShadow( sprite_batch, AskMyAvatarGame.mcFont_12, message_to_display, x_y_for_string, color_to_use );
			}
		
		// The extra server and sync details are drawn only for these two gamer tags, compared by
		// exact string match.
		if ( ( AskMyAvatarGame.GetSignedInGamerTag() == "DevTester01"
					  || AskMyAvatarGame.GetSignedInGamerTag() == "HostAccount01" )
         )
			{
			// Reuses the position variables, so this block is placed independently of the centred
			// message above.
			screen_x_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Width * ONLINE_DEBUG_MESSAGE_POS_X);
			screen_y_to_use	=	(int)(AskMyAvatarGame.gScreenSize_Height * ONLINE_DEBUG_MESSAGE_POS_Y);

			message_to_display = "";
			
			string	sync_manager_to_display;

			sync_manager_to_display =	AskMyAvatarGame.IsSyncManagerEnabled() ? "Enabled" : "Disabled";
			message_to_display += "\nSync Manager: " + sync_manager_to_display;

			string	connected_to;
			connected_to =	AskMyAvatarGame.GetServerName();
			message_to_display += "\nConnected To: " + connected_to;

			string detail_message;
			detail_message	= AskMyAvatarGame.GetOnlineSystemMessage_Detailed();

		  if ( detail_message !="" && detail_message[0] == '\n' )
        detail_message.Insert( 0, "" );

			message_to_display	+=	"\n" + detail_message;

			x_y_for_string		= new Vector2( screen_x_to_use, screen_y_to_use );

			AskMyAvatarGame.DrawStringWithShadow( sprite_batch, AskMyAvatarGame.mcFont_12, message_to_display, x_y_for_string, Color.Gray );
			}
		} // End of DisplaySignedInInfo_InMenus()  ------
	//---------------------------------------------------
	void	DrawDebugInfo( SpriteBatch	sprite_batch )
		{
		Vector2 scores_xy;

		if ( AskMyAvatarGame.IsShowDebugInfo() == false )
			{
			return;
			}

		// The first line sits MEM_POS_Y pixels above the bottom; at height 720 it is drawn at Y
		// 570 and the second line at Y 590.
		scores_xy	= new Vector2( MEM_POS_X, AskMyAvatarGame.gScreenSize_Height - MEM_POS_Y );

		// Refreshes the average-garbage figure before it is read for the second line.
		AskMyAvatarGame.GarbageCollectionStatsUpdate();

		// GetTotalMemory(false) returns bytes without forcing a collection, and dividing by 1024
		// gives KB to one decimal place.
		AskMyAvatarGame.mcSpriteBatch.DrawString( AskMyAvatarGame.mcFont_12
																, "GC KB Allocated: " + ( GC.GetTotalMemory(false) / 1024f ).ToString("0.0",System.Globalization.CultureInfo.CurrentCulture)
																, scores_xy, Color.Yellow );
		scores_xy.Y+=20;

		AskMyAvatarGame.mcSpriteBatch.DrawString( AskMyAvatarGame.mcFont_12
																, "Avg Garbage Per Update (KB): " + AskMyAvatarGame._garbageAverageCreatedPerUpdateInKB.ToString("0.000",System.Globalization.CultureInfo.CurrentCulture)
																, scores_xy, Color.Yellow );
		} // End of DrawDebugInfo()
	//---------------------------------------------------
	public void	Game_StartNew( GameTime	game_time )
      {
	  // Shared setup runs first, then only a new game clears the menu-button pulse; resuming
	  // leaves it unchanged.
	  Game_StartNewOrResume( game_time );

	  mPulseMenuHUDbutton = false;
      }
	//---------------------------------------------------
	public void	Game_Resume( GameTime	game_time	)
      {
	  Game_StartNewOrResume( game_time	);
      }
	//---------------------------------------------------
	public void Game_StartNewOrResume( GameTime game_time	)
      {
      }

  } // End of Class.
  } // End of NameSpace.
