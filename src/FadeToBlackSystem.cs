/*
 * Drives a full-screen fade overlay and an optional dim layer. A caller starts a fade with
 * DoFadeToBlack, giving a speed in alpha units per second and a numeric code. Update, called each
 * frame, raises the alpha from 0 to 255. On the frame after it reaches 255, FadeToBlackComplete
 * runs the screen transition or shutdown chosen by that code and turns the fade around so the
 * alpha falls back to 0. DrawText, called inside an open SpriteBatch, paints the dim layer and
 * then the fade texture at the current alpha. Initialize and LoadContent must run before any
 * drawing, since the textures come through them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SynapseGaming.LightingSystem.Core;

namespace AskMyAvatar
{
    public class FadeToBlackSystem
    {
        /////////////////////////////////////////////////////////////////
        //
        private const float FADE_TO_BLACK_MIN_TRANSPARENCY = 0.0f;
        /// <summary>
        /// Alpha runs on a 0..255 scale to match a byte colour channel, and DrawText casts it
        /// straight to byte.
        /// </summary>
        private const float FADE_TO_BLACK_MAX_TRANSPARENCY = 255.0f;
        /// <summary>
        /// Alpha units gained or lost per second, overwritten by each DoFadeToBlack or
        /// DoFadeFromBlack call. At 350, a full 0 to 255 fade takes about 0.73 s.
        /// </summary>
        private float mFadeToBlackSpeed = 350.0f;
        /// <summary>
        /// Caps the 1 ms sleep turns spent waiting during shutdown, so each wait loop ends after at
        /// most about a thousand turns.
        /// </summary>
        private const int MAX_FAIL_SAFE_COUNTER = 1000;
        //
        private const float BACKGROUND_SCALE = 20.0f;
        /// <summary>
        /// Fixed alpha of the dim layer, about half opacity on the 0..255 scale.
        /// </summary>
        private const float DIM_SCREEN_TRANSPARENCY = 128.0f;
        //
        private int mFadeToBlackReturnFunction = -1;
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        public Texture2D mFadeToBlackTexture = null;
        /// <summary>
        /// mFadeTextureToUse points at one of the two loaded textures and picks which one the fade
        /// draws; LoadContent defaults it to black.
        /// </summary>
        private Texture2D mFadeToWhiteTexture = null;
        private Texture2D mFadeTextureToUse = null;
        /// <summary>
        /// Current overlay alpha, held within 0..255 by the clamps in Update.
        /// </summary>
        private float mFadeToBlackTransparency;
        private bool mFadeToBlack;
        private bool mFadeFromBlack;
        /// <summary>
        /// Set when a fade to black completes and cleared on the first frame that lowers the alpha
        /// again.
        /// </summary>
        private bool mIsFullyBlack;
        private bool mIsDimScreenActive;
        private int fail_safe_counter;
        /// <summary>
        /// Guards the audio and online-manager stop calls, so a repeated shutdown request runs them
        /// only once.
        /// </summary>
        private bool mGameIsExiting;
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            // Must precede LoadContent, which reaches the content repository through this
            // reference.
            AskMyAvatarGame = askmyavatar;
            //
            Init();
        }
        //
        public void Init()
        {
            // Returns to idle, with no fade, no dim layer and no pending transition. The texture
            // choice, the exit flag and the shutdown counter are kept.
            mFadeToBlackTransparency = FADE_TO_BLACK_MIN_TRANSPARENCY;
            mFadeToBlack = false; ;
            mFadeFromBlack = false;
            mIsFullyBlack = false;
            mIsDimScreenActive = false;
            mFadeToBlackReturnFunction = -1;
        }
        //
        public void Update(GameTime game_time)
        {
            // Alpha changes only while one of the two fade flags is set; idle frames return at
            // once.
            if (mFadeToBlack == false && mFadeFromBlack == false)
                return;
            //
            ///////////////////
            //
            float speed = mFadeToBlackSpeed;
            //
            if (mFadeToBlack == true)
            {
                // check if fully black
                if (mFadeToBlackTransparency >= FADE_TO_BLACK_MAX_TRANSPARENCY)
                {
                    // Completion waits one extra frame: the frame that clamps alpha to 255
                    // returns, and the next one lands here, so a fully black frame is drawn before
                    // the transition runs. Example: at 350/s and 1/60 s frames the alpha climbs
                    // about 5.83 a frame, reaches 255 on the 44th frame and completes on the 45th.
                    FadeToBlackComplete(game_time);
                    return;
                }
                //
                if (mFadeToBlackTransparency + ((float)game_time.ElapsedGameTime.TotalSeconds * speed) > FADE_TO_BLACK_MAX_TRANSPARENCY)
                {
                    // The clamp stops the overlay at full opacity and keeps the byte cast in
                    // DrawText from wrapping.
                    mFadeToBlackTransparency = FADE_TO_BLACK_MAX_TRANSPARENCY;
                }
                else
                {
                    mFadeToBlackTransparency += ((float)game_time.ElapsedGameTime.TotalSeconds * speed);
                }
            }

            // fading from black
            else if (mFadeFromBlack == true)
            {
                // check if fully faded out
                if (mFadeToBlackTransparency - ((float)game_time.ElapsedGameTime.TotalSeconds * speed) < FADE_TO_BLACK_MIN_TRANSPARENCY)
                {
                    // An overshoot below zero is clamped and the fade ends here, with the flag
                    // toggled from true to false. If a single step crosses zero, this return also
                    // skips the mIsFullyBlack reset below, so that flag keeps its old value.
                    mFadeToBlackTransparency = FADE_TO_BLACK_MIN_TRANSPARENCY;
                    mFadeFromBlack = !mFadeFromBlack;
                    //
                    return;
                }
                //
                mIsFullyBlack = false;
                mFadeToBlackTransparency -= ((float)game_time.ElapsedGameTime.TotalSeconds * speed);
            }
        } // end function Update(GameTime game_time)
        //
        public void SetFadeToBlackTextureToUse_Black()
        {
            // DrawText reads this choice on every draw, so switching textures in the middle of a
            // fade shows from the next frame.
            mFadeTextureToUse = mFadeToBlackTexture;
        }
        public void SetFadeToBlackTextureToUse_White()
        {
            mFadeTextureToUse = mFadeToWhiteTexture;
        }
        //
        //
        private void FadeToBlackComplete(GameTime game_time)
        {
            // Runs once per fade to black, after alpha has stayed at 255 for a frame. Codes 1 to 8
            // pick a game-state transition or the shutdown; -1 or any other value only reverses
            // the fade.
            mIsFullyBlack = true;

            if (mFadeToBlackReturnFunction != -1)
            {
                switch (mFadeToBlackReturnFunction)
                {
                    case 1:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromSplashScreenToPressStartScreen(game_time);
                        break;
                    case 2:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromPressStartScreenToMainMenu(game_time);
                        break; ;
                    case 3:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromMainMenuToPressStartScreen(game_time);
                        break; ;
                    case 4:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromMainMenuToLoadingScreen(game_time);
                        break; ;
                    case 5:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromMainMenuToGame(game_time);
                        break; ;
                    case 6:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromGameToMainMenu(game_time);
                        break; ;
                    case 7:
                        HandleShuttingDownBeforeExiting();
                        break; ;
                    case 8:
                        AskMyAvatarGame.mGameTransitioners.TransitionFromGameToPressStartScreen(game_time);
                        break; ;
                    default:
                        break;
                }
            }

            //
            mFadeToBlack = !mFadeToBlack;
            // Clearing the code stops a later completion from running this transition again.
            mFadeToBlackReturnFunction = -1;
            // Both fade flags are inverted rather than assigned. In the usual state (fading to
            // black, not from) this ends the fade-in and at once starts fading out from 255 at the
            // same speed. Any flag change made by the transition call above is inverted as well.
            mFadeFromBlack = !mFadeFromBlack;
        } // end function FadeToBlackComplete(GameTime game_time)

        /// <summary>
        /// Stops audio and online managers once, then blocks the calling thread while the online
        /// manager and the save/load manager finish, each wait bounded by the shared counter, and
        /// finally exits the game. Because this runs from Update, the frame stalls for the whole
        /// wait.
        /// </summary>
        private void HandleShuttingDownBeforeExiting()
        {
            if (mGameIsExiting == false) // only do once
            {
                AskMyAvatarGame.mcAudioManager.StopAllAudio();
                if (AskMyAvatarGame.IsSyncManagerStopping() == false)
                {
                    AskMyAvatarGame.StopOnlineManagers();
                }
            }
            //
            mGameIsExiting = true;
            //
            if (AskMyAvatarGame.mOnlineManager != null)
            {
                // Waits a millisecond a turn. It ends when the manager disables itself or after
                // MAX_FAIL_SAFE_COUNTER turns.
                while (AskMyAvatarGame.mOnlineManager.IsEnabled() == true)
                {
                    System.Threading.Thread.Sleep(1);
                    // The counter is a field, so turns used here count toward the save/load wait
                    // below unless the cap was hit and reset it to 0.
                    fail_safe_counter += 1;
                    if (fail_safe_counter > MAX_FAIL_SAFE_COUNTER) { fail_safe_counter = 0; break; }
                }
            }
            //
            while (AskMyAvatarGame.IsSaveLoadManagerBusy() == true)
            {
                System.Threading.Thread.Sleep(1);
                fail_safe_counter += 1;
                if (fail_safe_counter > MAX_FAIL_SAFE_COUNTER) break;
            }
            //
            AskMyAvatarGame.EXIT_GAME();
        } // end function HandleShuttingDownBeforeExiting()
        //
        public void LoadContent()
        {
            // DrawText draws these textures, so this must run before any fade or dim layer is
            // drawn.
            mFadeToBlackTexture = AskMyAvatarGame.mContentRepository.Load<Texture2D>("Textures/FadeToBlack");
            mFadeToWhiteTexture = AskMyAvatarGame.mContentRepository.Load<Texture2D>("Textures/FadeToWhite");
            //
            mFadeTextureToUse = mFadeToBlackTexture;
        }
        //
        public void UnloadContent()
        {
            // All three texture fields end up null, and fades can't be drawn again until
            // LoadContent runs.
            if (mFadeToBlackTexture != null) { mFadeToBlackTexture.Dispose(); mFadeToBlackTexture = null; }
            if (mFadeToWhiteTexture != null) { mFadeToWhiteTexture.Dispose(); mFadeToWhiteTexture = null; }
            if (mFadeTextureToUse != null) { mFadeTextureToUse.Dispose(); mFadeTextureToUse = null; }
        }
        //
        public bool IsActive()
        {
            // True while either fade direction is running; the dim layer alone doesn't count.
            return (mFadeToBlack == true || mFadeFromBlack == true);
        }
        //
        public bool IsFadingToBlack()
        {
            return (mFadeToBlack);
        }
        //
        public bool IsFadingFromBlack()
        {
            return (mFadeFromBlack);
        }
        //
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            const float x = 0.0f;
            const float y = 0.0f;
            //
            Color draw_color = new Color(255, 255, 255, (int)DIM_SCREEN_TRANSPARENCY);
            //
            if (mIsDimScreenActive == true)
            {
                // The dim layer always uses the black texture at fixed alpha 128. It is drawn
                // before the fade so the fade covers it, and it stays on regardless of any fade.
                sprite_batch.Draw(mFadeToBlackTexture, new Vector2(x, y), null, draw_color, 0.0f, new Vector2(0.0f, 0.0f), BACKGROUND_SCALE, SpriteEffects.None, 0.0f);
            }
            //
            if (IsActive() == false)
                return;

            // Alpha stays within 0..255 because of the clamps in Update, so the byte cast keeps
            // its value. The white tint leaves the texture's own colour as it is.
            draw_color = new Color(255, 255, 255, (int)(byte)mFadeToBlackTransparency);
            // Drawn at the origin with scale 20, so the covered area is the texture's size times
            // 20.
            sprite_batch.Draw(mFadeTextureToUse, new Vector2(x, y), null, draw_color, 0.0f, new Vector2(0.0f, 0.0f), BACKGROUND_SCALE, SpriteEffects.None, 0.0f);
        } // end function DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch) 
        //
        public void DoFadeToBlack(float speed, int fade_to_black_return_function)
        {
            // Always restarts from alpha 0, even if a fade is already running, and replaces any
            // pending return code. Example: speed 510 reaches 255 in 0.5 s, and the fade completes
            // on the next frame.
            mFadeToBlack = true;
            mFadeFromBlack = false;
            mFadeToBlackReturnFunction = fade_to_black_return_function;
            mFadeToBlackTransparency = FADE_TO_BLACK_MIN_TRANSPARENCY;
            mFadeToBlackSpeed = speed;
        }
        //
        public void DoFadeFromBlack(float speed)
        {
            // Starts fully opaque and counts down; the pending return code and mIsFullyBlack are
            // left as they are.
            mFadeToBlackTransparency = FADE_TO_BLACK_MAX_TRANSPARENCY;
            mFadeToBlack = false;
            mFadeFromBlack = true;
            mFadeToBlackSpeed = speed;
        }
        //
        public bool IsFullyBlack()
        {
            // True from a completed fade to black until the first frame in which a fade from black
            // lowers the alpha.
            return mIsFullyBlack;
        }
        //
        /////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////
        //
        public void EnableDimScreen()
        {
            mIsDimScreenActive = true;
        }
        //
        public void DisableDimScreen()
        {
            mIsDimScreenActive = false;
        }
        //
        public bool IsDimScreenEnabled()
        {
            return mIsDimScreenActive;
        }
        //
        // end class FadeToBlackSystem
    }
}
/////////////////////////////////////////////////////////////////
