/*
 * Runs the game's top-level loop as a state machine. LoadContent puts it on the splash screen.
 * Each Update reads input first, then runs the handler for the current state. Draw renders that
 * state's text inside one sprite batch and puts the fade overlay last. Input is kept as a current
 * and previous pair of keyboard and pad states, so "just pressed" checks and the flush that hides
 * a press from the next screen share one source. The remaining helpers give the other parts of the
 * game access to managers, input, resolution scaling, sign-in and debug tools.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// The game: creates every part, joins them and runs the screens (splash, press start, main
    /// menu, loading, game). Screens change behind a fade to black through GameTransitioners.
    /// The scene, audio, dialogs and scores members stand in the other AskMyAvatarGame_*.cs files.
    /// </summary>
    public partial class AskMyAvatarGame : Game
    {
        /// <summary>
        /// Game states. mGameState starts as GAMESTATE_INVALID, which Update and Draw treat as
        /// nothing to do until LoadContent moves it to the splash. Count equals the number of
        /// values before it, here 6.
        /// </summary>
        public enum Actions
        {
            GAMESTATE_INVALID,
            GAMESTATE_SPLASH_SCREEN,
            GAMESTATE_PRESS_START_SCREEN,
            GAMESTATE_MAIN_MENU,
            GAMESTATE_LOADING_SCREEN,
            GAMESTATE_GAME,

            Count,
        };

        /////////////////////////////////////////////////////////////////
        //
        // The screen the high-resolution textures were drawn for; smaller screens scale them down.
        private const float HIGH_RES_TEXTURE_SCREEN_WIDTH = 1920.0f;
        private const float HIGH_RES_TEXTURE_SCREEN_HEIGHT = 1080.0f;
        /// <summary>
        /// Minimum time the splash stays up. It counts down while the global assets load, and the
        /// splash only ends once both the time has run out and the loading is done.
        /// </summary>
        private const float SPLASH_SCREEN_SECONDS = 2.0f;
        /// <summary>
        /// Passed to the fade system by DoFadeToBlack for every fade it starts.
        /// </summary>
        private const float FADE_SPEED = 350.0f;
        /// <summary>
        /// One threshold serves two checks: the stick's length in UpdateInput, and its push along
        /// one direction in the menu and just-pushed checks. It is half of the stick's full travel.
        /// </summary>
        private const float LEFT_STICK_DEAD_ZONE = 0.5f;
        /// <summary>
        /// After a stick push counts as a menu step, a held stick waits this long before the next
        /// step. At 60 updates a second that is 15 updates.
        /// </summary>
        private const float LEFT_STICK_REPEAT_SECONDS = 0.25f;
        /// <summary>
        /// Radians per second fed to the sine in UpdateFESelector, so one full pulse takes about
        /// 2.1 seconds (2π / 3).
        /// </summary>
        private const float FE_SELECTOR_PULSE_SPEED = 3.0f;
        /// <summary>
        /// Read from the Content folder on the first ContainsVulgarWord call, one word per line.
        /// </summary>
        private const string VULGAR_WORDS_FILE = "vulgar_words.txt";
        // Gamertags that see the detailed online information, as HUD shows it.
        private static readonly string[] DETAILED_ONLINE_INFO_GAMERTAGS = { "DevTester01", "HostAccount01" };
        //
        public static int gScreenSize_Width = 1280;
        public static int gScreenSize_Height = 720;
        /// <summary>
        /// Half of the default width; DrawCenteredText centres its text around this x.
        /// </summary>
        public static int SCREEN_WIDTH_CENTER = 640;
        // The hot square and snowball meshes stand WORLD_SCALE_MULTIPLIER times larger than the world.
        public static Matrix msWorldMatrix = Matrix.CreateScale(1.0f / Globals.WORLD_SCALE_MULTIPLIER);
        /// <summary>
        /// Set by Determine_IsPlayerAllowedToSeeDetailedOnlineInfo and read through the static
        /// getter.
        /// </summary>
        private static bool msIsPlayerAllowedToSeeDetailedOnlineInfo = false;
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public GraphicsDeviceManager mGraphics;
        public SpriteBatch mcSpriteBatch;
        public SpriteFont mcFont_12;
        public SpriteFont mcFont_18;
        public SpriteFont mcFont_24;
        public SpriteFont mcFont_36;
        public ContentManager mContentRepository;
        public GamerServicesComponent mGamerServices;
        //
        public OnlineManager mOnlineManager;
        public AvatarManagerXbox mAvatarManager;
        public PlayField mPlayField;
        public PauseMenu mPauseMenu;
        public HUD mHUD;
        public DebugMenu mDebugMenu;
        public FadeToBlackSystem mFadeToBlackSystem;
        public MainMenu mMainMenu;
        public GameTransitioners mGameTransitioners;
        public SkyboxManager mSkyboxManager;
        public WeatherManager mWeatherManager;
        //
        public int mCurrentUpdateFrame;
        public GameTime mLastGameTime = new GameTime();
        public bool mGameIsExiting;
        public bool mUserIsEnteringGameWithKeyboard;
        /// <summary>
        /// Not set in this code, only tested. The press start screen waits for it before moving to
        /// the main menu.
        /// </summary>
        public bool mScoresAlreadyLoadedAtPressStartScreen;
        public bool mAvatarsNeedToBeLoaded;
        public bool mPressStartPressed;
        public bool mPressStartSignedIn;
        /// <summary>
        /// Running average kept by GarbageCollectionStatsUpdate, in KB per sample.
        /// </summary>
        public float _garbageAverageCreatedPerUpdateInKB;
        //
        private Actions mGameState = Actions.GAMESTATE_INVALID;
        /// <summary>
        /// Chooses which pad UpdateInput reads. PressStartActivated sets it to whoever pressed
        /// first.
        /// </summary>
        private PlayerIndex mPlayerIndex = PlayerIndex.One;
        private bool mGlobalAssetsLoaded;
        /// <summary>
        /// While true, AreGlobalAssetsLoaded reports false even after the global load has finished.
        /// </summary>
        private bool mLoadingInBackground;
        /// <summary>
        /// Shown under the title on the splash and loading screens; LoadGlobalAssets clears it.
        /// </summary>
        private string mWhatsBeingLoaded = "";
        private TimeSpan mSplashTimer;
        /// <summary>
        /// Current and previous reads, paired so that the just-pressed checks compare the two. Only
        /// the active player's pad is kept.
        /// </summary>
        private KeyboardState mKeyboardState, mKeyboardState_Previous;
        private GamePadState mGamePadState, mGamePadState_Previous;
        /// <summary>
        /// Seconds left before a held stick may step a menu again; zero means the next push counts
        /// at once.
        /// </summary>
        private float mLeftStickRepeatTimer;
        /// <summary>
        /// Whether the Guide was open on the previous update, so the update after it closes can
        /// flush input.
        /// </summary>
        private bool mGuideWasVisible;
        /// <summary>
        /// Alpha from 0 to 255 shared by the menu selector and the PRESS START text. It starts at
        /// full.
        /// </summary>
        private float mFESelectorTransparency = 255.0f;
        private float mFESelectorTime;
        private bool mShowFrameRate;
        private int mFrameCounter, mFrameRate;
        /// <summary>
        /// Time gathered towards the next one-second frame-rate sample.
        /// </summary>
        private TimeSpan mFrameRateTimer;
        /// <summary>
        /// Memory baseline that GarbageCollectionStatsUpdate measures growth against.
        /// </summary>
        private long mLastTotalMemory;
        private int mGarbageSamples;
        /// <summary>
        /// Null until the first ContainsVulgarWord call loads the list.
        /// </summary>
        private List<string> mVulgarWords;
        /// <summary>
        /// Debug line ends in world units, drawn only while debug info is on.
        /// </summary>
        private Vector3 mDebugLineFrom, mDebugLineTo;
        private Color mDebugLineColor;
        //
        /////////////////////////////////////////////////////////////////

        public AskMyAvatarGame()
        {
            mGraphics = new GraphicsDeviceManager(this);
            // The preferred back buffer size comes from the static fields, so the resolution
            // helpers scale against the size actually requested.
            mGraphics.PreferredBackBufferWidth = gScreenSize_Width;
            mGraphics.PreferredBackBufferHeight = gScreenSize_Height;
            Content.RootDirectory = "Content";
            Window.Title = "Ask My Avatar (Winter)";
            //
            mGamerServices = new GamerServicesComponent(this);
            // Adding the component is what lets the Guide, sign-in and gamer profile calls used in
            // this class work. As a game component it is updated by base.Update.
            Components.Add(mGamerServices);
        }

        /////////////////////////////////////////////////////////////////
        //
        protected override void Initialize()
        {
            // A second name for the game's one content manager; every load below and UnloadContent
            // go through it.
            mContentRepository = Content;
            //
            Initialize_Scene();
            Initialize_AudioAndParticles();
            Initialize_Dialogs();
            //
            mFadeToBlackSystem = new FadeToBlackSystem();
            mFadeToBlackSystem.Initialize(this);
            mGameTransitioners = new GameTransitioners();
            mGameTransitioners.Initialize(this);
            mOnlineManager = new OnlineManager();
            mOnlineManager.Initialize(this);
            mAvatarManager = new AvatarManagerXbox();
            mAvatarManager.Initialize(this);
            // The play field is joined to the game now and initialized once the park has loaded,
            // because it needs the player collider the park creates.
            mPlayField = new PlayField();
            mPlayField.AskMyAvatarGame = this;
            mPauseMenu = new PauseMenu();
            mPauseMenu.Initialize(this);
            mHUD = new HUD();
            mHUD.Initialize(this, mPlayField);
            mDebugMenu = new DebugMenu();
            mDebugMenu.Initialize(this);
            mMainMenu = new MainMenu();
            mMainMenu.Initialize(this);
            mSkyboxManager = new SkyboxManager();
            mSkyboxManager.Initialize(this);
            mWeatherManager = new WeatherManager();
            mWeatherManager.Initialize(this);
            // In XNA, base.Initialize calls LoadContent. Keeping it last means every part exists
            // before any of them loads content.
            Initialize_Scores();
            //
            base.Initialize();
        } // end function Initialize()
        //
        protected override void LoadContent()
        {
            mcSpriteBatch = new SpriteBatch(GraphicsDevice);
            mcFont_12 = mContentRepository.Load<SpriteFont>("Fonts/Font12");
            mcFont_18 = mContentRepository.Load<SpriteFont>("Fonts/Font18");
            mcFont_24 = mContentRepository.Load<SpriteFont>("Fonts/Font24");
            mcFont_36 = mContentRepository.Load<SpriteFont>("Fonts/Font36");
            // Prepared once on the device here, before any debug line or box can be drawn.
            DebugLines.Init(GraphicsDevice);
            //
            mFadeToBlackSystem.LoadContent();
            LoadContent_Dialogs();
            LoadContent_Audio();
            mPauseMenu.LoadContent();
            mHUD.LoadContent();
            mDebugMenu.LoadContent();
            mMainMenu.LoadContent();
            mSkyboxManager.LoadContent();
            mWeatherManager.LoadContent();
            mOnlineManager.LoadContent();
            //
            mGameState = Actions.GAMESTATE_SPLASH_SCREEN;
            mSplashTimer = TimeSpan.FromSeconds(SPLASH_SCREEN_SECONDS);
        } // end function LoadContent()

        /// <summary>
        /// Loads what every screen after the splash needs: the avatar animations, the park and the
        /// play field. Runs once, from the splash screen's update.
        /// </summary>
        public void LoadGlobalAssets(GameTime game_time)
        {
            // Both avatar content sets load before the play field and park, which come after them
            // in this method.
            mAvatarManager.LoadContent_Global();
            mAvatarManager.LoadContent_InGame();
            //
            // The park links its objects into the play field's parts, so the play field comes
            // first, on the player collider the scene starts with.
            mPlayField.Initialize(this, mSceneInterface, "", msWorldMatrix);
            mEnvironmentManager.mEnvironment_1.LoadEnvironment_1(this, game_time);
            // Runs after the park load, which is the last thing loaded before it.
            Initialize_AvatarDialog();
            //
            mGlobalAssetsLoaded = true;
            mWhatsBeingLoaded = "";
        } // end function LoadGlobalAssets(GameTime game_time)
        //
        protected override void UnloadContent()
        {
            // Parts unload first, then the scene, then the content manager. ContentManager.Unload
            // disposes every asset it loaded, so the parts no longer touch any of them.
            mPauseMenu.UnloadContent();
            mHUD.UnloadContent();
            mDebugMenu.UnloadContent();
            mWeatherManager.UnloadContent();
            mSkyboxManager.UnloadContent();
            mOnlineManager.UnloadContent();
            Unload_Scene();
            mContentRepository.Unload();
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        protected override void Update(GameTime game_time)
        {
            // Kept so code that gets no GameTime parameter can still read the latest one.
            mLastGameTime = game_time;
            mCurrentUpdateFrame++;
            // Input is read first, so every handler this update sees the same fresh states and the
            // same previous states.
            UpdateInput(game_time);
            UpdateFESelector(game_time);
            UpdateFrameRate(game_time);
            //
            // A keyboard prompt of the Guide takes every key until it closes.
            if (Guide.IsVisible == false)
            {
                // Checked before the state handler, so the flush after a toggle hides the toggling
                // press from the screen underneath.
                UpdateDebugMenuToggle();
                mDebugMenu.Update(game_time);
                //
                switch (mGameState)
                {
                    case Actions.GAMESTATE_SPLASH_SCREEN: UpdateSplashScreen(game_time); break;
                    case Actions.GAMESTATE_PRESS_START_SCREEN: UpdatePressStartScreen(game_time); break;
                    case Actions.GAMESTATE_MAIN_MENU: mMainMenu.Update(game_time); break;
                    case Actions.GAMESTATE_LOADING_SCREEN: UpdateLoadingScreen(game_time); break;
                    case Actions.GAMESTATE_GAME: UpdateGame(game_time); break;
                    default: break;
                }
            }
            //
            mOnlineManager.Update(game_time);
            mAvatarManager.Update(game_time);
            Update_Dialogs(game_time);
            Update_Audio();
            // The fade system updates last, after any handler above may have started a fade this
            // update.
            mFadeToBlackSystem.Update(game_time);
            //
            base.Update(game_time);
        } // end function Update(GameTime game_time)
        //
        private void UpdateSplashScreen(GameTime game_time)
        {
            // The splash is drawn once before the loading starts, so it shows while loading.
            if (mGlobalAssetsLoaded == false && mCurrentUpdateFrame > 1)
            {
                LoadGlobalAssets(game_time);
            }
            //
            mSplashTimer -= game_time.ElapsedGameTime;
            // The timer counts down during loading as well. The screen moves on only when all
            // three hold: assets loaded, two seconds passed, and no fade running. Because the
            // check repeats every update, the fade condition is what holds the request back while
            // a fade runs.
            if (mGlobalAssetsLoaded && mSplashTimer <= TimeSpan.Zero && IsFadeToBlackSystemActive() == false)
            {
                mGameTransitioners.TransitionFromSplashScreenToPressStartScreen(game_time);
            }
        }
        //
        private void UpdatePressStartScreen(GameTime game_time)
        {
            // Presses made during a fade are ignored, so they cannot choose a player before the
            // screen is fully shown.
            if (IsFadeToBlackSystemActive())
                return;
            //
            if (mPressStartPressed == false)
            {
                // Whoever presses Start (or Enter) first is the player.
                if (KeyWasJustPressed(Keys.Enter))
                {
                    // Enter is checked before the pads and marks the press as handled, so on the
                    // same update the keyboard wins and the pad loop does not run.
                    PressStartActivated(PlayerIndex.One, true);
                }
                // Pads are read directly, because mGamePadState follows only the chosen player.
                // They are checked from One to Four and the loop stops at the first one holding
                // Start, so the lower index wins a tie. IsButtonDown means a Start that is already
                // held counts too.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four && mPressStartPressed == false; index++)
                {
                    if (GamePad.GetState(index).IsButtonDown(Buttons.Start))
                    {
                        PressStartActivated(index, false);
                    }
                }
                // Returning here leaves sign-in handling to the following updates.
                return;
            }
            //
            // Once signed in, the player's avatar loads; with the player's scores loaded too the
            // main menu follows.
            if (mOnlineManager.mSignInRequired == false && mPressStartSignedIn == false)
            {
                // The flag makes this block run once per visit to the screen, as soon as the
                // online manager no longer requires a sign-in.
                mPressStartSignedIn = true;
                mAvatarManager.mAvatarLoader.ResetAndLoadContent();
                mAvatarManager.PressStartActivated();
                mPlayField.PressStartActivated();
            }
            if (mPressStartSignedIn && mScoresAlreadyLoadedAtPressStartScreen)
            {
                // Requested every update while both flags hold; the flags set above stay true, so
                // the condition keeps holding.
                mGameTransitioners.TransitionFromPressStartScreenToMainMenu(game_time);
            }
        } // end function UpdatePressStartScreen(GameTime game_time)
        //
        private void PressStartActivated(PlayerIndex player_index, bool with_keyboard)
        {
            mPressStartPressed = true;
            // Set before the flush, so from the next UpdateInput on only this player's pad is
            // read.
            mPlayerIndex = player_index;
            mUserIsEnteringGameWithKeyboard = with_keyboard;
            // Without this, the same Start or Enter press would read as just pressed on the screen
            // that follows.
            FlushKeyboardAndController();
            //
            mOnlineManager.PressStartActivated();
        }
        //
        private void UpdateLoadingScreen(GameTime game_time)
        {
            if (IsFadeToBlackSystemActive())
                return;
            //
            // Does nothing when the park is already loaded.
            mEnvironmentManager.mEnvironment_1.LoadEnvironment_1(this, game_time);
            // Called in the same update as the park load, straight after it returns.
            mGameTransitioners.TransitionFromMainMenuToGame(game_time);
        }
        //
        private void UpdateGame(GameTime game_time)
        {
            // The scene updates every game update, even while the pause or debug menu is open.
            Update_Scene(game_time);
            //
            if (IsFadingToBlack() == false && IsDebugMenuActive() == false
                && IsConfirmationDialogEnabled() == false && IsMessageDialogEnabled() == false
                && (KeyWasJustPressed(Keys.Escape) || (mPauseMenu.IsEnabled() == false && ButtonWasJustPressed(Buttons.Start))))
            {
                // Escape toggles the pause menu both ways, while Start only opens it because of
                // the IsEnabled check above. Returning skips the pause menu and play field updates
                // on the toggling update.
                mPauseMenu.Toggle(game_time);
                FlushKeyboardAndController();
                return;
            }
            //
            mPauseMenu.Update(game_time);
            // The play field takes input and moves only with both menus closed. Weather and
            // particles below keep running while paused.
            if (mPauseMenu.IsEnabled() == false && IsDebugMenuActive() == false)
            {
                mPlayField.ProcessInput(game_time);
                mPlayField.Update(game_time);
            }
            mWeatherManager.Update(game_time);
            Update_Particles(game_time);
        } // end function UpdateGame(GameTime game_time)
        //
        private void UpdateDebugMenuToggle()
        {
            // F1, or both sticks clicked together on a pad.
            if (KeyWasJustPressed(Keys.F1)
                || (ButtonWasJustPressed(Buttons.LeftStick) && mGamePadState.IsButtonDown(Buttons.RightStick)))
            {
                // The right stick must already be down when the left stick goes down, or both must
                // go down on the same update. Holding the left stick and then clicking the right
                // one does not toggle.
                mDebugMenu.Toggle();
                FlushKeyboardAndController();
            }
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        protected override void Draw(GameTime game_time)
        {
            // The game screen clears to a sky colour behind the skybox; every other screen clears
            // to black.
            GraphicsDevice.Clear(mGameState == Actions.GAMESTATE_GAME ? Color.LightSteelBlue : Color.Black);
            //
            if (mGameState == Actions.GAMESTATE_GAME)
            {
                // The sky is drawn before the sprite batch begins, so all text lands on top of it.
                mSkyboxManager.RenderSky(GetSceneState(), mGraphics);
            }
            //
            mcSpriteBatch.Begin();
            // One Begin/End pair covers every screen and overlay. Anything drawn later in this
            // block appears above what came before.
            switch (mGameState)
            {
                case Actions.GAMESTATE_SPLASH_SCREEN:
                    // Title at 0.4 of the height, which is y = 288 at 720.
                    DrawCenteredText(mcFont_36, "Ask My Avatar (Winter)", 0.4f, Color.White);
                    DrawCenteredText(mcFont_18, mWhatsBeingLoaded, 0.6f, Color.LightGray);
                    break;
                case Actions.GAMESTATE_PRESS_START_SCREEN:
                    DrawCenteredText(mcFont_36, "Ask My Avatar (Winter)", 0.3f, Color.White);
                    // The alpha follows the pulse from UpdateFESelector, so PRESS START fades in
                    // and out.
                    DrawCenteredText(mcFont_24, "PRESS START", 0.6f, new Color(255, 255, 255, (int)Get_mFESelectorTransparency()));
                    break;
                case Actions.GAMESTATE_MAIN_MENU:
                    mMainMenu.DrawText(mcSpriteBatch);
                    break;
                case Actions.GAMESTATE_LOADING_SCREEN:
                    DrawCenteredText(mcFont_24, "Loading...", 0.5f, Color.White);
                    DrawCenteredText(mcFont_18, mWhatsBeingLoaded, 0.6f, Color.LightGray);
                    break;
                case Actions.GAMESTATE_GAME:
                    mAvatarManager.DrawText(mcSpriteBatch);
                    mPlayField.DrawText(mcSpriteBatch);
                    // Both return or draw nothing useful unless the debug options ask for them.
                    DrawDebugLine(mcSpriteBatch);
                    DrawCollisionBoxes(mcSpriteBatch);
                    if (mDebugMenu.mDebugOption_DisableHUD == false)
                    {
                        mHUD.DrawText(mcSpriteBatch);
                    }
                    // The pause menu is drawn last among the game's text, so it sits over the HUD
                    // and the avatar text.
                    mPauseMenu.DrawText(mGraphics, mcSpriteBatch);
                    break;
                default:
                    break;
            }
            // Dialogs, the debug menu and online text come after any screen's own text, so they
            // show over every state.
            DrawText_Dialogs(mcSpriteBatch);
            mDebugMenu.DrawText(mGraphics, mcSpriteBatch);
            mOnlineManager.DrawText(mGraphics, mcSpriteBatch, mcFont_12);
            if (mShowFrameRate)
            {
                DrawStringWithShadow(mcSpriteBatch, mcFont_12, "FPS: " + mFrameRate, new Vector2(20, 20), Color.Yellow);
            }
            // The fade is drawn last inside the batch, so at full black it hides everything, the
            // FPS counter included.
            mFadeToBlackSystem.DrawText(mGraphics, mcSpriteBatch);
            mcSpriteBatch.End();
            //
            base.Draw(game_time);
        } // end function Draw(GameTime game_time)
        //
        private void DrawCenteredText(SpriteFont font, string text, float screen_y, Color color)
        {
            Vector2 size = font.MeasureString(text);
            // The text's left edge is half its width left of centre, and its top is a fraction of
            // the height. Text 200 wide at 0.6 lands at (540, 432) on 1280 x 720; the int casts
            // keep it on whole pixels.
            DrawStringWithShadow(mcSpriteBatch, font, text, new Vector2((int)(SCREEN_WIDTH_CENTER - size.X / 2), (int)(gScreenSize_Height * screen_y)), color);
        }
        //
        private void DrawDebugLine(SpriteBatch sprite_batch)
        {
            // A line whose two ends are equal counts as unset and is skipped.
            if (IsShowDebugInfo() == false || mDebugLineFrom == mDebugLineTo)
                return;
            //
            Viewport viewport = GetViewPort();
            // Ends are divided by WORLD_SCALE_MULTIPLIER to match the scaled world the camera
            // renders, then projected to screen pixels; only X and Y are used.
            Vector3 from = viewport.Project(mDebugLineFrom / Globals.WORLD_SCALE_MULTIPLIER, msProjectionMatrix, GetCameraView(), Matrix.Identity);
            Vector3 to = viewport.Project(mDebugLineTo / Globals.WORLD_SCALE_MULTIPLIER, msProjectionMatrix, GetCameraView(), Matrix.Identity);
            DebugLines.DrawLine(sprite_batch, mDebugLineColor, new Vector2(from.X, from.Y), new Vector2(to.X, to.Y));
        }
        //
        public void DrawStringWithShadow(SpriteBatch sprite_batch, SpriteFont font, string text, Vector2 position, Color color)
        {
            // The shadow takes the text's alpha, so a fading text fades its shadow with it.
            Color shadow = new Color(0, 0, 0, (int)color.A);
            // Drawn first, one pixel down and right, so the text covers all but its lower-right
            // edge.
            sprite_batch.DrawString(font, text, position + Vector2.One, shadow);
            sprite_batch.DrawString(font, text, position, color);
        }
        //
        public void DrawFESelector_MainMenu(SpriteBatch sprite_batch, int x, int y)
        {
            // Same pulsing alpha as PRESS START, drawn with the 24-point font.
            Color color = new Color(255, 255, 255, (int)Get_mFESelectorTransparency());
            DrawStringWithShadow(sprite_batch, mcFont_24, ">", new Vector2(x, y), color);
        }
        //
        public float Get_mFESelectorTransparency()
        {
            return mFESelectorTransparency;
        }
        //
        private void UpdateFESelector(GameTime game_time)
        {
            // Pulses between half and full opacity.
            mFESelectorTime += (float)game_time.ElapsedGameTime.TotalSeconds * FE_SELECTOR_PULSE_SPEED;
            // Because the sine runs from -1 to 1, the alpha stays between 127 and 255.
            mFESelectorTransparency = 191.0f + (64.0f * (float)Math.Sin(mFESelectorTime));
        }
        //
        public int CalculateWidthBasedOnResolution_ForHighResTextures(int width)
        {
            // Scales by the ratio of screen width to 1920. At 1280 wide, 300 becomes 200.
            return (int)(width * (gScreenSize_Width / HIGH_RES_TEXTURE_SCREEN_WIDTH));
        }
        //
        public int CalculateHeightBasedOnResolution_ForHighResTextures(int height)
        {
            // Scales by the ratio of screen height to 1080. At 720 high, 540 becomes 360.
            return (int)(height * (gScreenSize_Height / HIGH_RES_TEXTURE_SCREEN_HEIGHT));
        }
        //
        public float CalculateHorizontalScreenPositionBasedOnResolution(float x_at_1280)
        {
            // Positions laid out for a 1280-wide screen come back unchanged at 1280 and scale
            // linearly at other widths.
            return x_at_1280 * (gScreenSize_Width / 1280.0f);
        }
        //
        public bool ShouldUseHiDefAssets()
        {
            // True at the default 720 height.
            return gScreenSize_Height >= 720;
        }
        //
        public bool ShouldUseHiDefAssets_ForText()
        {
            return ShouldUseHiDefAssets();
        }
        //
        public void JustLoadObjectProperly(ref Texture2D texture, string asset_name)
        {
            texture = mContentRepository.Load<Texture2D>(asset_name);
        }
        //
        public Texture2D GetFadeToBlackTexture()
        {
            return mFadeToBlackSystem.mFadeToBlackTexture;
        }
        //
        public float GetFrameBasedTimer(GameTime game_time, float speed_per_frame)
        {
            // The speed is given per frame at 60 frames a second; slower frames move further.
            return speed_per_frame * (float)game_time.ElapsedGameTime.TotalSeconds * 60.0f;
        }
        //
        public void DisplayWhatsBeingLoaded(string text)
        {
            // Besides the on-screen text, each step is also written to the console.
            mWhatsBeingLoaded = text;
            Console.WriteLine("Loading: " + text);
        }
        //
        public void SetupBackgroundLoadingThread(GameTime game_time)
        {
            // Only sets the flag and the loading text. AreGlobalAssetsLoaded reports false until
            // StopBackgroundLoadingThread clears it.
            mLoadingInBackground = true;
            DisplayWhatsBeingLoaded("Load the Park");
        }
        //
        public void StopBackgroundLoadingThread()
        {
            mLoadingInBackground = false;
        }
        //
        public bool AreGlobalAssetsLoaded()
        {
            // Needs both the one-time global load and no background load in progress.
            return mGlobalAssetsLoaded && mLoadingInBackground == false;
        }
        //
        /// <summary>
        /// Takes out of the string what the fonts cannot draw, so DrawString never throws.
        /// </summary>
        public void RemoveUnsupportedCharsFromString(ref string text)
        {
            // A null string is left as null.
            if (text == null)
                return;
            //
            System.Text.StringBuilder supported = new System.Text.StringBuilder(text.Length);
            foreach (char c in text)
            {
                // Only the 12-point font's character set is checked. Newline is kept because
                // DrawString treats it as a line break rather than a glyph.
                if (c == '\n' || mcFont_12.Characters.Contains(c))
                {
                    supported.Append(c);
                }
            }
            // The caller's string is replaced; a string made only of unsupported characters
            // becomes empty.
            text = supported.ToString();
        }
        //
        public bool ContainsVulgarWord(string text)
        {
            // The list is read from disk once and kept for every later call.
            if (mVulgarWords == null)
            {
                mVulgarWords = new List<string>();
                foreach (string line in File.ReadAllLines(Path.Combine("Content", VULGAR_WORDS_FILE)))
                {
                    // Blank lines are skipped and entries are trimmed and lowercased, to match the
                    // lowercased words below.
                    if (line.Trim().Length > 0) mVulgarWords.Add(line.Trim().ToLowerInvariant());
                }
            }
            //
            foreach (string word in text.ToLowerInvariant().Split(new char[] { ' ', '\n', '\t', '.', ',', '!', '?', '\'', '"' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only whole words match. "Hello, World!" splits into "hello" and "world", and a
                // listed word inside a longer word is not found.
                if (mVulgarWords.Contains(word))
                    return true;
            }
            return false;
        } // end function ContainsVulgarWord(string text)
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        private void UpdateInput(GameTime game_time)
        {
            // The last update's reads become the previous pair before new ones are taken.
            mKeyboardState_Previous = mKeyboardState;
            mGamePadState_Previous = mGamePadState;
            // While the window is inactive the keyboard reads as empty, so no key counts as down
            // or pressed.
            mKeyboardState = IsActive ? Keyboard.GetState() : new KeyboardState();
            mGamePadState = GamePad.GetState(mPlayerIndex);
            //
            // The key that closed a keyboard prompt of the Guide is not a new press for the game.
            if (mGuideWasVisible)
            {
                // Without this flush, the key that closed a Guide prompt would read as a fresh
                // press.
                FlushKeyboardAndController();
            }
            mGuideWasVisible = Guide.IsVisible;
            //
            if (mLeftStickRepeatTimer > 0.0f)
            {
                // Counts down towards the next allowed stick step.
                mLeftStickRepeatTimer -= (float)game_time.ElapsedGameTime.TotalSeconds;
            }
            if (mGamePadState.ThumbSticks.Left.Length() < LEFT_STICK_DEAD_ZONE)
            {
                // Letting the stick back into the dead zone clears the wait, so a fresh push steps
                // at once instead of waiting out the repeat delay.
                mLeftStickRepeatTimer = 0.0f;
            }
        }
        //
        public bool KeyWasJustPressed(Keys key)
        {
            // True on one update only: the key is down now and was up on the previous read.
            return mKeyboardState.IsKeyDown(key) && mKeyboardState_Previous.IsKeyUp(key);
        }
        //
        public bool KeyIsDown(Keys key)
        {
            return mKeyboardState.IsKeyDown(key);
        }
        //
        public bool ButtonWasJustPressed(Buttons button)
        {
            // Same edge test on the active player's pad.
            return mGamePadState.IsButtonDown(button) && mGamePadState_Previous.IsButtonUp(button);
        }
        //
        public bool LeftStickWasJustPushedUp(GamePadState state)
        {
            // Compares the given state against the stored previous one. Y going from 0.3 to 0.7 is
            // true; going from 0.7 to 0.8 is false.
            return state.ThumbSticks.Left.Y > LEFT_STICK_DEAD_ZONE && mGamePadState_Previous.ThumbSticks.Left.Y <= LEFT_STICK_DEAD_ZONE;
        }
        //
        public bool LeftStickWasJustPushedDown(GamePadState state)
        {
            // Mirror of the up check, crossing -0.5 downwards.
            return state.ThumbSticks.Left.Y < -LEFT_STICK_DEAD_ZONE && mGamePadState_Previous.ThumbSticks.Left.Y >= -LEFT_STICK_DEAD_ZONE;
        }
        //
        public bool LeftStickWasJustPushedLeft(GamePadState state)
        {
            return state.ThumbSticks.Left.X < -LEFT_STICK_DEAD_ZONE && mGamePadState_Previous.ThumbSticks.Left.X >= -LEFT_STICK_DEAD_ZONE;
        }
        //
        public bool LeftStickWasJustPushedRight(GamePadState state)
        {
            return state.ThumbSticks.Left.X > LEFT_STICK_DEAD_ZONE && mGamePadState_Previous.ThumbSticks.Left.X <= LEFT_STICK_DEAD_ZONE;
        }
        //
        /// <summary>
        /// True while a held left stick waits out its repeat delay, so menus move one line per
        /// push and then at the repeat rate, not once a frame.
        /// </summary>
        public bool IsLeftStickInDeadZone()
        {
            return mLeftStickRepeatTimer > 0.0f;
        }
        //
        public bool IsUsersInputRequest_UP() { return IsUsersInputRequest(Keys.Up, Buttons.DPadUp, new Vector2(0, 1)); }
        public bool IsUsersInputRequest_DOWN() { return IsUsersInputRequest(Keys.Down, Buttons.DPadDown, new Vector2(0, -1)); }
        public bool IsUsersInputRequest_LEFT() { return IsUsersInputRequest(Keys.Left, Buttons.DPadLeft, new Vector2(-1, 0)); }
        public bool IsUsersInputRequest_RIGHT() { return IsUsersInputRequest(Keys.Right, Buttons.DPadRight, new Vector2(1, 0)); }
        //
        private bool IsUsersInputRequest(Keys key, Buttons dpad, Vector2 stick_direction)
        {
            // Keys and D-pad count only on the update they go down, with no repeat.
            if (KeyWasJustPressed(key) || ButtonWasJustPressed(dpad))
                return true;
            //
            if (mLeftStickRepeatTimer <= 0.0f && Vector2.Dot(mGamePadState.ThumbSticks.Left, stick_direction) > LEFT_STICK_DEAD_ZONE)
            {
                // The stick counts when its push along the direction exceeds 0.5. For up, (0, 0.8)
                // gives 0.8 and counts, while a diagonal (0.4, 0.4) gives 0.4 and does not. All
                // four directions share this one timer, so the first that fires blocks the others
                // until it runs out.
                mLeftStickRepeatTimer = LEFT_STICK_REPEAT_SECONDS;
                return true;
            }
            return false;
        }
        //
        /// <summary>
        /// Makes every key and button that is down count as already held, so the press that
        /// changed a screen is not read again by the next one.
        /// </summary>
        public void FlushKeyboardAndController()
        {
            // Previous now equals current, so nothing held reads as just pressed on the next
            // check.
            mKeyboardState_Previous = mKeyboardState;
            mGamePadState_Previous = mGamePadState;
            // Rebuilt from the keys that are down, so the held keys stay down in the current
            // state.
            mKeyboardState = new KeyboardState(mKeyboardState.GetPressedKeys());
        }
        //
        public PlayerIndex GetPlayerIndex()
        {
            return mPlayerIndex;
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public Actions GetGameState()
        {
            return mGameState;
        }
        //
        public void SetGameState(Actions game_state)
        {
            // Only stores the value, with no fade or other work; the transitions are expected to
            // call this.
            mGameState = game_state;
        }
        //
        public void DoFadeToBlack(int fade_to_black_return_function)
        {
            // Always switches the fade texture to black before fading.
            mFadeToBlackSystem.SetFadeToBlackTextureToUse_Black();
            mFadeToBlackSystem.DoFadeToBlack(FADE_SPEED, fade_to_black_return_function);
        }
        //
        public bool IsPauseMenuEnabled() { return mPauseMenu.IsEnabled(); }
        public bool IsDebugMenuActive() { return mDebugMenu.IsEnabled(); }
        public bool IsDebugMenu_FreeCam() { return mDebugMenu.mDebugOption_FreeCam; }
        public bool IsShowDebugInfo() { return mDebugMenu.mDebugOption_ShowDebugInfo; }
        public bool IsFadeToBlackSystemActive() { return mFadeToBlackSystem.IsActive(); }
        public bool IsFadingToBlack() { return mFadeToBlackSystem.IsFadingToBlack(); }
        //
        public void DisableWeather()
        {
            mWeatherManager.Disable();
        }
        //
        /// <summary>
        /// Back to PRESS START from wherever the game is, after the player signed out.
        /// </summary>
        public void ResetToPressStartScreen(GameTime game_time)
        {
            // EndGame runs only when leaving an active game.
            if (mGameState == Actions.GAMESTATE_GAME)
            {
                mGameTransitioners.EndGame(game_time);
            }
            mDebugMenu.Disable();
            // Re-initializing the fade system drops any fade in progress before the press start
            // screen is entered.
            mFadeToBlackSystem.Init();
            mGameTransitioners.EnterPressStartScreen();
        }
        //
        public void EXIT_GAME()
        {
            // Set before Exit, so the flag is already true when shutdown begins.
            mGameIsExiting = true;
            Exit();
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public SignedInGamer GetSignedInGamer() { return mOnlineManager.GetSignedInGamer(); }
        public string GetSignedInGamerTag() { return mOnlineManager.GetSignedInGamerTag(); }
        //
        public bool IsUserSignedInToLive()
        {
            // False when no gamer is signed in.
            return GetSignedInGamer() != null && GetSignedInGamer().IsSignedInToLive;
        }
        //
        public void SetRichPresence(GamerPresenceMode presence_mode)
        {
            // Does nothing when no gamer is signed in.
            if (GetSignedInGamer() != null)
            {
                GetSignedInGamer().Presence.PresenceMode = presence_mode;
            }
        }
        //
        public bool IsTrialMode() { return Guide.IsTrialMode; }
        //
        public bool CanUserBuyGame()
        {
            // False with no signed-in gamer, otherwise follows the profile's purchase privilege.
            return GetSignedInGamer() != null && GetSignedInGamer().Privileges.AllowPurchaseContent;
        }
        //
        public void BuyGame()
        {
            // Opens the marketplace for the player who pressed Start.
            Guide.ShowMarketplace(GetPlayerIndex());
        }
        //
        public static bool Get_IsPlayerAllowedToSeeDetailedOnlineInfo()
        {
            return msIsPlayerAllowedToSeeDetailedOnlineInfo;
        }
        //
        public void Determine_IsPlayerAllowedToSeeDetailedOnlineInfo()
        {
            // An exact, case-sensitive match against the list; a null or unlisted gamertag gives
            // false.
            msIsPlayerAllowedToSeeDetailedOnlineInfo = Array.IndexOf(DETAILED_ONLINE_INFO_GAMERTAGS, GetSignedInGamerTag()) >= 0;
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public void EnableAvatar(int invalid_avatar_index, int avatar_index, bool is_disabled)
        {
            // A disabled avatar's collider is out of the scene, so enabling it submits it again.
            if (avatar_index == invalid_avatar_index || is_disabled == false
                || mAvatarManager.mAvatars[avatar_index].mAvatarCollider == null)
                return;
            // Reached only for a valid index whose avatar is disabled and has a collider.
            mSceneInterface.ObjectManager.Submit(mAvatarManager.mAvatars[avatar_index].mAvatarCollider);
        }
        //
        public void DisableAvatar(int avatar_index)
        {
            // The index is used directly with no invalid-index check; a missing collider makes the
            // call do nothing.
            AvatarCollider collider = mAvatarManager.mAvatars[avatar_index].mAvatarCollider;
            if (collider != null)
            {
                mSceneInterface.ObjectManager.Remove(collider);
            }
        }
        //
        public void SetAvatarPositionAndRotation(int avatar_index, Vector3 position, float rotation)
        {
            mAvatarManager.SetAvatarPositionAndRotation(avatar_index, position, rotation);
        }
        //
        public void DisableAllAvatars_ExceptPlayer() { mAvatarManager.DisableAllAvatars_ExceptPlayer(); }
        public void EnableAllAvatars_ExceptPlayer() { mAvatarManager.EnableAllAvatars_ExceptPlayer(); }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public void ToggleFrameRateCounter()
        {
            // The counter below runs either way; this only switches whether Draw shows it.
            mShowFrameRate = !mShowFrameRate;
        }
        //
        private void UpdateFrameRate(GameTime game_time)
        {
            // Counts Update calls, so the figure shown is updates per second.
            mFrameCounter++;
            mFrameRateTimer += game_time.ElapsedGameTime;
            if (mFrameRateTimer >= TimeSpan.FromSeconds(1))
            {
                mFrameRate = mFrameCounter;
                mFrameCounter = 0;
                // Subtracting one second instead of resetting keeps the overshoot. A timer at
                // 1.016 s carries 0.016 s into the next sample.
                mFrameRateTimer -= TimeSpan.FromSeconds(1);
            }
        }
        //
        public void Request_GarbageCollection()
        {
            GC.Collect();
            // The baseline is taken after the collection, so the next stats sample measures only
            // new allocation.
            mLastTotalMemory = GC.GetTotalMemory(false);
        }
        //
        /// <summary>
        /// Keeps a running average of the memory allocated between two calls, in KB.
        /// </summary>
        public void GarbageCollectionStatsUpdate()
        {
            long total_memory = GC.GetTotalMemory(false);
            // Growth since the previous call or collection, in bytes.
            long created = total_memory - mLastTotalMemory;
            mLastTotalMemory = total_memory;
            if (created < 0)
                return; // a collection ran in between
            //
            mGarbageSamples++;
            // Incremental mean of the samples: avg += (x - avg) / n. Samples of 100 KB and then
            // 200 KB give 100 and then 150.
            _garbageAverageCreatedPerUpdateInKB += ((created / 1024.0f) - _garbageAverageCreatedPerUpdateInKB) / mGarbageSamples;
        }
        //
        public void REGISTRY_DEBUG_SetSetting(string setting)
        {
            // Only writes the setting to the console.
            Console.WriteLine("DEBUG: " + setting);
        }
        //
        public void SetDebugLine(Vector3 from, Vector3 to, Color color)
        {
            // Kept until replaced; DrawDebugLine shows it while debug info is on.
            mDebugLineFrom = from;
            mDebugLineTo = to;
            mDebugLineColor = color;
        }
        //
        /// <summary>
        /// Asks each question once through the question manager and reports those that cannot be
        /// shown: empty, too long for the dialog, or with a word of the vulgar word list.
        /// </summary>
        public void DEBUG_VerifyAllQuestions()
        {
            int bad_questions = 0;
            for (int i = 0; i < mPlayField.mQuestionManager.mQuestions.Count; i++)
            {
                string question = mPlayField.mQuestionManager.GetQuestionFromIndex(i, false, false);
                // Only two checks are made here: an empty question, or a listed word in it.
                if (question.Length == 0 || ContainsVulgarWord(question))
                {
                    bad_questions++;
                    // Question numbers in the log are 1-based.
                    Console.WriteLine("Question " + (i + 1) + " cannot be shown: '" + question + "'");
                }
            }
            // Shows the count in a message dialog, for example "2 of 40" with "questions cannot be
            // shown." on the next line.
            EnableMessageDialog(bad_questions + " of " + mPlayField.mQuestionManager.mQuestions.Count + "\nquestions cannot be shown.", "VERIFY QUESTIONS");
        }
        //
        // end class AskMyAvatarGame
    }
}
