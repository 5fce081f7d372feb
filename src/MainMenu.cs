/*
 * Runs the main menu each frame: Update does nothing while a fade, message dialog or debug menu is
 * active, hands over to Scoreboards while they are open, and otherwise moves the selection or acts
 * on Back and select. The list of lines is rebuilt on every Update and DrawText from the trial
 * state, so the stored selection can point past its end and is clamped wherever it is read. Select
 * matches the chosen line by its text, which leads to the loading screen, the scoreboards, a
 * question prompt, a purchase or an exit fade.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// The menu after PRESS START: play, the scoreboards, ask a question of your own, buy the
    /// game (trial only) and exit. Back returns to PRESS START.
    /// </summary>
    public class MainMenu
    {
        /////////////////////////////////////////////////////////////////
        //
        private const int FADE__EXIT_GAME = 7;
        private const float MENU_TOP = 0.35f;
        private const int TEXT_LINE_CARRIAGE = 50;
        //
        public const string MENU_PLAY = "PLAY";
        public const string MENU_SCOREBOARDS = "SCOREBOARDS";
        public const string MENU_ASK_A_QUESTION = "ASK A QUESTION";
        public const string MENU_BUY_GAME = "BUY GAME!";
        public const string MENU_EXIT = "EXIT";
        //
        AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        public Scoreboards mScoreboards;
        public int mCurrentLineSelected;
        private bool mScoreboardsEnabled;
        //
        /////////////////////////////////////////////////////////////////

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
            mScoreboards = new Scoreboards();
            mScoreboards.Initialize(AskMyAvatarGame);
        }
        //
        public void LoadContent()
        {
            mScoreboards.LoadContent();
        }
        //
        public void Enter()
        {
            mCurrentLineSelected = 0;
            mScoreboardsEnabled = false;
            // Reset runs here as well as on choosing SCOREBOARDS, so each visit starts the
            // scoreboards fresh.
            mScoreboards.Reset();
        }
        //
        /// <summary>
        /// The lines on offer now: BUY GAME! only in trial.
        /// </summary>
        public string[] GetMenuLines()
        {
            if (AskMyAvatarGame.IsTrialMode())
            {
                return new string[] { MENU_PLAY, MENU_SCOREBOARDS, MENU_ASK_A_QUESTION, MENU_BUY_GAME, MENU_EXIT };
            }
            return new string[] { MENU_PLAY, MENU_SCOREBOARDS, MENU_ASK_A_QUESTION, MENU_EXIT };
        }
        //
        public void Update(GameTime game_time)
        {
            if (AskMyAvatarGame.IsFadeToBlackSystemActive() || AskMyAvatarGame.IsMessageDialogEnabled() || AskMyAvatarGame.IsDebugMenuActive())
                return;
            //
            if (mScoreboardsEnabled)
            {
                // Scoreboards stay up for as long as their Update returns true; false hands input
                // back to the menu lines on the next frame.
                mScoreboardsEnabled = mScoreboards.Update(game_time);
                return;
            }
            //
            string[] lines = GetMenuLines();
            if (AskMyAvatarGame.IsUsersInputRequest_DOWN())
            {
                // Wraps around: with four lines, DOWN from 3 gives (3 + 1) % 4 = 0.
                mCurrentLineSelected = (mCurrentLineSelected + 1) % lines.Length;
                AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());
            }
            else if (AskMyAvatarGame.IsUsersInputRequest_UP())
            {
                // Adding Length - 1 instead of subtracting 1 keeps the value from going negative:
                // UP from 0 with four lines gives (0 + 3) % 4 = 3.
                mCurrentLineSelected = (mCurrentLineSelected + lines.Length - 1) % lines.Length;
                AskMyAvatarGame.mcAudioManager.Play3DCue("OptionNavigation", AskMyAvatarGame.GetAudioCameraObject());
            }
            else if (AskMyAvatarGame.KeyWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mKey)
                || AskMyAvatarGame.ButtonWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Back.mButton))
            {
                AskMyAvatarGame.mcAudioManager.Play3DCue("BackSelection", AskMyAvatarGame.GetAudioCameraObject());
                AskMyAvatarGame.mGameTransitioners.TransitionFromMainMenuToPressStartScreen(game_time);
            }
            else if (AskMyAvatarGame.KeyWasJustPressed(Keys.Enter) || AskMyAvatarGame.ButtonWasJustPressed(Buttons.A))
            {
                AskMyAvatarGame.FlushKeyboardAndController();
                AskMyAvatarGame.mcAudioManager.Play3DCue("OptionSelection", AskMyAvatarGame.GetAudioCameraObject());
                // If the trial ended while EXIT was selected at index 4, the list now has four
                // lines and Math.Min picks index 3, which is EXIT again.
                Select(lines[Math.Min(mCurrentLineSelected, lines.Length - 1)], game_time);
            }
        } // end function Update(GameTime game_time)
        //
        public void Select(string line, GameTime game_time)
        {
            // The displayed text is also the match key, so changing a MENU_ constant changes both
            // the label and which branch it reaches.
            if (line == MENU_PLAY)
            {
                AskMyAvatarGame.mGameTransitioners.TransitionFromMainMenuToLoadingScreen(game_time);
            }
            else if (line == MENU_SCOREBOARDS)
            {
                mScoreboards.Reset();
                mScoreboardsEnabled = true;
            }
            else if (line == MENU_ASK_A_QUESTION)
            {
                AskMyAvatarGame.mPlayField.mQuestionManager.PromptForQuestion();
            }
            else if (line == MENU_BUY_GAME && AskMyAvatarGame.CanUserBuyGame())
            {
                AskMyAvatarGame.BuyGame();
            }
            else if (line == MENU_EXIT)
            {
                // Exit goes through a fade with code 7 rather than through GameTransitioners.
                AskMyAvatarGame.DoFadeToBlack(FADE__EXIT_GAME);
            }
        } // end function Select(string line, GameTime game_time)
        //
        public bool IsScoreboardsEnabled()
        {
            return mScoreboardsEnabled;
        }
        //
        public void DrawText(SpriteBatch sprite_batch)
        {
            if (mScoreboardsEnabled)
            {
                mScoreboards.DrawText(sprite_batch);
                return;
            }
            //
            string[] lines = GetMenuLines();
            int x = AskMyAvatarGame.SCREEN_WIDTH_CENTER - 150;
            // Lines start at 35% of screen height, 50 pixels apart, 150 pixels left of centre;
            // with a 720 high screen and five lines, the first is at y 252 and the gamer tag, one
            // empty line below the last, at 252 + 6 * 50 = 552.
            int y = (int)(AskMyAvatarGame.gScreenSize_Height * MENU_TOP);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_36, "Ask My Avatar (Winter)", new Vector2(x - 60, y - 120), Color.White);
            for (int i = 0; i < lines.Length; i++)
            {
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_24, lines[i], new Vector2(x, y + (i * TEXT_LINE_CARRIAGE)), Color.White);
            }
            // The selector uses the same clamp as Update, so it sits on the line that a select
            // would act on.
            AskMyAvatarGame.DrawFESelector_MainMenu(sprite_batch, x - 40, y + (Math.Min(mCurrentLineSelected, lines.Length - 1) * TEXT_LINE_CARRIAGE));
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, AskMyAvatarGame.GetSignedInGamerTag(), new Vector2(x, y + ((lines.Length + 1) * TEXT_LINE_CARRIAGE)), Color.LightGray);
        } // end function DrawText(SpriteBatch sprite_batch)
        // end class MainMenu
    }
}
