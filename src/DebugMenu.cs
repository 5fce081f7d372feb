/*
 * Runs an in-game debug menu of seven text pages. The player opens and closes it, moves the
 * highlight with up and down, changes a value with left and right, and activates an option with
 * Enter or the A button. Each page is a tDebugPageInfo struct holding its option labels and its
 * cursor. mCurrentDebugPage is a copy of one of them, so cursor moves are written back through
 * StoreCurrentLine, and switching pages copies a stored struct in again. DrawText recounts the
 * visible labels into mTotalLines every frame, and ProcessInput uses that count to wrap the
 * cursor. Most actions set a flag or call into AskMyAvatarGame, then call Toggle, which closes the
 * menu and, during gameplay, resumes audio.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace AskMyAvatar
{
    /// <summary>
    /// Update and DrawText return at once while the menu is closed, so the owner can call both
    /// every frame.
    /// </summary>
    public class DebugMenu
    {
        //################################################################################
        // ATTRIBUTES
        //################################################################################

        //================================================================================
        // MAIN VARS
        //================================================================================
        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return this.askmyavatar_game; }
            set { this.askmyavatar_game = value; }
        }

        /// <summary>
        /// Only Enable, Disable and Toggle change this flag. Update, UpdateDebugMenu and DrawText
        /// all return early while it is false.
        /// </summary>
        private bool mEnabled; //Is debug menu enable (toggle)

        //================================================================================
        // DISPLAY VARS
        //================================================================================
        private Texture2D mFadeToBlackTexture;

        //================================================================================
        // PAGE INFO VARS
        //================================================================================
        public enum eDebugPageTypes
        {
            /// <summary>
            /// Init sets this value. No page keeps it after Initialize, and DrawText would draw an
            /// empty title for it.
            /// </summary>
            DEBUG_PAGE_TYPE__INVALID = 0,
            DEBUG_PAGE_TYPE__MAIN,
            DEBUG_PAGE_TYPE__MISC,
            DEBUG_PAGE_TYPE__AVATARS,
            DEBUG_PAGE_TYPE__CAMERA,
            DEBUG_PAGE_TYPE__ONLINE,
            DEBUG_PAGE_TYPE__PERFORMANCE,
            DEBUG_PAGE_TYPE__QUESTIONS,
            Count
        }

        /// <summary>
        /// This is a value type. Assigning one page to another copies the type, cursor and count,
        /// but both copies share the same mStrings array.
        /// </summary>
        private struct tDebugPageInfo
        {
            /// <summary>
            /// Identifies which stored page a copy came from. StoreCurrentLine and every input
            /// branch dispatch on it, because the copy holds no reference back to its source.
            /// </summary>
            public eDebugPageTypes mPageType;
            /// <summary>
            /// Option labels indexed by the OPTION__ constants. Null slots are neither drawn nor
            /// counted.
            /// </summary>
            public string[] mStrings;
            /// <summary>
            /// Index into mStrings of the highlighted option. ProcessSelect compares it with the
            /// OPTION__ constants of the current page.
            /// </summary>
            public int mCurrentLine;
            /// <summary>
            /// Recounted by DrawText only on the current copy, so the stored pages always hold 0
            /// here. A page just copied in therefore reports 0 lines until the next frame is drawn.
            /// </summary>
            public int mTotalLines;

            /// <summary>
            /// Leaves mStrings alone. Initialize allocates that array right after calling this.
            /// </summary>
            public void Init()
            {
                mPageType = eDebugPageTypes.DEBUG_PAGE_TYPE__INVALID;
                mCurrentLine = 0;
                mTotalLines = 0;
            }
        };

        //================================================================================
        // OPTIONS VARS
        //================================================================================
        //OPTIONAL MISC: To help at debug time
        public bool mDebugOption_ShowDebugInfo; //Show extra debug information
        public bool mDebugOption_ShowSunburnStats; //Show sunburn stats
        public bool mDebugOption_FreeCam; //Remove camera controls and let the mouse move it all the time
        public bool mDebugOption_DisableAvatars; //Disable the avatar visual and collision
        public bool mDebugOption_DisableHUD; //Disable the HUD, clock, etc....

        //DEBUG PAGES
        private tDebugPageInfo mDebugPage_MAIN;
        /// <summary>
        /// Each stored page, MAIN included, keeps its cursor between visits. It can do so only
        /// because StoreCurrentLine writes the current copy's line back into it.
        /// </summary>
        private tDebugPageInfo mDebugPage_MISC;
        private tDebugPageInfo mDebugPage_AVATARS;
        private tDebugPageInfo mDebugPage_CAMERA;
        private tDebugPageInfo mDebugPage_ONLINE;
        private tDebugPageInfo mDebugPage_PERFORMANCE;
        private tDebugPageInfo mDebugPage_QUESTIONS;

        //CURRENT
        private tDebugPageInfo mCurrentDebugPage;

        //================================================================================
        //================================================================================
        private const int OPTION__TOGGLE_DEBUG_TEXT = 0;
        private const int OPTION__TOGGLE_SUNBURN_STATS = 1;
        private const int OPTION__TOGGLE_FRAME_COUNTER = 2;
        private const int OPTION__TOGGLE_COLLISION_BOXES = 3;
        private const int OPTION__BLANK_LINE = 4;
        private const int OPTION__MISC_PAGE = 5;
        private const int OPTION__AVATARS_PAGE = 6;
        private const int OPTION__CAMERA_PAGE = 7;
        private const int OPTION__ONLINE_PAGE = 8;
        private const int OPTION__PERFORMANCE_PAGE = 9;
        private const int OPTION__QUESTIONS_PAGE = 10;

        /// <summary>
        /// Every sub-page numbers its options from 0 again. Equal values such as OPTION__TOGGLE_HUD
        /// and OPTION__TOGGLE_FREE_CAM are told apart only by the page type checked alongside them.
        /// </summary>
        private const int OPTION__TOGGLE_HUD = 0;

        private const int OPTION__TOGGLE_DISABLE_AVATARS = 0;
        private const int OPTION__RESPAWN_ALL_AVATARS = 1;

        private const int OPTION__TOGGLE_FREE_CAM = 0;

        private const int OPTION__ADD_RANDOM_SCORES = 0;
        private const int OPTION__DELETE_SCORE_FILE = 1;

        private const int OPTION__TOGGLE_SHADOWS = 0;
        private const int OPTION__PERFORMANCE_DISABLE_AVATARS = 1;
        private const int OPTION__TOGGLE_WIRE_FRAME = 2;

        private const int OPTION__VERIFY_ALL_QUESTIONS = 0;
        /// <summary>
        /// Simulate occupies slot 1 and Force slot 2. The on-screen order follows these values, not
        /// the order in which ProcessSelect tests them.
        /// </summary>
        private const int OPTION__SIMULATE_ALL_QUESIONS = 1;
        private const int OPTION__FORCE_QUESTION = 2;

        /// <summary>
        /// Starts at Globals.INVALID_QUESTION_INDEX, which DrawText shows as &lt;NONE&gt;. On the
        /// Force Question line, LEFT and RIGHT move it between that value and 500.
        /// </summary>
        public int mForceQuestionIndex = Globals.INVALID_QUESTION_INDEX;

        //================================================================================
        //================================================================================
        private const int MAX_DEBUG_LINES_PER_PAGE = 25;
        /// <summary>
        /// Uniform scale for the background texture drawn behind the menu.
        /// </summary>
        private float BACKGROUND_SCALE = 12.0f;
        /// <summary>
        /// Vertical step between drawn rows. With START_Y_POS at 80, the third drawn row sits at y
        /// = 80 + 2 × 25 = 130.
        /// </summary>
        private const int VERT_LINE_LEN = 25;
        private const int START_Y_POS = 80;
        /// <summary>
        /// Alpha of the background tint, out of 255. The white colour channels leave the texture's
        /// own colours unchanged.
        /// </summary>
        private const byte BACKGROUND_TRANSPARENCY = 220;

        //================================================================================
        //[ FUNCTIONS ] Debug LifeCycle=====================================================
        //================================================================================
        //	Initialize
        //================================================================================
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            // Must run before LoadContent, Update, Toggle or DrawText, since they all reach the
            // game through the reference stored here. It builds the seven pages, leaves the menu
            // closed and clears every debug option.
            this.AskMyAvatarGame = askmyavatar;

            this.mEnabled = false;

            //================================================================================
            //MAIN PAGE
            mDebugPage_MAIN.Init();
            mDebugPage_MAIN.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN;
            // Slots left unassigned stay null. DrawText skips them, so only the labels assigned
            // below take up rows.
            mDebugPage_MAIN.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_MAIN.mStrings[OPTION__TOGGLE_DEBUG_TEXT] = "Toggle Debug Text";
            mDebugPage_MAIN.mStrings[OPTION__TOGGLE_SUNBURN_STATS] = "Toggle Sunburn Stats";
            mDebugPage_MAIN.mStrings[OPTION__TOGGLE_FRAME_COUNTER] = "Toggle Frame Counter";
            mDebugPage_MAIN.mStrings[OPTION__TOGGLE_COLLISION_BOXES] = "Toggle Collision Boxes";
            // The divider is a real slot. It is counted and drawn and can be highlighted, but
            // selecting it does nothing.
            mDebugPage_MAIN.mStrings[OPTION__BLANK_LINE] = "-----------------------------------";
            // Slots 5 to 10 open sub-pages. ProcessSelect maps each index to the matching stored
            // page.
            mDebugPage_MAIN.mStrings[OPTION__MISC_PAGE] = "> MISC";
            mDebugPage_MAIN.mStrings[OPTION__AVATARS_PAGE] = "> AVATARS";
            mDebugPage_MAIN.mStrings[OPTION__CAMERA_PAGE] = "> CAMERA";
            mDebugPage_MAIN.mStrings[OPTION__ONLINE_PAGE] = "> ONLINE";
            mDebugPage_MAIN.mStrings[OPTION__PERFORMANCE_PAGE] = "> PERFORMANCE";
            mDebugPage_MAIN.mStrings[OPTION__QUESTIONS_PAGE] = "> QUESTIONS";

            //================================================================================
            //MISC PAGE
            mDebugPage_MISC.Init();
            mDebugPage_MISC.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__MISC;
            mDebugPage_MISC.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_MISC.mStrings[OPTION__TOGGLE_HUD] = "Toggle HUD";

            //================================================================================
            //AVATARS PAGE
            mDebugPage_AVATARS.Init();
            mDebugPage_AVATARS.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__AVATARS;
            mDebugPage_AVATARS.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_AVATARS.mStrings[OPTION__TOGGLE_DISABLE_AVATARS] = "Toggle Disable Avatars";
            mDebugPage_AVATARS.mStrings[OPTION__RESPAWN_ALL_AVATARS] = "Respawn All Avatars";

            //CAMERA PAGE
            mDebugPage_CAMERA.Init();
            mDebugPage_CAMERA.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA;
            mDebugPage_CAMERA.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_CAMERA.mStrings[OPTION__TOGGLE_FREE_CAM] = "Toggle Free Cam";

            //================================================================================
            //ONLINE PAGE
            mDebugPage_ONLINE.Init();
            mDebugPage_ONLINE.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__ONLINE;
            mDebugPage_ONLINE.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_ONLINE.mStrings[OPTION__ADD_RANDOM_SCORES] = "Add Random Scores";
            mDebugPage_ONLINE.mStrings[OPTION__DELETE_SCORE_FILE] = "Delete Score File";

            //================================================================================
            //PERFORMANCE PAGE
            mDebugPage_PERFORMANCE.Init();
            mDebugPage_PERFORMANCE.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__PERFORMANCE;
            mDebugPage_PERFORMANCE.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_PERFORMANCE.mStrings[OPTION__TOGGLE_SHADOWS] = "Toggle Shadows";
            mDebugPage_PERFORMANCE.mStrings[OPTION__PERFORMANCE_DISABLE_AVATARS] = "Disable Avatars";
            mDebugPage_PERFORMANCE.mStrings[OPTION__TOGGLE_WIRE_FRAME] = "Toggle Wire Frame";

            //================================================================================
            //QUESTIONS PAGE
            mDebugPage_QUESTIONS.Init();
            mDebugPage_QUESTIONS.mPageType = DebugMenu.eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS;
            mDebugPage_QUESTIONS.mStrings = new string[MAX_DEBUG_LINES_PER_PAGE];
            mDebugPage_QUESTIONS.mStrings[OPTION__VERIFY_ALL_QUESTIONS] = "Verify All Questions";
            mDebugPage_QUESTIONS.mStrings[OPTION__SIMULATE_ALL_QUESIONS] = "Simulate All Questions";
            // DrawText appends the index counter and the quoted question text to this label.
            mDebugPage_QUESTIONS.mStrings[OPTION__FORCE_QUESTION] = "Force Question: ";

            //================================================================================
            //================================================================================

            this.mCurrentDebugPage = mDebugPage_MAIN;

            // mCurrentDebugPage has just been copied from MAIN, so the first opening shows the
            // main page at cursor 0. All options start off.
            this.mDebugOption_ShowDebugInfo = false;
            this.mDebugOption_ShowSunburnStats = false;
            this.mDebugOption_FreeCam = false;
            this.mDebugOption_DisableAvatars = false;
            this.mDebugOption_DisableHUD = false;
        }

        //================================================================================
        //	Load/Unload
        //================================================================================
        public void LoadContent()
        {
            // Takes its texture from the game instead of loading one, and UnloadContent disposes
            // whatever is returned here.
            this.mFadeToBlackTexture = this.AskMyAvatarGame.GetFadeToBlackTexture();
        }

        public void UnloadContent()
        {
            // The null check and reset turn a second UnloadContent call, or one made before
            // LoadContent, into a no-op.
            if (this.mFadeToBlackTexture != null)
            {
                this.mFadeToBlackTexture.Dispose();
                this.mFadeToBlackTexture = null;
            }
        }

        //================================================================================
        //	Update
        //================================================================================
        public void Update(GameTime game_time)
        {
            if (!this.mEnabled)
            {
                return;
            }

            // UpdateDebugMenu checks mEnabled again and then only reads input. All menu changes
            // come from ProcessInput.
            this.UpdateDebugMenu(game_time);
        }

        private void UpdateDebugMenu(GameTime game_time)
        {
            if (!this.mEnabled)
            {
                return;
            }

            //================================================================================
            //Inputs
            this.ProcessInput(game_time);
        }

        //================================================================================
        //	Enable/Disable
        //================================================================================
        public void Enable()
        {
            this.mEnabled = true;
        }

        public void Disable()
        {
            this.mEnabled = false;
        }

        /// <summary>
        /// Flips the open state first, then changes audio only while the game state is
        /// GAMESTATE_GAME. In any other state, opening and closing leave audio as it is.
        /// </summary>
        public void Toggle()
        {
            this.mEnabled = !this.mEnabled;

            if (this.AskMyAvatarGame.GetGameState() != AskMyAvatarGame.Actions.GAMESTATE_GAME)
            {
                return;
            }

            if (this.mEnabled)
            {
                this.AskMyAvatarGame.mcAudioManager.StopAllAudioExceptMusic();
                this.AskMyAvatarGame.mcAudioManager.PauseAllAudio();
            }
            else
            {
                // Most menu actions close the menu through this method, so leaving after an action
                // restores audio the same way the Back button does.
                this.AskMyAvatarGame.mcAudioManager.ResumeAllAudio();
            }
        }

        public bool IsEnabled()
        {
            return this.mEnabled;
        }

        //================================================================================
        //	Draw
        //================================================================================
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Draws into a SpriteBatch the caller has already begun. The graphics argument is not
            // read.
            if (!this.mEnabled)
            {
                return;
            }

            Color normal_color = Color.White;
            Color selected_color = Color.Yellow;

            // The column's x comes from 400 passed through the game's resolution scaling. Rows use
            // START_Y_POS directly, so only the horizontal position adapts to resolution.
            int pos_x = (int)this.AskMyAvatarGame.CalculateHorizontalScreenPositionBasedOnResolution(400.0f);
            int pos_y = START_Y_POS;

            //Background
            float background_x = pos_x - 30.0f;
            // The background starts 30 px left of the text column and 30 px from the top of the
            // screen.
            float background_y = 30.0f;
            Color background_color = new Color(255, 255, 255, (int)BACKGROUND_TRANSPARENCY);
            sprite_batch.Draw(this.mFadeToBlackTexture, new Vector2(background_x, background_y), null, background_color, 0.0f, new Vector2(0.0f, 0.0f), BACKGROUND_SCALE, SpriteEffects.None, 0.0f);

            //Title
            string text = "";
            // A page type matching none of these leaves the title as the empty string.
            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN)
            {
                text = "------ MAIN ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MISC)
            {
                text = "------ MISC ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__AVATARS)
            {
                text = "------ AVATARS ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA)
            {
                text = "------ CAMERA ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__ONLINE)
            {
                text = "------ ONLINE ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__PERFORMANCE)
            {
                text = "------ PERFORMANCE ------";
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS)
            {
                text = "------ QUESTIONS ------";
            }

            // The title sits 35 px above the first row, at y = 80 − 35 = 45.
            Vector2 title_pos = new Vector2((float)pos_x, (float)(pos_y - 35));
            this.AskMyAvatarGame.DrawStringWithShadow(sprite_batch, this.AskMyAvatarGame.mcFont_18, text, title_pos, Color.White);

            //Lines
            this.mCurrentDebugPage.mTotalLines = 0;
            // mTotalLines was zeroed just above and is rebuilt here each frame. ProcessInput reads
            // it on the next Update to wrap the cursor.
            for (int i = 0; i < MAX_DEBUG_LINES_PER_PAGE; i++)
            {
                if (this.mCurrentDebugPage.mStrings[i] == null)
                {
                    continue;
                }

                Color line_color = normal_color;
                // The cursor is compared with the slot index, not the drawn row number.
                // Highlighting matches what is shown only while labels fill their slots from 0
                // without gaps.
                if (this.mCurrentDebugPage.mCurrentLine == i)
                {
                    line_color = selected_color;
                }

                text = this.mCurrentDebugPage.mStrings[i];

                // On the QUESTIONS page, only the Force Question slot gets live text.
                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS && i == OPTION__FORCE_QUESTION)
                {
                    string question_text = "<NONE>";
                    // With the invalid index the line shows <NONE>. Otherwise the question manager
                    // supplies the text for that index, which is wrapped in quotes.
                    if (this.mForceQuestionIndex != Globals.INVALID_QUESTION_INDEX)
                    {
                        question_text = "'" + this.AskMyAvatarGame.mPlayField.mQuestionManager.GetQuestionFromIndex(this.mForceQuestionIndex, false, true) + "'";
                    }

                    // The counter shows index + 1, so index 4 reads "< 5 / " followed by
                    // Globals.MAX_QUESTIONS, then two newlines and the question. This is the
                    // page's last slot, so its extra lines spill below all other rows.
                    text = text + "< " + (this.mForceQuestionIndex + 1) + " / " + Globals.MAX_QUESTIONS + " >\n\n" + question_text;
                }

                // Drawing a black copy one pixel down and right, then the coloured copy on top,
                // gives each row a drop shadow.
                sprite_batch.DrawString(this.AskMyAvatarGame.mcFont_12, text, new Vector2((float)(pos_x + 1), (float)(pos_y + 1)), Color.Black);
                sprite_batch.DrawString(this.AskMyAvatarGame.mcFont_12, text, new Vector2((float)pos_x, (float)pos_y), line_color);

                this.mCurrentDebugPage.mTotalLines++;
                // Rows advance only for drawn labels, so null slots take no vertical space.
                pos_y += VERT_LINE_LEN;
            }
        }

        //================================================================================
        //	Inputs
        //================================================================================
        private void ProcessInput(GameTime game_time)
        {
            //BACK
            if (this.AskMyAvatarGame.KeyWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mKey) ||
                this.AskMyAvatarGame.ButtonWasJustPressed(this.AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mButton))
            {
                // Back is tested before, and apart from, the other inputs. After leaving a
                // sub-page, the same frame still tests the direction and select inputs against the
                // main page.
                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MISC ||
                    this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__AVATARS ||
                    this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA ||
                    this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__ONLINE ||
                    this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__PERFORMANCE ||
                    this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS)
                {
                    // Copying the stored main page also brings back the cursor that
                    // StoreCurrentLine saved there.
                    this.mCurrentDebugPage = this.mDebugPage_MAIN;
                }
                else
                {
                    // Back on MAIN closes the menu. The return stops the remaining inputs from
                    // acting on a menu that is now closed.
                    this.Toggle();
                    return;
                }
            }

            //DOWN
            if (this.AskMyAvatarGame.IsUsersInputRequest_DOWN())
            {
                if (this.mCurrentDebugPage.mCurrentLine < (this.mCurrentDebugPage.mTotalLines - 1))
                {
                    this.mCurrentDebugPage.mCurrentLine++;
                }
                else //Loop around to zero
                {
                    this.mCurrentDebugPage.mCurrentLine = 0;
                }

                //Store current debug page line
                this.StoreCurrentLine();
            }
            //UP
            else if (this.AskMyAvatarGame.IsUsersInputRequest_UP())
            {
                if (this.mCurrentDebugPage.mCurrentLine > 0)
                {
                    this.mCurrentDebugPage.mCurrentLine--;
                }
                else //Loop around to end
                {
                    this.mCurrentDebugPage.mCurrentLine = this.mCurrentDebugPage.mTotalLines - 1;
                }

                //Store current debug page line
                this.StoreCurrentLine();
            }
            //LEFT
            else if (this.AskMyAvatarGame.IsUsersInputRequest_LEFT())
            {
                // LEFT and RIGHT do nothing on MAIN. On the other pages they change only the
                // forced question index.
                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN)
                {
                    return;
                }

                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS && this.mCurrentDebugPage.mCurrentLine == OPTION__FORCE_QUESTION)
                {
                    // LEFT decrements down to Globals.INVALID_QUESTION_INDEX, then wraps to 500.
                    // RIGHT climbs to 500 and stops there without wrapping.
                    if (this.mForceQuestionIndex > Globals.INVALID_QUESTION_INDEX)
                    {
                        this.mForceQuestionIndex--;
                    }
                    else
                    {
                        this.mForceQuestionIndex = 500;
                    }
                }
            }
            //RIGHT
            else if (this.AskMyAvatarGame.IsUsersInputRequest_RIGHT())
            {
                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN)
                {
                    return;
                }

                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA)
                {
                    return;
                }

                if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS && this.mCurrentDebugPage.mCurrentLine == OPTION__FORCE_QUESTION && this.mForceQuestionIndex < 500)
                {
                    this.mForceQuestionIndex++;
                }
            }
            //SELECT
            else if (this.AskMyAvatarGame.KeyWasJustPressed(Keys.Enter) || this.AskMyAvatarGame.ButtonWasJustPressed(Buttons.A))
            {
                // Select is fixed to Enter and the A button. Back, by contrast, reads the key and
                // button stored in mFeaturesInterface.
                this.ProcessSelect(game_time);
            }
        }

        /// <summary>
        /// Without this write-back, the stored page keeps its old cursor, so leaving a page and
        /// coming back would lose the highlight. Page types are exclusive, so at most one branch
        /// below runs, even though the first two tests are separate ifs.
        /// </summary>
        private void StoreCurrentLine()
        {
            // Writes mCurrentDebugPage's cursor back into the matching stored page.
            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN)
            {
                this.mDebugPage_MAIN.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }

            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MISC)
            {
                this.mDebugPage_MISC.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }

            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__AVATARS)
            {
                this.mDebugPage_AVATARS.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA)
            {
                this.mDebugPage_CAMERA.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__ONLINE)
            {
                this.mDebugPage_ONLINE.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__PERFORMANCE)
            {
                this.mDebugPage_PERFORMANCE.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS)
            {
                this.mDebugPage_QUESTIONS.mCurrentLine = this.mCurrentDebugPage.mCurrentLine;
            }
        }

        /// <summary>
        /// Acts on the highlighted slot of the current page. On MAIN, slots 0 to 3 flip a setting
        /// and close the menu, slots 5 to 10 switch pages and keep it open, and the divider does
        /// nothing. The return that follows keeps a MAIN cursor away from the sub-page checks.
        /// </summary>
        private void ProcessSelect(GameTime game_time)
        {
            //MAIN
            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MAIN)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_DEBUG_TEXT)
                {
                    this.mDebugOption_ShowDebugInfo = !this.mDebugOption_ShowDebugInfo;
                    // A garbage collection is requested only when debug info is switched off, not
                    // when it is switched on.
                    if (!this.mDebugOption_ShowDebugInfo)
                    {
                        this.AskMyAvatarGame.Request_GarbageCollection();
                    }
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_SUNBURN_STATS)
                {
                    this.mDebugOption_ShowSunburnStats = !this.mDebugOption_ShowSunburnStats;
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_FRAME_COUNTER)
                {
                    this.AskMyAvatarGame.ToggleFrameRateCounter();
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_COLLISION_BOXES)
                {
                    this.AskMyAvatarGame.ToggleCollisionBoxes();
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__MISC_PAGE)
                {
                    // Entering a sub-page copies its stored struct, which brings back the cursor
                    // it had when last left.
                    this.mCurrentDebugPage = this.mDebugPage_MISC;
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__AVATARS_PAGE)
                {
                    this.mCurrentDebugPage = this.mDebugPage_AVATARS;
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__CAMERA_PAGE)
                {
                    this.mCurrentDebugPage = this.mDebugPage_CAMERA;
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__ONLINE_PAGE)
                {
                    this.mCurrentDebugPage = this.mDebugPage_ONLINE;
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__PERFORMANCE_PAGE)
                {
                    this.mCurrentDebugPage = this.mDebugPage_PERFORMANCE;
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__QUESTIONS_PAGE)
                {
                    this.mCurrentDebugPage = this.mDebugPage_QUESTIONS;
                }
                return;
            }

            //MISC
            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__MISC && this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_HUD)
            {
                // MISC sits in its own if, outside the else-if chain that follows. Page types are
                // exclusive, so only one block acts.
                this.mDebugOption_DisableHUD = !this.mDebugOption_DisableHUD;
                this.Toggle();
            }

            //AVATARS
            if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__AVATARS)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_DISABLE_AVATARS)
                {
                    this.mDebugOption_DisableAvatars = !this.mDebugOption_DisableAvatars;
                    // Turning avatars back on also calls SpawnAllAvatars after re-enabling them,
                    // which the Respawn option does as well.
                    if (this.mDebugOption_DisableAvatars)
                    {
                        this.AskMyAvatarGame.DisableAllAvatars_ExceptPlayer();
                    }
                    else
                    {
                        this.AskMyAvatarGame.EnableAllAvatars_ExceptPlayer();
                        this.AskMyAvatarGame.mAvatarManager.mAvatarLoader.SpawnAllAvatars();
                    }
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__RESPAWN_ALL_AVATARS)
                {
                    this.AskMyAvatarGame.mAvatarManager.mAvatarLoader.SpawnAllAvatars();
                    this.Toggle();
                }
            }
            //CAMERA
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__CAMERA)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_FREE_CAM)
                {
                    this.mDebugOption_FreeCam = !this.mDebugOption_FreeCam;
                    if (this.mDebugOption_FreeCam)
                    {
                        this.AskMyAvatarGame.FreeCamEnabled();
                        // The visible distance is raised only when free cam is switched on.
                        // Switching it off leaves the value at 5000.
                        this.AskMyAvatarGame.mEnvironment.VisibleDistance = 5000.0f;
                    }
                    else
                    {
                        this.AskMyAvatarGame.FreeCamDisabled();
                    }
                    this.Toggle();
                }
            }
            //ONLINE
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__ONLINE)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__ADD_RANDOM_SCORES)
                {
                    this.AskMyAvatarGame.DEBUG_PopulateRandomScoreEntries();
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__DELETE_SCORE_FILE)
                {
                    this.AskMyAvatarGame.DEBUG_DeleteScoreFile();
                    this.Toggle();
                }
            }
            //PERFORMANCE
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__PERFORMANCE)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_SHADOWS)
                {
                    this.AskMyAvatarGame.ToggleShadows();
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__PERFORMANCE_DISABLE_AVATARS)
                {
                    // Unlike the AVATARS page, this always disables the other avatars, and the
                    // flag says so.
                    this.AskMyAvatarGame.DisableAllAvatars_ExceptPlayer();
                    // The flag is set rather than flipped. The AVATARS page then sees the avatars
                    // as disabled, and its next selection re-enables them.
                    this.mDebugOption_DisableAvatars = true;
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__TOGGLE_WIRE_FRAME)
                {
                    BaseRenderManager render_manager = this.AskMyAvatarGame.mSceneInterface.RenderManager as BaseRenderManager;
                    // Any fill mode other than Solid, not only WireFrame, switches back to Solid.
                    if (render_manager.RenderFillMode == FillMode.Solid)
                    {
                        render_manager.RenderFillMode = FillMode.WireFrame;
                    }
                    else
                    {
                        render_manager.RenderFillMode = FillMode.Solid;
                    }
                    this.Toggle();
                }
            }
            //QUESTIONS
            else if (this.mCurrentDebugPage.mPageType == eDebugPageTypes.DEBUG_PAGE_TYPE__QUESTIONS)
            {
                if (this.mCurrentDebugPage.mCurrentLine == OPTION__VERIFY_ALL_QUESTIONS)
                {
                    this.AskMyAvatarGame.DEBUG_VerifyAllQuestions();
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__FORCE_QUESTION)
                {
                    // Selecting this line only closes the menu. The chosen index stays in
                    // mForceQuestionIndex, which is a public field.
                    this.Toggle();
                }
                else if (this.mCurrentDebugPage.mCurrentLine == OPTION__SIMULATE_ALL_QUESIONS)
                {
                    // game_time is passed down from Update through ProcessInput and ProcessSelect.
                    // This is the only action here that uses it.
                    this.AskMyAvatarGame.mPlayField.mQuestionManager.DEBUG_SimulateQuestionsAnswers(game_time);
                    this.Toggle();
                }
            }
        }
    }
}
