/*
 * Shows a yes/no speech box for an avatar, the postbox or the snowman. Enable stores the message,
 * picks a vertical start from its line count and restarts a typewriter reveal. Update then
 * advances the reveal and reads input, but only while the box is enabled and no pause menu or
 * stats dialog is open. DrawText renders the background, the speaker name, the revealed text and
 * the yes/no buttons. Input is ignored for a short timer after opening, and a yes or no press made
 * while the text is still revealing only finishes the reveal; a later press sends the answer, by
 * owner, to the question manager, postbox or snowman. Initialize and LoadContent must run before
 * Enable and DrawText, since both read the game reference and the background texture.
 */
#region USINGS
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using DPSF;
using DPSF.ParticleSystems;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// Also serves as an IAudioEmitter through Position, Forward, Up and Velocity; Velocity can
    /// only be set from this class or a subclass.
    /// </summary>
    public class AvatarDialog : IAudioEmitter
    {

        #region DEFINES
        /// <summary>
        /// Line counts that Enable maps to their own message offsets; a message with more than
        /// MAX_LINES_SUPPORTED lines is still drawn, using the three-line offset.
        /// </summary>
        public const int MIN_LINES_SUPPORTED = 1;
        public const int MAX_LINES_SUPPORTED = 3;
        #endregion

        #region VARIABLES
        /// <summary>
        /// Set in Initialize; nearly every method dereferences it, so Initialize has to run first.
        /// </summary>
        AskMyAvatarGame askmyavatar_game;

        private Vector3 position;
        /// <summary>
        /// Default emitter orientation faces negative Z with positive Y up, the same as XNA's
        /// Vector3.Forward and Vector3.Up.
        /// </summary>
        private Vector3 forward = new Vector3(0, 0, -1);
        private Vector3 up = new Vector3(0, 1, 0);
        private Vector3 velocity;


        /// <summary>
        /// Assigned in Initialize from the play field, because the game reference it comes from is
        /// only known there.
        /// </summary>
        QuestionManager mQuestionManager; //DONT INIT HERE!

        /// <summary>
        /// Full message; only its first mAnimatedText.mCharacterCount characters are drawn.
        /// </summary>
        string mCurrentMessageText = "";
        /// <summary>
        /// Index into mAvatarManager.mAvatars, read only when the owner is DIALOG_OWNER__AVATAR;
        /// input handling reads it without a catch, so it must be valid then.
        /// </summary>
        public int mAvatarIndex = AvatarManagerBase.INVALID_AVATAR_INDEX;

        /// <summary>
        /// Milliseconds of game time during which input is ignored, both after Enable and after an
        /// answer is handled.
        /// </summary>
        float PROCESS_INPUT_TIME_BLOCKAGE = 30.0f;
        TimeSpan mProcessInputTimer = TimeSpan.Zero;

        bool mAvatarDialogEnabled = false;

        int mNumLinesInMessage = 1;
        public SpriteFont mMessageFont;
        Texture2D mAvatarDialogBackground;
        /// <summary>
        /// Fraction of the background height at which the message starts, chosen in Enable from the
        /// line count.
        /// </summary>
        float mStartMessageYPos = 0;

        /// <summary>
        /// Top of the box as a fraction of screen height; every other position below is a fraction
        /// of the background's own width or height, added to its top-left corner.
        /// </summary>
        float MESSAGE_DIALOG_Y = 0.675f;

        float GAMERTAG_POSITION_X = 0.055f;
        float GAMERTAG_POSITION_Y = 0.02f;
        float MESSAGE_POSITION_X = 0.08f;
        /// <summary>
        /// A one-line message starts at 30% of the box height and a three-line one at 21%, so
        /// longer text begins higher.
        /// </summary>
        float MESSAGE_POSITION_Y_1_LINE = 0.3f;
        float MESSAGE_POSITION_Y_2_LINES = 0.25f;
        float MESSAGE_POSITION_Y_3_LINES = 0.21f;

        /// <summary>
        /// Yes/no icon positions, as fractions of the box width and height.
        /// </summary>
        float MESSAGE_DIALOG__YES_BUTTON_POSITION_X = 0.61f;
        float MESSAGE_DIALOG__YES_BUTTON_POSITION_Y = (0.535f);

        float MESSAGE_DIALOG__NO_BUTTON_POSITION_X = (0.81f);
        float MESSAGE_DIALOG__NO_BUTTON_POSITION_Y = (0.535f);


        /// <summary>
        /// Chooses whose name heads the box and where a yes or no answer goes.
        /// </summary>
        public enum eDialogOwner
        {
            DIALOG_OWNER__AVATAR,
            DIALOG_OWNER__POSTBOX,
            DIALOG_OWNER__SNOWMAN,
        }
        public eDialogOwner mDialogOwner = eDialogOwner.DIALOG_OWNER__AVATAR;


        /// <summary>
        /// Typewriter state: how many characters are shown, whether the reveal is done, and the
        /// countdown to the next character.
        /// </summary>
        struct tAnimatedTextInfo
        {
            /// <summary>
            /// Used as milliseconds. Each update subtracts its elapsed time, so with a 16 ms step
            /// the countdown passes zero every update and one character is added per update; a
            /// 30-character message takes about 31 updates.
            /// </summary>
            public const float ANIMATION_DELAY_SPEED = 0.5f;

            public bool mAnimationComplete;
            public int mCharacterCount;
            public TimeSpan mTimer;

            /// <summary>
            /// Starts the reveal at zero characters with a zero countdown, so the first character
            /// appears on the first update.
            /// </summary>
            public void Init()
            {
                mAnimationComplete = false;
                mCharacterCount = 0;
                mTimer = TimeSpan.Zero;
            }
        }
        tAnimatedTextInfo mAnimatedText;


        #region IAudioEmitter members

        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }


        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }
        #endregion

        #endregion VARIABLES

        //======================================================
        #region INIT FUNCTIONS
        //======================================================
        /// <summary>
        /// called from AvatarManager (from Initialize())
        /// </summary>
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            // Stored first because the following lines read through it.
            this.AskMyAvatarGame = askmyavatar;
            mQuestionManager = this.AskMyAvatarGame.mPlayField.mQuestionManager;
            mAvatarDialogEnabled = false;
            mCurrentMessageText = "";
            mAvatarIndex = AvatarManagerBase.INVALID_AVATAR_INDEX;
            mMessageFont = this.AskMyAvatarGame.mcFont_12;
            mProcessInputTimer = TimeSpan.Zero;
            mDialogOwner = eDialogOwner.DIALOG_OWNER__AVATAR;

            mAnimatedText.Init();
        }

        public void LoadContent()
        {
            LoadTexturesBasedOnResolution();
        }

        public void LoadTexturesBasedOnResolution()
        {
            // JustLoadObjectProperly fills the field through ref; DrawMessageDialogInfo reads its
            // size, so it must be loaded before drawing.
            this.AskMyAvatarGame.JustLoadObjectProperly(ref mAvatarDialogBackground, @"Textures/DialogBoxes/AvatarDialog");
        }

        /// <summary>
        /// The flag is not used; the background is reloaded either way.
        /// </summary>
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            LoadTexturesBasedOnResolution();
        }

        public void UnloadContent()
        {
            // The null check turns a second UnloadContent into a no-op.
            if (mAvatarDialogBackground != null)
            {
                mAvatarDialogBackground.Dispose();
                mAvatarDialogBackground = null;
            }
        }
        #endregion

        //======================================================
        #region Update/Message-Dialog FUNCTIONS
        //======================================================
        public void Update(GameTime game_time)
        {
            // While either overlay is up, input and the reveal both freeze; drawing carries on,
            // dimmed, in DrawMessageDialogInfo.
            if ((this.AskMyAvatarGame.IsPauseMenuEnabled()) || (this.AskMyAvatarGame.IsStatsDialogEnabled()))
                return;


            if (mAvatarDialogEnabled)
            {
                UpdateDialogBox(game_time);
                UpdateAnimatedTextTimer(game_time);

            }
        }

        void UpdateDialogBox(GameTime game_time)
        {
            #region PROCESS PLAYER'S INPUT (USE KEYBOARD FIRST... CONTROLLER SECOND)
            ProcessInput(game_time);
            #endregion
        }


        void UpdateAnimatedTextTimer(GameTime game_time)
        {
            // Nothing to do once the whole message is shown.
            if (mAnimatedText.mAnimationComplete)
                return;


            mAnimatedText.mTimer -= game_time.ElapsedGameTime;
            if (mAnimatedText.mTimer < TimeSpan.Zero)
            {
                // Whenever the countdown drops below zero, it restarts and one more character is
                // revealed. Example for "Hi" (length 2): counts go 1, 2, then 3, which exceeds the
                // length and is clamped back to 2 by CompleteAnimatedText, so Substring in drawing
                // never runs past the end.
                mAnimatedText.mTimer = TimeSpan.FromMilliseconds(tAnimatedTextInfo.ANIMATION_DELAY_SPEED);
                mAnimatedText.mCharacterCount++;
                if (mAnimatedText.mCharacterCount > mCurrentMessageText.Length)
                {
                    CompleteAnimatedText();
                }
            }
        }

        /// <summary>
        /// Shows the whole message at once; reached from the timer at the end of the reveal and
        /// from a yes or no press during it.
        /// </summary>
        public void CompleteAnimatedText()
        {
            mAnimatedText.mCharacterCount = mCurrentMessageText.Length;
            mAnimatedText.mAnimationComplete = true;
        }


        /// <summary>
        /// While the scene editor is attached, the call is ignored entirely: no sound and no change
        /// of state.
        /// </summary>
        public void Enable(string message_text, eDialogOwner dialog_owner, int avatar_index)
        {
            //block user input if editor is enabled
            if (this.AskMyAvatarGame.mSceneInterface.Editor != null)
            {
                if (this.AskMyAvatarGame.mSceneInterface.Editor.EditorAttached)
                    return;
            }


            mDialogOwner = dialog_owner;

            this.AskMyAvatarGame.mcAudioManager.Play3DCue("QuestionEnabled", this.AskMyAvatarGame.GetAudioCameraObject());
            mAvatarDialogEnabled = true;

            mCurrentMessageText = message_text;

            // BAD_SPACE occurrences become plain spaces before the text is stored for drawing.
            if (mCurrentMessageText.Contains(AvatarManagerBase.BAD_SPACE))
            {
                mCurrentMessageText = mCurrentMessageText.Replace(AvatarManagerBase.BAD_SPACE, " ");
                mCurrentMessageText.Contains(AvatarManagerBase.BAD_SPACE);
            }

            mAvatarIndex = avatar_index;
            // Starts the input block so the box ignores presses for its first 30 ms.
            mProcessInputTimer = TimeSpan.FromMilliseconds(PROCESS_INPUT_TIME_BLOCKAGE);


            // Lines are counted by '\n' separators: "A\nB" splits into 2 parts and gets the 0.25
            // offset, while an empty message still yields 1 part.
            mNumLinesInMessage = mCurrentMessageText.Split(new char[] { '\n' }).Length;
            if (mNumLinesInMessage == MIN_LINES_SUPPORTED)
            {
                mStartMessageYPos = MESSAGE_POSITION_Y_1_LINE;
            }
            else if (mNumLinesInMessage == 2)
            {
                mStartMessageYPos = MESSAGE_POSITION_Y_2_LINES;
            }
            else if (mNumLinesInMessage == MAX_LINES_SUPPORTED)
            {
                mStartMessageYPos = MESSAGE_POSITION_Y_3_LINES;
            }
            else
            {
                // Four or more lines share the three-line offset.
                mStartMessageYPos = MESSAGE_POSITION_Y_3_LINES;
            }


            // The reveal restarts on every Enable, even if a previous message was still typing.
            mAnimatedText.Init();
        }

        public void Disable()
        {
            // Only the enabled flag is cleared; text, owner and avatar index stay, so
            // GetCurrentMessage still returns the last message.
            mAvatarDialogEnabled = false;
            this.AskMyAvatarGame.FlushKeyboardAndController();
        }



        public bool IsEnabled()
        {
            return (mAvatarDialogEnabled);
        }

        #endregion 

        //======================================================
        #region DRAW TEXT FUNCTIONS
        //======================================================
        public void DrawText(SpriteBatch sprite_batch)
        {
            if (mAvatarDialogEnabled)
            {
                DrawMessageDialogInfo(sprite_batch);
            }
        }

        public void DrawMessageDialogInfo(SpriteBatch sprite_batch)
        {
            // 255 is fully opaque; 130 dims the box while the pause menu or stats dialog covers
            // it. The same alpha goes into the white tint for the background and icons and into
            // the black text colour.
            float alpha = 255;

            if ((this.AskMyAvatarGame.IsPauseMenuEnabled()) || (this.AskMyAvatarGame.IsStatsDialogEnabled()))
                alpha = 130;


            Color color = Color.White;
            color.A = (byte)alpha;

            Color text_color = Color.Black;
            text_color.A = (byte)alpha;


            int height = AskMyAvatarGame.CalculateHeightBasedOnResolution_ForHighResTextures(mAvatarDialogBackground.Height);
            int width = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mAvatarDialogBackground.Width);
            // Example: with a scaled background of 800x200, SCREEN_WIDTH_CENTER 640 and a screen
            // height of 720, the box is drawn at (240, 486).
            int x = AskMyAvatarGame.SCREEN_WIDTH_CENTER - (width / 2);
            int y = (int)(AskMyAvatarGame.gScreenSize_Height * MESSAGE_DIALOG_Y);
            sprite_batch.Draw(
                mAvatarDialogBackground,
                new Rectangle(x, y, width, height),
                null,
                color
                );


            //draw avatar names first, since it doesn't care about new lines
            x = (int)(x + (width * GAMERTAG_POSITION_X));
            y = (int)(y + (height * GAMERTAG_POSITION_Y));
            // In the example, the name sits at (240 + 800*0.055, 486 + 200*0.02) = (284, 490). Any
            // exception while looking up or drawing the name is caught, so the rest of the box
            // still draws.
            try
            {
                string draw_name = "";
                if (mDialogOwner == eDialogOwner.DIALOG_OWNER__AVATAR)
                {
                    // Avatar dialogs use the name on the avatar's scene object; the other owners
                    // use fixed strings from Globals.
                    draw_name = this.AskMyAvatarGame.mAvatarManager.mAvatars[mAvatarIndex].mSunburnsAvatarObject.Name;
                }
                else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__POSTBOX)
                {
                    draw_name = Globals.POSTBOX_NAME;
                }
                else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__SNOWMAN)
                {
                    draw_name = Globals.SNOWMAN_DIALOG_HEADER;
                }


                this.AskMyAvatarGame.DrawStringWithShadow(sprite_batch, this.AskMyAvatarGame.mcFont_18, draw_name, new Vector2(x, y), text_color);
            }
            catch
            {
            }


            ///main dialog message
            y = (int)((int)(AskMyAvatarGame.gScreenSize_Height * MESSAGE_DIALOG_Y) + (height * mStartMessageYPos));
            // x and y are rebuilt from the box corner, not from the name position. In the example
            // a one-line message starts at (240 + 64, 486 + 60) = (304, 546). Only the revealed
            // prefix is drawn, and a failure here is caught as well.
            try
            {
                x = (int)(AskMyAvatarGame.SCREEN_WIDTH_CENTER - (width / 2) + (width * MESSAGE_POSITION_X));
                this.AskMyAvatarGame.DrawStringWithShadow(sprite_batch, mMessageFont, mCurrentMessageText.Substring(0, mAnimatedText.mCharacterCount), new Vector2(x, y), text_color);
            }
            catch
            {
            }


            //YES - USE USE 'XBOX X/A' BUTTON TO PS3/XBOX ICONS
            x = (int)(AskMyAvatarGame.SCREEN_WIDTH_CENTER - (width / 2) + (width * MESSAGE_DIALOG__YES_BUTTON_POSITION_X));
            // In the example the yes icon lands at (240 + 488, 486 + 107) = (728, 593); the no
            // icon uses 0.81 of the width, giving x = 888 at the same y.
            y = (int)((int)(AskMyAvatarGame.gScreenSize_Height * MESSAGE_DIALOG_Y) + (height * MESSAGE_DIALOG__YES_BUTTON_POSITION_Y));
            this.AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Yes, x, y, color);


            //NO - USE USE 'XBOX B' BUTTON TO PS3/XBOX ICONS
            x = (int)(AskMyAvatarGame.SCREEN_WIDTH_CENTER - (width / 2) + (width * MESSAGE_DIALOG__NO_BUTTON_POSITION_X));
            y = (int)((int)(AskMyAvatarGame.gScreenSize_Height * MESSAGE_DIALOG_Y) + (height * MESSAGE_DIALOG__NO_BUTTON_POSITION_Y));
            this.AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_No, x, y, color);
        }
        #endregion


        //======================================================
        #region Process Player Input for a Message 
        //======================================================
        /// <summary>
        /// Process the player's input and update the questions prompt
        /// </summary>
        /// <param name="game_time"></param>
        void ProcessInput(GameTime game_time)
        {
            // During a fade to black nothing is handled, and the block timer does not count down
            // either.
            if (this.AskMyAvatarGame.IsFadingToBlack())
                return;


            // The block counts down in game time; input is read only once it reaches zero or
            // below, and it is then pinned at zero rather than going further negative.
            mProcessInputTimer -= game_time.ElapsedGameTime;
            if (mProcessInputTimer > TimeSpan.Zero)
            {
                return;
            }
            mProcessInputTimer = TimeSpan.Zero;


            ProcessInput_ForMessage(game_time);
        }



        void ProcessInput_ForMessage(GameTime game_time)
        {
            bool avatar_dialog_disabled = false;
            bool yes_button = false;


            // Only avatar dialogs carry a question; for other owners the index stays
            // INVALID_QUESTION_INDEX and is never used.
            int avatar_question_index = Globals.INVALID_QUESTION_INDEX;
            if (mDialogOwner == eDialogOwner.DIALOG_OWNER__AVATAR)
            {
                avatar_question_index = this.AskMyAvatarGame.mAvatarManager.mAvatars[mAvatarIndex].mQuestionIndex;
            }

            #region YES BUTTON PRESSED
            // Either the mapped key or the mapped pad button counts. Yes is tested first, so if
            // yes and no are both pressed in one update, only yes is handled.
            if (this.AskMyAvatarGame.KeyWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Yes.mKey) || 
                this.AskMyAvatarGame.ButtonWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Yes.mButton))
            {
                // A press during the reveal only completes the text; answering takes a second
                // press.
                if (!mAnimatedText.mAnimationComplete)
                {
                    CompleteAnimatedText();
                }
                else
                {
                    this.AskMyAvatarGame.mcAudioManager.Play3DCue("YES_Button", this.AskMyAvatarGame.GetAudioCameraObject());
                    avatar_dialog_disabled = true;
                    yes_button = true;
                    if (mDialogOwner == eDialogOwner.DIALOG_OWNER__AVATAR)
                    {
                        mQuestionManager.SetQuestionState(avatar_question_index, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES);
                    }
                    else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__POSTBOX)
                    {
                        // For the postbox a yes opens the game invite and for the snowman it
                        // attaches the carried part; a no from either owner only leads to the
                        // disengage step below.
                        this.AskMyAvatarGame.mPlayField.mPostbox.ShowGameInvite();
                    }
                    else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__SNOWMAN)
                    {
                        this.AskMyAvatarGame.mPlayField.mSnowman.AttachPartBeingCarried();
                    }
                }
            }
            #endregion YES BUTTON PRESSED
            #region NO BUTTON PRESSED
            else if (this.AskMyAvatarGame.KeyWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_No.mKey) || 
                     this.AskMyAvatarGame.ButtonWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_No.mButton))
            {
                if (!mAnimatedText.mAnimationComplete)
                {
                    CompleteAnimatedText();
                }
                else
                {
                    // Like yes, a no during the reveal only completes the text.
                    this.AskMyAvatarGame.mcAudioManager.Play3DCue("NO_Button", this.AskMyAvatarGame.GetAudioCameraObject());
                    avatar_dialog_disabled = true;
                    yes_button = false;
                    if (mDialogOwner == eDialogOwner.DIALOG_OWNER__AVATAR)
                    {
                        mQuestionManager.SetQuestionState(avatar_question_index, QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO);
                    }
                }
            }
            #endregion NO BUTTON PRESSED
            // Shared follow-up for any handled answer: input is blocked for another 30 ms, then an
            // avatar dialog records a score and opens the stats dialog with the answer, while the
            // postbox and snowman disengage.
            if (avatar_dialog_disabled)
            {
                mProcessInputTimer = TimeSpan.FromMilliseconds(PROCESS_INPUT_TIME_BLOCKAGE);
                if (mDialogOwner == eDialogOwner.DIALOG_OWNER__AVATAR)
                {
                    this.AskMyAvatarGame.AddScoreToList();
                    this.AskMyAvatarGame.EnableStatsDialog(mAvatarIndex, yes_button);
                }
                else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__POSTBOX)
                {
                    this.AskMyAvatarGame.mPlayField.mPostbox.DisengageFromPostbox(game_time, true);
                }
                else if (mDialogOwner == eDialogOwner.DIALOG_OWNER__SNOWMAN)
                {
                    this.AskMyAvatarGame.mPlayField.mSnowman.DisengageFromSnowman(game_time, true);
                }
            }
        }
        #endregion 



        //======================================================
        #region GET FUNCTIONS
        //======================================================
        public string GetCurrentMessage()
        {
            // Returns the full message, whatever the reveal progress.
            return (mCurrentMessageText);
        }

        public Texture2D GetAvatarDialogTexture()
        {
            return (mAvatarDialogBackground);
        }
        #endregion
    }
}
