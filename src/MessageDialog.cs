using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AskMyAvatar
{
    /// <summary>
    /// A header and a message in the dialog box, up until the player confirms with OK (or the
    /// Yes key). The stats and confirmation dialogs are drawn and read the same way.
    /// </summary>
    public class MessageDialog
    {
        AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        bool mEnabled = false;
        // The press that opened the dialog is still "just pressed" in that frame, so the first
        // update after Enable takes no input.
        bool mSkipInput = false;
        public string mHeaderText = "";
        public string mMessageText = "";
        Texture2D mDialogBackground;

        // Screen-height fraction for the dialog's top edge: above the avatar dialog, which stays
        // drawn (faded) under the stats dialog.
        float DIALOG_Y = 0.3f;
        // Offsets inside the dialog are fractions of the scaled texture, as in AvatarDialog.
        float HEADER_POSITION_X = 0.055f;
        float HEADER_POSITION_Y = 0.02f;
        float MESSAGE_POSITION_X = 0.08f;
        float[] MESSAGE_POSITION_Y_BY_LINES = { 0.3f, 0.25f, 0.21f };
        protected float BUTTON_1_POSITION_X = 0.61f;
        protected float BUTTON_2_POSITION_X = 0.81f;
        float BUTTON_POSITION_Y = 0.535f;

        /////////////////////////////////////////////////////////////////////////
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
            mEnabled = false;
            mSkipInput = false;
        } // end function Initialize

        public void LoadContent()
        {
            AskMyAvatarGame.JustLoadObjectProperly(ref mDialogBackground, @"Textures/DialogBoxes/AvatarDialog");
        } // end function LoadContent

        public void Enable(string message, string header)
        {
            mMessageText = message;
            mHeaderText = header;
            mEnabled = true;
            mSkipInput = true;
        } // end function Enable

        //
        // Flushes the input, so the press that closed the dialog is not read again by what is
        // under it.
        //
        public void Disable()
        {
            mEnabled = false;
            AskMyAvatarGame.FlushKeyboardAndController();
        } // end function Disable

        public bool IsEnabled()
        {
            return mEnabled;
        } // end function IsEnabled

        //
        // The pause menu covers the message and stats dialogs; the confirmation dialog is asked
        // from the pause menu and sits on top of it.
        //
        protected virtual bool IsCovered()
        {
            return AskMyAvatarGame.IsPauseMenuEnabled();
        } // end function IsCovered

        /////////////////////////////////////////////////////////////////////////
        public void Update(GameTime game_time)
        {
            if (!mEnabled || IsCovered() || AskMyAvatarGame.IsFadingToBlack())
                return;

            if (mSkipInput)
            {
                mSkipInput = false;
                return;
            }

            ProcessInput(game_time);
        } // end function Update

        protected virtual void ProcessInput(GameTime game_time)
        {
            FeaturesInterface features = AskMyAvatarGame.mFeaturesInterface;
            if (features.WasJustPressed(features.mFeaturesInterface_OK) || AskMyAvatarGame.KeyWasJustPressed(features.mFeaturesInterface_Yes.mKey))
            {
                Close(game_time);
            }
        } // end function ProcessInput

        protected virtual void Close(GameTime game_time)
        {
            Disable();
        } // end function Close

        /////////////////////////////////////////////////////////////////////////
        public void DrawText(SpriteBatch sprite_batch)
        {
            if (!mEnabled)
                return;

            // Half-faded, as AvatarDialog is, while something covers it and it takes no input.
            Color color = Color.White;
            Color text_color = Color.Black;
            if (IsCovered())
            {
                color.A = 130;
                text_color.A = 130;
            }

            int height = AskMyAvatarGame.CalculateHeightBasedOnResolution_ForHighResTextures(mDialogBackground.Height);
            int width = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mDialogBackground.Width);
            int x = AskMyAvatarGame.SCREEN_WIDTH_CENTER - (width / 2);
            int y = (int)(AskMyAvatarGame.gScreenSize_Height * DIALOG_Y);
            sprite_batch.Draw(mDialogBackground, new Rectangle(x, y, width, height), null, color);

            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_18, mHeaderText, new Vector2(x + (width * HEADER_POSITION_X), y + (height * HEADER_POSITION_Y)), text_color);

            // More than three lines start where three do.
            int num_lines = Math.Min(mMessageText.Split('\n').Length, MESSAGE_POSITION_Y_BY_LINES.Length);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_12, mMessageText, new Vector2(x + (width * MESSAGE_POSITION_X), y + (height * MESSAGE_POSITION_Y_BY_LINES[num_lines - 1])), text_color);

            DrawButtons(sprite_batch, x, y + (int)(height * BUTTON_POSITION_Y), width, color);
        } // end function DrawText

        //
        // One OK button, where AvatarDialog draws its No.
        //
        protected virtual void DrawButtons(SpriteBatch sprite_batch, int x, int y, int width, Color color)
        {
            AskMyAvatarGame.mFeaturesInterface.DrawButton(sprite_batch, AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_OK, x + (int)(width * BUTTON_2_POSITION_X), y, color);
        } // end function DrawButtons
    }
}
