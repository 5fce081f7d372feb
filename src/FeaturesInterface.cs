using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AskMyAvatar
{
    /// <summary>
    /// The keyboard key and pad button of each feature the player uses, with the prompt that
    /// ButtonsUI draws for it (a key image with the key's name when on keyboard, else the pad
    /// button's image, then the feature's label).
    /// </summary>
    public class FeaturesInterface
    {
        AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        public struct tFeaturesInterfaceInfo
        {
            public Keys mKey;
            public Buttons mButton;
            public ButtonsUI.eButtons mButtonTextureEnum;
            public ButtonsUI.eKeyTextureSize mKeyTextureSize;
            // Drawn over the blank key image; Enter and Backspace have their own images, so theirs
            // is empty.
            public string mKeyString;
            public string mFeatureText;

            public tFeaturesInterfaceInfo(Keys key, Buttons button, ButtonsUI.eButtons button_texture, ButtonsUI.eKeyTextureSize key_texture_size, string key_string, string feature_text)
            {
                mKey = key;
                mButton = button;
                mButtonTextureEnum = button_texture;
                mKeyTextureSize = key_texture_size;
                mKeyString = key_string;
                mFeatureText = feature_text;
            }
        }

        public tFeaturesInterfaceInfo mFeaturesInterface_Back;
        public tFeaturesInterfaceInfo mFeaturesInterface_Yes;
        public tFeaturesInterfaceInfo mFeaturesInterface_No;
        public tFeaturesInterfaceInfo mFeaturesInterface_Throw;
        public tFeaturesInterfaceInfo mFeaturesInterface_FilterScoreboards;
        public tFeaturesInterfaceInfo mFeaturesInterface_Select;
        // closes the message and stats dialogs
        public tFeaturesInterfaceInfo mFeaturesInterface_OK;

        public ButtonsUI mButtonsUI;

        /////////////////////////////////////////////////////////////////////////
        //
        // Escape is left to the pause key, so Back is Backspace on the keyboard.
        //
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;

            ButtonsUI.eKeyTextureSize small = ButtonsUI.eKeyTextureSize.KEY_TEXTURE_SIZE__SMALL;
            mFeaturesInterface_Back = new tFeaturesInterfaceInfo(Keys.Back, Buttons.B, ButtonsUI.eButtons.BUTTON_B, small, "", "BACK");
            mFeaturesInterface_Yes = new tFeaturesInterfaceInfo(Keys.Y, Buttons.A, ButtonsUI.eButtons.BUTTON_A, small, "Y", "YES");
            mFeaturesInterface_No = new tFeaturesInterfaceInfo(Keys.N, Buttons.B, ButtonsUI.eButtons.BUTTON_B, small, "N", "NO");
            mFeaturesInterface_Throw = new tFeaturesInterfaceInfo(Keys.Space, Buttons.X, ButtonsUI.eButtons.BUTTON_X, ButtonsUI.eKeyTextureSize.KEY_TEXTURE_SIZE__LARGE, "SPACE", "THROW");
            mFeaturesInterface_FilterScoreboards = new tFeaturesInterfaceInfo(Keys.F, Buttons.Y, ButtonsUI.eButtons.BUTTON_Y, small, "F", "FILTER");
            mFeaturesInterface_Select = new tFeaturesInterfaceInfo(Keys.Enter, Buttons.A, ButtonsUI.eButtons.BUTTON_A, small, "", "SELECT");
            mFeaturesInterface_OK = new tFeaturesInterfaceInfo(Keys.Enter, Buttons.A, ButtonsUI.eButtons.BUTTON_A, small, "", "OK");

            mButtonsUI = new ButtonsUI();
            mButtonsUI.Initialize(askmyavatar);
        } // end function Initialize

        //
        // after the fonts are loaded (ButtonsUI picks its font here)
        //
        public void LoadContent()
        {
            mButtonsUI.LoadContent();
        } // end function LoadContent

        public void DrawButton(SpriteBatch sprite_batch, tFeaturesInterfaceInfo feature, Int32 x_pos, Int32 y_pos, Color color)
        {
            mButtonsUI.DrawButton(sprite_batch, feature, x_pos, y_pos, color);
        } // end function DrawButton

        //
        // the feature's key or its pad button was pressed this frame
        //
        public bool WasJustPressed(tFeaturesInterfaceInfo feature)
        {
            return AskMyAvatarGame.KeyWasJustPressed(feature.mKey) || AskMyAvatarGame.ButtonWasJustPressed(feature.mButton);
        } // end function WasJustPressed
    }
}
