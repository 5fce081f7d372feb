using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AskMyAvatar
{
    /// <summary>
    /// Asks yes or no over the pause menu; Yes runs the action it was opened with, either answer
    /// closes it.
    /// </summary>
    public class ConfirmationDialog : MessageDialog
    {
        Action mYesAction;

        public void Enable(string message, string header, Action yes_action)
        {
            mYesAction = yes_action;
            Enable(message, header);
        } // end function Enable

        protected override bool IsCovered()
        {
            return false;
        } // end function IsCovered

        protected override void ProcessInput(GameTime game_time)
        {
            FeaturesInterface features = AskMyAvatarGame.mFeaturesInterface;
            if (features.WasJustPressed(features.mFeaturesInterface_Yes))
            {
                Disable();
                mYesAction();
            }
            else if (features.WasJustPressed(features.mFeaturesInterface_No))
            {
                Disable();
            }
        } // end function ProcessInput

        protected override void DrawButtons(SpriteBatch sprite_batch, int x, int y, int width, Color color)
        {
            AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Yes, x + (int)(width * BUTTON_1_POSITION_X), y, color);
            AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_No, x + (int)(width * BUTTON_2_POSITION_X), y, color);
        } // end function DrawButtons
    }
}
