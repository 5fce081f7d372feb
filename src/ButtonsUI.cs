/*
 * Loads the controller and keyboard glyph textures shown in the on-screen button prompts, records
 * each glyph's draw size, and draws a glyph with its labels. The call order is Initialize, then
 * LoadContent, then DrawButton. LoadContentBasedOnResolution loads every texture and then calls
 * SetVarsBasedOnResolution, which reads each texture's Width and Height and picks the font, text
 * offset and prompt row Y. VideoResolutionChanged reruns that same load-and-size path. DrawButton
 * chooses a glyph from the feature's button enum or, in keyboard mode, from its key and key size.
 * It draws the glyph, centres the key label on it in keyboard mode, and writes the feature text to
 * its right.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace AskMyAvatar
{
    public class ButtonsUI
    {
        /// <summary>
        /// Game reference set by Initialize. Every load, size and draw call goes through it, so
        /// Initialize must run before LoadContent or DrawButton.
        /// </summary>
        AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        /// <summary>
        /// Gamepad prompts a feature can ask for. DrawButton maps all entries except Count to a
        /// texture field, and any unmatched value falls back to the A glyph.
        /// </summary>
        public enum eButtons
        {
            BUTTON_A,
            BUTTON_B,
            BUTTON_X,
            BUTTON_Y,
            BUTTON_Start,
            BUTTON_Back,
            BUTTON_LB,
            BUTTON_RB,
            BUTTON_LBRB,
            BUTTON_LeftRight,
            BUTTON_UpDown,

            /// <summary>
            /// Marks the end of the list and equals the number of button entries (11). It has no
            /// texture of its own.
            /// </summary>
            Count
        }

        /// <summary>
        /// Key-cap width used in keyboard mode for keys other than Enter and Back.
        /// </summary>
        public enum eKeyTextureSize
        {
            KEY_TEXTURE_SIZE__SMALL,
            KEY_TEXTURE_SIZE__MEDIUM,
            KEY_TEXTURE_SIZE__LARGE
        }

        /// <summary>
        /// Value type holding one glyph's texture and draw size. Assigning it, as DrawButton does,
        /// copies all three fields.
        /// </summary>
        struct tButtonInfo
        {
            public Texture2D mTexture;
            public Int32 mWidth;
            public Int32 mHeight;
        }
        
        /// <summary>
        /// Gamepad glyphs, one per eButtons entry except Count. BUTTON_LeftRight is held in
        /// mButton_RightLeft.
        /// </summary>
        tButtonInfo mButton_A;
        tButtonInfo mButton_B;
        tButtonInfo mButton_X;
        tButtonInfo mButton_Y;
        tButtonInfo mButton_Start;
        tButtonInfo mButton_Back;
        tButtonInfo mButton_LB;
        tButtonInfo mButton_RB;
        tButtonInfo mButton_LBRB;
        tButtonInfo mButton_RightLeft;
        tButtonInfo mButton_UpDown;

        /// <summary>
        /// Keyboard glyphs: three generic key-cap sizes plus dedicated Enter, Backspace and Rotate
        /// keys.
        /// </summary>
        tButtonInfo mButton_KeySmall;
        tButtonInfo mButton_KeyMedium;
        tButtonInfo mButton_KeyLarge;
        tButtonInfo mButton_KeyEnter;
        tButtonInfo mButton_KeyBackspace;
        tButtonInfo mButton_KeyRotate;

        /// <summary>
        /// Stores the game reference only. Textures are loaded later in LoadContent.
        /// </summary>
        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
        }

        /// <summary>
        /// Loading and sizing share one path with VideoResolutionChanged, so both leave the same
        /// state behind.
        /// </summary>
        public void LoadContent()
        {
            LoadContentBasedOnResolution();
        }

        /// <summary>
        /// Fills every texture field and then derives sizes and font. Each texture must be loaded
        /// by the time SetVarsBasedOnResolution runs, because that method dereferences all of them.
        /// </summary>
        void LoadContentBasedOnResolution()
        {
            // The texture field inside a struct field can be passed by ref, so the loader writes
            // straight into mButton_A.mTexture without copying the struct out and back.
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_A.mTexture, "Textures/UI Elements/Button_A");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_B.mTexture, "Textures/UI Elements/Button_B");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_X.mTexture, "Textures/UI Elements/Button_X");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_Y.mTexture, "Textures/UI Elements/Button_Y");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_Start.mTexture, "Textures/UI Elements/Button_Start");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_Back.mTexture, "Textures/UI Elements/Button_Back");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_LB.mTexture, "Textures/UI Elements/Button_LB");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_RB.mTexture, "Textures/UI Elements/Button_RB");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_LBRB.mTexture, "Textures/UI Elements/Button_LBRB");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_RightLeft.mTexture, "Textures/UI Elements/Button_RightLeft");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_UpDown.mTexture, "Textures/UI Elements/Button_UpDown");

            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeySmall.mTexture, "Textures/UI Elements/Button_KeySmall");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeyMedium.mTexture, "Textures/UI Elements/Button_KeyMedium");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeyLarge.mTexture, "Textures/UI Elements/Button_KeyLarge");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeyEnter.mTexture, "Textures/UI Elements/Button_KeyEnter");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeyBackspace.mTexture, "Textures/UI Elements/Button_KeyBack");
            AskMyAvatarGame.JustLoadObjectProperly(ref mButton_KeyRotate.mTexture, "Textures/UI Elements/Button_KeyRotate");

            // Must come after the loads above, because it reads Width and Height from every
            // texture just assigned.
            SetVarsBasedOnResolution();
        }

        /// <summary>
        /// Disposes each texture and nulls its field. The null checks make a second call, or a call
        /// before loading, do nothing for that field. After this, DrawButton and
        /// SetVarsBasedOnResolution must not run until content is loaded again.
        /// </summary>
        public void UnloadContent()
        {
            // This dispose-and-null pattern repeats for each of the 17 glyph fields below.
            if (mButton_A.mTexture != null)
            {
                mButton_A.mTexture.Dispose();
                mButton_A.mTexture = null;
            }

            if (mButton_B.mTexture != null)
            {
                mButton_B.mTexture.Dispose();
                mButton_B.mTexture = null;
            }

            if (mButton_X.mTexture != null)
            {
                mButton_X.mTexture.Dispose();
                mButton_X.mTexture = null;
            }

            if (mButton_Y.mTexture != null)
            {
                mButton_Y.mTexture.Dispose();
                mButton_Y.mTexture = null;
            }

            if (mButton_Start.mTexture != null)
            {
                mButton_Start.mTexture.Dispose();
                mButton_Start.mTexture = null;
            }

            if (mButton_Back.mTexture != null)
            {
                mButton_Back.mTexture.Dispose();
                mButton_Back.mTexture = null;
            }

            if (mButton_LB.mTexture != null)
            {
                mButton_LB.mTexture.Dispose();
                mButton_LB.mTexture = null;
            }

            if (mButton_RB.mTexture != null)
            {
                mButton_RB.mTexture.Dispose();
                mButton_RB.mTexture = null;
            }

            if (mButton_LBRB.mTexture != null)
            {
                mButton_LBRB.mTexture.Dispose();
                mButton_LBRB.mTexture = null;
            }

            if (mButton_RightLeft.mTexture != null)
            {
                mButton_RightLeft.mTexture.Dispose();
                mButton_RightLeft.mTexture = null;
            }

            if (mButton_UpDown.mTexture != null)
            {
                mButton_UpDown.mTexture.Dispose();
                mButton_UpDown.mTexture = null;
            }

            if (mButton_KeySmall.mTexture != null)
            {
                mButton_KeySmall.mTexture.Dispose();
                mButton_KeySmall.mTexture = null;
            }

            if (mButton_KeyMedium.mTexture != null)
            {
                mButton_KeyMedium.mTexture.Dispose();
                mButton_KeyMedium.mTexture = null;
            }

            if (mButton_KeyLarge.mTexture != null)
            {
                mButton_KeyLarge.mTexture.Dispose();
                mButton_KeyLarge.mTexture = null;
            }

            if (mButton_KeyEnter.mTexture != null)
            {
                mButton_KeyEnter.mTexture.Dispose();
                mButton_KeyEnter.mTexture = null;
            }

            if (mButton_KeyBackspace.mTexture != null)
            {
                mButton_KeyBackspace.mTexture.Dispose();
                mButton_KeyBackspace.mTexture = null;
            }

            if (mButton_KeyRotate.mTexture != null)
            {
                mButton_KeyRotate.mTexture.Dispose();
                mButton_KeyRotate.mTexture = null;
            }
        }

        /// <summary>
        /// Reloads every texture and recomputes sizes, font, text offset and row Y for the current
        /// resolution, exactly as LoadContent does.
        /// </summary>
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            LoadContentBasedOnResolution();
        }
        
        /// <summary>
        /// Fraction of screen height for the prompt row, turned into pixels as mUI_Elements_Y in
        /// SetVarsBasedOnResolution.
        /// </summary>
        const float UI_ELEMENSTS_Y = 0.90f;
        /// <summary>
        /// Public horizontal slot positions for up to four prompts. They are written as fractions
        /// between 0 and 1, like UI_ELEMENSTS_Y.
        /// </summary>
        public const float UI_ELEMENTS_BUTTON_1_SLOT_X = 0.05f;
        public const float UI_ELEMENTS_BUTTON_2_SLOT_X = 0.25f;
        public const float UI_ELEMENTS_BUTTON_3_SLOT_X = 0.39f;
        public const float UI_ELEMENTS_BUTTON_4_SLOT_X = 0.58f;
        /// <summary>
        /// Pixel gap between the glyph's right edge and the feature text.
        /// </summary>
        const Int32 BUTTON_FEATURE_TEXT_OFFSET_WIDTH = 4;
        /// <summary>
        /// Vertical text offset from the glyph's top edge with the smaller font. Negative values
        /// lift the text above y_pos.
        /// </summary>
        const Int32 BUTTON_FEATURE_TEXT_OFFSET_HEIGHT = -3;
        /// <summary>
        /// Replaces the offset above when hi-def text assets are in use, paired with the larger
        /// font.
        /// </summary>
        const Int32 BUTTON_FEATURE_TEXT_OFFSET_HEIGHT_HIDEF = 10;

        /// <summary>
        /// Derives every glyph's draw width and height from its loaded texture, then picks the font
        /// and text offset and computes the prompt row's pixel Y. DrawButton relies on all of
        /// these, so this must run before any draw.
        /// </summary>
        void SetVarsBasedOnResolution()
        {
            mButton_A.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_A.mTexture.Width);
            mButton_B.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_B.mTexture.Width);
            mButton_X.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_X.mTexture.Width);
            mButton_Y.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Y.mTexture.Width);
            mButton_Start.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Start.mTexture.Width);
            mButton_Back.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Back.mTexture.Width);
            mButton_LB.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_LB.mTexture.Width);
            mButton_RB.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_RB.mTexture.Width);
            mButton_LBRB.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_LBRB.mTexture.Width);
            mButton_RightLeft.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_RightLeft.mTexture.Width);
            mButton_UpDown.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_UpDown.mTexture.Width);
            mButton_KeySmall.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeySmall.mTexture.Width);
            mButton_KeyMedium.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyMedium.mTexture.Width);
            mButton_KeyLarge.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyLarge.mTexture.Width);
            mButton_KeyEnter.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyEnter.mTexture.Width);
            mButton_KeyBackspace.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyBackspace.mTexture.Width);
            mButton_KeyRotate.mWidth = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyRotate.mTexture.Width);

            // Heights pass through the same call as the widths, with each texture's Height as
            // input.
            mButton_A.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_A.mTexture.Height);
            mButton_B.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_B.mTexture.Height);
            mButton_X.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_X.mTexture.Height);
            mButton_Y.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Y.mTexture.Height);
            mButton_Start.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Start.mTexture.Height);
            mButton_Back.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_Back.mTexture.Height);
            mButton_LB.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_LB.mTexture.Height);
            mButton_RB.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_RB.mTexture.Height);
            mButton_LBRB.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_LBRB.mTexture.Height);
            mButton_RightLeft.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_RightLeft.mTexture.Height);
            mButton_UpDown.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_UpDown.mTexture.Height);
            mButton_KeySmall.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeySmall.mTexture.Height);
            mButton_KeyMedium.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyMedium.mTexture.Height);
            mButton_KeyLarge.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyLarge.mTexture.Height);
            mButton_KeyEnter.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyEnter.mTexture.Height);
            mButton_KeyBackspace.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyBackspace.mTexture.Height);
            mButton_KeyRotate.mHeight = AskMyAvatarGame.CalculateWidthBasedOnResolution_ForHighResTextures(mButton_KeyRotate.mTexture.Height);

            // Starts from mcFont_18 with offset -3 and switches to mcFont_24 with offset 10 when
            // ShouldUseHiDefAssets_ForText is true. The font and offset always change together.
            mButtonFont = AskMyAvatarGame.mcFont_18;
            mButtonFeatureTextOffsetHeight = BUTTON_FEATURE_TEXT_OFFSET_HEIGHT;
            if (AskMyAvatarGame.ShouldUseHiDefAssets_ForText())
            {
                mButtonFont = AskMyAvatarGame.mcFont_24;
                mButtonFeatureTextOffsetHeight = BUTTON_FEATURE_TEXT_OFFSET_HEIGHT_HIDEF;
            }

            // Truncates the scaled height to whole pixels. For example, a screen height of 720
            // gives 720 * 0.90 = 648.
            mUI_Elements_Y = (Int32)(0 + (AskMyAvatarGame.gScreenSize_Height * UI_ELEMENSTS_Y));
        }

        /// <summary>
        /// Public pixel Y of the prompt row, refreshed on each load or resolution change.
        /// </summary>
        public Int32 mUI_Elements_Y;
        /// <summary>
        /// Vertical text offset chosen with the font in SetVarsBasedOnResolution: -3 or 10.
        /// </summary>
        Int32 mButtonFeatureTextOffsetHeight;
        /// <summary>
        /// Font for key labels and feature text. It stays null until SetVarsBasedOnResolution runs.
        /// </summary>
        SpriteFont mButtonFont;

        /// <summary>
        /// Draws one prompt at x_pos, y_pos in the given color. The glyph is drawn at its stored
        /// size, an optional key label is centred on it, and the feature text follows to the right.
        /// The caller owns Begin and End on sprite_batch.
        /// </summary>
        public void DrawButton(SpriteBatch sprite_batch, FeaturesInterface.tFeaturesInterfaceInfo feature, Int32 x_pos, Int32 y_pos, Color color)
        {
            // Starts from a copy of the A glyph, so any enum value or key size left unmatched
            // below still draws something.
            tButtonInfo button = mButton_A;
            // The two direction glyphs win over the input mode, so they appear the same for
            // keyboard and gamepad users.
            if (feature.mButtonTextureEnum == eButtons.BUTTON_LeftRight)
            {
                button = mButton_RightLeft;
            }
            else if (feature.mButtonTextureEnum == eButtons.BUTTON_UpDown)
            {
                button = mButton_UpDown;
            }
            else if (AskMyAvatarGame.mUserIsEnteringGameWithKeyboard == false)
            {
                // Gamepad mode: the glyph follows the feature's button enum.
                if (feature.mButtonTextureEnum == eButtons.BUTTON_A)
                {
                    button = mButton_A;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_B)
                {
                    button = mButton_B;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_X)
                {
                    button = mButton_X;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_Y)
                {
                    button = mButton_Y;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_Start)
                {
                    button = mButton_Start;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_Back)
                {
                    button = mButton_Back;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_LB)
                {
                    button = mButton_LB;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_RB)
                {
                    button = mButton_RB;
                }
                else if (feature.mButtonTextureEnum == eButtons.BUTTON_LBRB)
                {
                    button = mButton_LBRB;
                }
            }
            else
            {
                // Keyboard mode: Enter and Back get dedicated key art whatever the size setting.
                // Other keys use the generic cap that matches mKeyTextureSize, and the cap's label
                // is drawn afterwards.
                if (feature.mKey == Keys.Enter)
                {
                    button = mButton_KeyEnter;
                }
                else if (feature.mKey == Keys.Back)
                {
                    button = mButton_KeyBackspace;
                }
                else if ((feature.mKeyTextureSize == eKeyTextureSize.KEY_TEXTURE_SIZE__SMALL))
                {
                    button = mButton_KeySmall;
                }
                else if ((feature.mKeyTextureSize == eKeyTextureSize.KEY_TEXTURE_SIZE__MEDIUM))
                {
                    button = mButton_KeyMedium;
                }
                else if ((feature.mKeyTextureSize == eKeyTextureSize.KEY_TEXTURE_SIZE__LARGE))
                {
                    button = mButton_KeyLarge;
                }
            }
            // The glyph is stretched to the stored width and height rather than its raw texture
            // size.
            sprite_batch.Draw(button.mTexture, new Rectangle(x_pos, y_pos, button.mWidth, button.mHeight), null, color);

            // Only keyboard mode draws a label over the key cap, since gamepad glyphs carry their
            // own symbol.
            if (AskMyAvatarGame.mUserIsEnteringGameWithKeyboard == true)
            {
                // Centres the label on the cap. For example, x_pos 100 and a 40-pixel-wide glyph
                // give a centre of 120, and a label 16 pixels wide then starts at 120 - 8 = 112.
                Vector2 string_pos = new Vector2(x_pos + (button.mWidth / 2.0f), y_pos + mButtonFeatureTextOffsetHeight);
                Vector2 string_pos_size = mButtonFont.MeasureString(feature.mKeyString);
                string_pos.X -= string_pos_size.X / 2.0f;
                AskMyAvatarGame.DrawStringWithShadow(sprite_batch, mButtonFont, feature.mKeyString, string_pos, color);
            }

            // Feature text starts just past the glyph. For example, x_pos 100 and width 40 put it
            // at 100 + 40 + 4 = 144, on the same offset line as the key label.
            Vector2 feature_string_pos = new Vector2(x_pos + button.mWidth + BUTTON_FEATURE_TEXT_OFFSET_WIDTH, y_pos + mButtonFeatureTextOffsetHeight);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, mButtonFont, feature.mFeatureText, feature_string_pos, color);
        }
    }
}
