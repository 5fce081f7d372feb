using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AskMyAvatar
{
    /// <summary>
    /// Opened by AvatarDialog once an avatar's question is answered: how many players gave the
    /// same answer (the trial message in trial). Closing it sends the question away.
    /// </summary>
    public class StatsDialog : MessageDialog
    {
        public int mAvatarIndex = AvatarManagerBase.INVALID_AVATAR_INDEX;

        public void Enable(int avatar_index, bool yes_button)
        {
            mAvatarIndex = avatar_index;

            string answer = yes_button ? "YES" : "NO";
            string message = Globals.TRIAL_MESSAGE;
            if (!AskMyAvatarGame.IsTrialMode())
            {
                QuestionManager.eQuestionState state = yes_button ? QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_YES : QuestionManager.eQuestionState.QUESTION_STATE__RESPONSE_NO;
                int count;
                float percent = AskMyAvatarGame.GetPercentageOfSameResponses(AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index].mQuestionIndex, state, out count);
                message = count + (count == 1 ? " player" : " players") + " answered " + answer + ",\n" + (int)percent + "% of everyone who answered!";
            }
            Enable(message, "YOU SAID " + answer + "!");

            // the avatar reacts to the answer
            AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayRandomResponse(avatar_index);
        } // end function Enable

        //
        // SetQuestionToDone closes this dialog and the avatar dialog under it.
        //
        protected override void Close(GameTime game_time)
        {
            AskMyAvatarGame.mPlayField.mQuestionManager.SetQuestionToDone(mAvatarIndex, game_time);
        } // end function Close
    }
}
