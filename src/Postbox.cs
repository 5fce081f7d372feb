/*
 * Opens a postbox invite dialog when the player stands still next to the postbox, and sends a
 * game-invite message through the Guide on request. Update runs a distance check each frame on the
 * ground plane. It skips the check while fades, menus or other dialogs are up. When the player
 * leaves range it closes a postbox-owned dialog. A latch flag, set through DisengageFromPostbox
 * and cleared by walking out of range or by starting or resuming a game, stops the dialog from
 * reopening while the player stays near.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class Postbox
    {
        AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        /// <summary>
        /// Both references must be set, and mPostboxObject assigned, before Update runs.
        /// </summary>
        public void Initialize(AskMyAvatarGame askmyavatar, PlayField playfield)
        {
            AskMyAvatarGame = askmyavatar;
            mPlayField = playfield;
        }

        public void Update(GameTime game_time)
        {
            DisplayMessageIfPlayerCloseToPostbox(game_time);
        }

        /// <summary>
        /// Supplies mPlayerIsMoving, which keeps the dialog from opening mid-walk.
        /// </summary>
        PlayField mPlayField;
        /// <summary>
        /// Scene object whose first renderable mesh gives the postbox position. Update dereferences
        /// it, so it must be assigned before the first Update.
        /// </summary>
        public SceneObject mPostboxObject = null;
        /// <summary>
        /// Latch that suppresses the invite dialog while the player remains within range of the
        /// postbox.
        /// </summary>
        bool mIgnorePostboxUntilPlayerWalksAway = false;

        void DisplayMessageIfPlayerCloseToPostbox(GameTime game_time)
        {
            //
            // Don't allow this during fade to black, pause menu, stats dialog or message dialog.

            if (AskMyAvatarGame.IsFadeToBlackSystemActive())
            {
                return;
            }
            if (AskMyAvatarGame.IsPauseMenuEnabled() || AskMyAvatarGame.IsStatsDialogEnabled() || AskMyAvatarGame.IsMessageDialogEnabled())
            {
                return;
            }
            if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToAvatar() == true)
            {
                //
                // Player is in dialog mode!
                return;
            }

            //
            // Only engage the postbox when very close
            Matrix player_matrix = AskMyAvatarGame.mPlayerCollider.World;
            Vector3 player_pos = player_matrix.Translation;
            player_pos.Y = 0.0f;    // Just assume the player is on the ground for now, so that we can reach distances close to 0.0.

            // Only the first mesh's world translation is used as the postbox position.
            Matrix postbox_matrix = mPostboxObject.RenderableMeshes[0].World;
            Vector3 postbox_pos = postbox_matrix.Translation;

            Single distance_to_postbox = Vector3.Distance(player_pos, postbox_pos);

            // While the postbox owns the dialog, the only job is closing it once the player is at
            // or beyond the threshold distance. The method returns either way, so an open dialog
            // is never reopened.
            if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToPostbox() == true)
            {
                //
                // Player is in dialog attached to postbox.. but we should disengage if the player has walked away.
                if (distance_to_postbox >= Globals.PLAYER_DISTANCE_TO_POSTBOX_BEFORE_DISPLAYING_MESSAGE)
                {
                    DisengageFromPostbox(game_time, ignore_postbox_until_player_walks_away: false);

                    // Clears the latch even when DisengageFromPostbox found no dialog enabled and
                    // left the flag untouched.
                    mIgnorePostboxUntilPlayerWalksAway = false;
                }
                return;
            }

            // Releasing the latch comes before the moving check, so walking away clears it even
            // though the player is still in motion.
            if (mIgnorePostboxUntilPlayerWalksAway == true)
            {
                //
                // See if player has walked away.
                if (distance_to_postbox >= Globals.PLAYER_DISTANCE_TO_POSTBOX_BEFORE_DISPLAYING_MESSAGE)
                {
                    mIgnorePostboxUntilPlayerWalksAway = false;
                }
            }

            //
            // Don't allow this while the player is still moving.
            if (mPlayField.mPlayerIsMoving)
            {
                return;
            }

            // Opens the dialog only when the player is inside the threshold, standing still and
            // not latched out. It narrows the camera first and passes no avatar index, because the
            // postbox owns the dialog.
            if (distance_to_postbox < Globals.PLAYER_DISTANCE_TO_POSTBOX_BEFORE_DISPLAYING_MESSAGE &&
                mIgnorePostboxUntilPlayerWalksAway == false)
            {
                AskMyAvatarGame.SetCameraFOVToReach_QUESTIONS(game_time);

                String message = Globals.POSTBOX_GAME_INVITE_MESSAGE;
                AskMyAvatarGame.EnableAvatarDialog(message, AvatarDialog.eDialogOwner.DIALOG_OWNER__POSTBOX, AvatarManagerBase.INVALID_AVATAR_INDEX);
            }

        }

        /// <summary>
        /// Does nothing unless a dialog is enabled, in which case the latch takes the passed value.
        /// Passing true keeps the dialog from reopening until the player leaves range.
        /// </summary>
        public void DisengageFromPostbox(GameTime game_time, bool ignore_postbox_until_player_walks_away)
        {
            if (AskMyAvatarGame.IsAvatarDialogEnabled())
            {
                mIgnorePostboxUntilPlayerWalksAway = ignore_postbox_until_player_walks_away;
                AskMyAvatarGame.DisableAvatarDialog();
                AskMyAvatarGame.SetCameraFOVToReach_IN_GAME(game_time);
            }
        }

        public void ShowGameInvite()
        {
            // Each guard must pass before the Guide call: gamer services exist, the Guide is not
            // already showing, a gamer is signed in to Live, and communication is not Blocked.
            // Otherwise the method returns silently.
            if (this.AskMyAvatarGame.mGamerServices != null)
            {
                if (!Guide.IsVisible)
                {
                    //
                    // Find out if the player is allowed to send messages.

                    SignedInGamer signed_in_gamer = AskMyAvatarGame.GetSignedInGamer();
                    if ((signed_in_gamer != null) && (signed_in_gamer.IsSignedInToLive))
                    {
                        if (signed_in_gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked)
                        {
                            IEnumerable<Gamer> recipients = null;
                            // Passes a null recipient list, so the compose screen starts without
                            // preset recipients.
                            Guide.ShowComposeMessage(AskMyAvatarGame.GetPlayerIndex(), Globals.GAME_INVITE_MESSAGE, recipients);
                        }
                    }
                }
            }
        }


        public void Game_StartNew(GameTime game_time)
        {
            Game_StartNewOrResume(game_time);
        }

        public void Game_Resume(GameTime game_time)
        {
            Game_StartNewOrResume(game_time);
        }

        /// <summary>
        /// New and resumed games both clear the latch, so the invite can appear again right away.
        /// </summary>
        public void Game_StartNewOrResume(GameTime game_time)
        {
            mIgnorePostboxUntilPlayerWalksAway = false;
        }
    }
}
