/*
 * Carries out screen changes in two calls: the first starts a fade to black tagged with a return
 * code, and the fade system calls the same transition back once the screen is black, when it sets
 * the game state and starts or stops the game's subsystems. Game start and game end are the two
 * heavy paths: TransitionFromMainMenuToGame brings up avatars, play field, HUD, online session,
 * weather, music and presence, and EndGame tears these down before either way out of the game.
 * EnterPressStartScreen and EnterMainMenu are the shared landings, and each way back to PRESS
 * START also signs the player out.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// The seven screen changes. Called while the screen is showing, each starts a fade to black
    /// with its FadeToBlackSystem return code; the fade calls it again once the screen is fully
    /// black, and then it swaps the screens underneath.
    /// </summary>
    public class GameTransitioners
    {
        /////////////////////////////////////////////////////////////////
        //
        private const int FADE__SPLASH_TO_PRESS_START = 1;
        private const int FADE__PRESS_START_TO_MAIN_MENU = 2;
        private const int FADE__MAIN_MENU_TO_PRESS_START = 3;
        private const int FADE__MAIN_MENU_TO_LOADING = 4;
        private const int FADE__MAIN_MENU_TO_GAME = 5;
        private const int FADE__GAME_TO_MAIN_MENU = 6;
        /// <summary>
        /// Code 7 is MainMenu's exit fade, so these codes pass over it; each return code here
        /// stands for one change.
        /// </summary>
        private const int FADE__GAME_TO_PRESS_START = 8;
        //
        AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        /////////////////////////////////////////////////////////////////

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
        }
        //
        /// <summary>
        /// True when the caller only asked for the change: the fade is started and the change
        /// itself waits for the screen to be black.
        /// </summary>
        private bool StartFadeUnlessBlack(int fade_to_black_return_function)
        {
            // The caller goes on only when the screen is fully black and a fade to black is still
            // running, which is the state of the fade's callback; a black screen with no fade
            // running starts a new fade instead.
            if (AskMyAvatarGame.mFadeToBlackSystem.IsFullyBlack() && AskMyAvatarGame.IsFadingToBlack())
            {
                return false;
            }
            AskMyAvatarGame.DoFadeToBlack(fade_to_black_return_function);
            return true;
        }
        //
        public void TransitionFromSplashScreenToPressStartScreen(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__SPLASH_TO_PRESS_START)) return;
            //
            EnterPressStartScreen();
        }
        //
        public void TransitionFromPressStartScreenToMainMenu(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__PRESS_START_TO_MAIN_MENU)) return;
            //
            EnterMainMenu();
        }
        //
        public void TransitionFromMainMenuToPressStartScreen(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__MAIN_MENU_TO_PRESS_START)) return;
            //
            AskMyAvatarGame.mOnlineManager.SignPlayerOut();
            EnterPressStartScreen();
        }
        //
        public void TransitionFromMainMenuToLoadingScreen(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__MAIN_MENU_TO_LOADING)) return;
            //
            AskMyAvatarGame.SetGameState(AskMyAvatarGame.Actions.GAMESTATE_LOADING_SCREEN);
        }
        //
        public void TransitionFromMainMenuToGame(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__MAIN_MENU_TO_GAME)) return;
            //
            AskMyAvatarGame.SetGameState(AskMyAvatarGame.Actions.GAMESTATE_GAME);
            // The play field is set ready before the subsystems start their new game, and the
            // pause menu is toggled last, after all of them have started.
            AskMyAvatarGame.mPlayField.SetPlayFieldStateReady();
            AskMyAvatarGame.mAvatarManager.Game_StartNew(game_time);
            AskMyAvatarGame.mPlayField.Game_StartNew(game_time);
            AskMyAvatarGame.mHUD.Game_StartNew(game_time);
            AskMyAvatarGame.mOnlineManager.GameStart(game_time);
            // Paired with SetSleepDurationTime_ForMenus in EndGame, so the online sleep time
            // follows whether a game is running.
            AskMyAvatarGame.mOnlineManager.SetSleepDurationTime_ForGame();
            AskMyAvatarGame.mWeatherManager.Enable();
            AskMyAvatarGame.mcAudioManager.PlayMusic();
            AskMyAvatarGame.SetRichPresence(GamerPresenceMode.InGame);
            // The game opens with the pause menu up.
            AskMyAvatarGame.mPauseMenu.Toggle(game_time);
        }
        //
        public void TransitionFromGameToMainMenu(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__GAME_TO_MAIN_MENU)) return;
            //
            EndGame(game_time);
            EnterMainMenu();
        }
        //
        public void TransitionFromGameToPressStartScreen(GameTime game_time)
        {
            if (StartFadeUnlessBlack(FADE__GAME_TO_PRESS_START)) return;
            //
            EndGame(game_time);
            AskMyAvatarGame.mOnlineManager.SignPlayerOut();
            EnterPressStartScreen();
        }
        //
        public void EndGame(GameTime game_time)
        {
            // Disable is reached only when the pause menu is open.
            if (AskMyAvatarGame.mPauseMenu.IsEnabled())
            {
                AskMyAvatarGame.mPauseMenu.Disable(game_time);
            }
            AskMyAvatarGame.mPlayField.Game_End(game_time);
            AskMyAvatarGame.mAvatarManager.Game_End(game_time);
            AskMyAvatarGame.mOnlineManager.GameEnd();
            AskMyAvatarGame.DisableWeather();
            AskMyAvatarGame.mcAudioManager.StopAllAudio();
            AskMyAvatarGame.mOnlineManager.SetSleepDurationTime_ForMenus();
        }
        //
        public void EnterPressStartScreen()
        {
            AskMyAvatarGame.SetGameState(AskMyAvatarGame.Actions.GAMESTATE_PRESS_START_SCREEN);
            // Both PRESS START flags are cleared so the screen waits for a new press and sign-in
            // rather than moving on from earlier ones.
            AskMyAvatarGame.mPressStartPressed = false;
            AskMyAvatarGame.mPressStartSignedIn = false;
            AskMyAvatarGame.mPlayField.SetPlayFieldStateReady();
        }
        //
        private void EnterMainMenu()
        {
            AskMyAvatarGame.SetGameState(AskMyAvatarGame.Actions.GAMESTATE_MAIN_MENU);
            // Enter puts the selection back on the first line and closes the scoreboards each time
            // the menu is entered.
            AskMyAvatarGame.mMainMenu.Enter();
            AskMyAvatarGame.SetRichPresence(GamerPresenceMode.AtMenu);
        }
        // end class GameTransitioners
    }
}
