using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AskMyAvatar
{
    /// <summary>
    /// The key and button prompts, the avatar dialog and the message, stats and confirmation
    /// dialogs, and the game's entry points to them.
    /// </summary>
    public partial class AskMyAvatarGame
    {
        public FeaturesInterface mFeaturesInterface = null;
        public AvatarDialog mAvatarDialog = null;
        public MessageDialog mMessageDialog = null;
        public StatsDialog mStatsDialog = null;
        public ConfirmationDialog mConfirmationDialog = null;

        /////////////////////////////////////////////////////////////////////////
        //
        // in Initialize; the avatar dialog is joined to the game here and initialized by
        // Initialize_AvatarDialog
        //
        public void Initialize_Dialogs()
        {
            mFeaturesInterface = new FeaturesInterface();
            mFeaturesInterface.Initialize(this);
            mAvatarDialog = new AvatarDialog();
            mAvatarDialog.AskMyAvatarGame = this;
            mMessageDialog = new MessageDialog();
            mMessageDialog.Initialize(this);
            mStatsDialog = new StatsDialog();
            mStatsDialog.Initialize(this);
            mConfirmationDialog = new ConfirmationDialog();
            mConfirmationDialog.Initialize(this);
        } // end function Initialize_Dialogs

        //
        // after mPlayField.Initialize, with the fonts loaded: AvatarDialog keeps the question
        // manager and mcFont_12
        //
        public void Initialize_AvatarDialog()
        {
            mAvatarDialog.Initialize(this);
        } // end function Initialize_AvatarDialog

        //
        // after the fonts are loaded (ButtonsUI sizes its labels with them)
        //
        public void LoadContent_Dialogs()
        {
            mFeaturesInterface.LoadContent();
            mAvatarDialog.LoadContent();
            mMessageDialog.LoadContent();
            mStatsDialog.LoadContent();
            mConfirmationDialog.LoadContent();
        } // end function LoadContent_Dialogs

        //
        // every frame, in every state (the main menu raises the question-submitted thanks)
        //
        public void Update_Dialogs(GameTime game_time)
        {
            mAvatarDialog.Update(game_time);
            mStatsDialog.Update(game_time);
            mMessageDialog.Update(game_time);
            mConfirmationDialog.Update(game_time);
        } // end function Update_Dialogs

        //
        // after the pause menu is drawn, so the confirmation dialog is on top of it
        //
        public void DrawText_Dialogs(SpriteBatch sprite_batch)
        {
            mAvatarDialog.DrawText(sprite_batch);
            mStatsDialog.DrawText(sprite_batch);
            mMessageDialog.DrawText(sprite_batch);
            mConfirmationDialog.DrawText(sprite_batch);
        } // end function DrawText_Dialogs

        /////////////////////////////////////////////////////////////////////////
        public void EnableMessageDialog(string message, string header)
        {
            mMessageDialog.Enable(message, header);
        }

        public bool IsMessageDialogEnabled()
        {
            return mMessageDialog.IsEnabled();
        }

        public void EnableStatsDialog(int avatar_index, bool yes_button)
        {
            mStatsDialog.Enable(avatar_index, yes_button);
        }

        public bool IsStatsDialogEnabled()
        {
            return mStatsDialog.IsEnabled();
        }

        public void DisableStatsDialog()
        {
            mStatsDialog.Disable();
        }

        public void AskIfUserWantsToStartOver()
        {
            mConfirmationDialog.Enable("Do you want to erase all of\nyour answers and start over?", "RESET MY ANSWERS", mPlayField.mQuestionManager.ResetAndMakeAllQuestionsAvailable);
        }

        public bool IsConfirmationDialogEnabled()
        {
            return mConfirmationDialog.IsEnabled();
        }

        /////////////////////////////////////////////////////////////////////////
        public void EnableAvatarDialog(string message_text, AvatarDialog.eDialogOwner dialog_owner, int avatar_index)
        {
            mAvatarDialog.Enable(message_text, dialog_owner, avatar_index);
        }

        public void DisableAvatarDialog()
        {
            mAvatarDialog.Disable();
        }

        public bool IsAvatarDialogEnabled()
        {
            return mAvatarDialog.IsEnabled();
        }

        public bool IsAvatarDialogEnabled_AndAttachedToAvatar()
        {
            return mAvatarDialog.IsEnabled() && mAvatarDialog.mDialogOwner == AvatarDialog.eDialogOwner.DIALOG_OWNER__AVATAR && mAvatarDialog.mAvatarIndex != AvatarManagerBase.INVALID_AVATAR_INDEX;
        }

        public bool IsAvatarDialogEnabled_AndAttachedToPostbox()
        {
            return mAvatarDialog.IsEnabled() && mAvatarDialog.mDialogOwner == AvatarDialog.eDialogOwner.DIALOG_OWNER__POSTBOX;
        }

        public bool IsAvatarDialogEnabled_AndAttachedToSnowman()
        {
            return mAvatarDialog.IsEnabled() && mAvatarDialog.mDialogOwner == AvatarDialog.eDialogOwner.DIALOG_OWNER__SNOWMAN;
        }
    }
}
