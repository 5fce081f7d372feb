/*
 * Runs a snowman-dressing quest. One present is shown at a time. Walking close to it hands the
 * player a random part still left in the pool. Standing still near the snowman while carrying that
 * part opens a snowman dialog with the part's attach text. Game_StartNewOrResume resets the shared
 * state, hides every present and part, shows one shuffled present and refills the part pool;
 * Update then runs the snowman check before the present check. AttachPartBeingCarried reveals the
 * carried part and shows the next present, until the pool is empty and the snowman counts as fully
 * dressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem;


namespace AskMyAvatar
{
    public class Snowman
    {
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }

        /// <summary>
        /// Stores the game and play field. The scene, audio, dialogs, player collider and moving
        /// flag are all reached through them, so this must run before Game_StartNewOrResume or
        /// Update.
        /// </summary>
        public void Initialize(AskMyAvatarGame askmyavatar, PlayField playfield)
        {
            AskMyAvatarGame = askmyavatar;
            mPlayField = playfield;

        }

        /// <summary>
        /// Presents are addressed by their position in this list, so the order they are added fixes
        /// the indices 0 to MAX_PRESENTS - 1 that the shuffle queue uses.
        /// </summary>
        public void AddPresentObject(SceneObject present_object)
        {
            mPresentObjects.Add(present_object);

            int dummy_count = mPresentObjects.Count;
        }

        /// <summary>
        /// Refills the pool with all five parts. UpdatePresents removes each part it draws, so no
        /// part is handed out twice in one game.
        /// </summary>
        private void SetSnowmanPartsForPickup()
        {
            mSnowmanPartsFoundInPresents.Clear();
            mSnowmanPartsFoundInPresents.Add(mCarrotObject);
            mSnowmanPartsFoundInPresents.Add(mCoalObject);
            mSnowmanPartsFoundInPresents.Add(mScarfObject);
            mSnowmanPartsFoundInPresents.Add(mHatObject);
            mSnowmanPartsFoundInPresents.Add(mButtonsObject);
        }

        /// <summary>
        /// Presents are hidden through DisablePresentObject, which also drops their collision and
        /// takes them out of the object manager. The five parts only have their visibility switched
        /// off; AttachPartBeingCarried later turns one back on.
        /// </summary>
        private void HideAllObjects()
        {
            for (int i = 0; i < mPresentObjects.Count; i++)
            {                
                DisablePresentObject(i);
            }

            mCarrotObject.Visibility = ObjectVisibility.None;
            mCoalObject.Visibility = ObjectVisibility.None;
            mScarfObject.Visibility = ObjectVisibility.None;
            mHatObject.Visibility = ObjectVisibility.None;
            mButtonsObject.Visibility = ObjectVisibility.None;
        }

        //Public Methods
        public void Update(GameTime game_time)
        {
            // The snowman check runs first, so a part picked up this frame is first tested against
            // the snowman on the next Update.
            DisplayMessageIfPlayerCloseToSnowman(game_time);
            UpdatePresents(game_time);
        }

        private void UpdatePresents(GameTime game_time)
        {
            // No pickup happens once every part is attached, or while no present is shown. The
            // index stays at -1 after a pickup until AttachPartBeingCarried enables the next
            // present.
            if(mSnowmanIsFullyDressed)
            {
                return;
            }

            if(mCurrentPresentIndexEnabled < 0)
            {
                return;
            }

            if (mCurrentPresentIndexEnabled >= mPresentObjects.Count)
            {
                return;
            }

            //Update as if the player's position was at y:0, which ignores the height
            //of their head so you don't have to be standing "too close" to the objective
            //in order to complete it.
            Matrix player_matrix = AskMyAvatarGame.mPlayerCollider.World;
            Vector3 player_position = player_matrix.Translation;
            // A player at (3, 6, 4), for example, is treated as (3, 0, 4), which is 5 feet from a
            // present at the origin; the present's own height is kept.
            player_position.Y = 0.0f;

            // The present's position is its first renderable mesh's world translation, so each
            // present needs at least one mesh.
            Vector3 objective_position = mPresentObjects[mCurrentPresentIndexEnabled].RenderableMeshes[0].World.Translation;


            float player_distance_to_objective = Vector3.Distance(player_position, objective_position);

            const float ACTIVATE_OBJECTIVE_MIN_DISTANCE = Globals.PLAYER_DISTANCE_TO_PRESENT_BEFORE_OPENING_IT;        // distance in feet

            // A pickup also needs parts left in the pool; with an empty pool the shown present
            // simply stays.
            if (player_distance_to_objective < ACTIVATE_OBJECTIVE_MIN_DISTANCE && mSnowmanPartsFoundInPresents.Count > 0)
            {
                AskMyAvatarGame.mcAudioManager.Play3DCue("PresentPickup", AskMyAvatarGame.GetAudioCameraObject());

                // Draws a random remaining part and removes it. With five parts, the first pickup
                // chooses among 5 and the last among 1.
                int index = RNG.GetRandomInt(0, mSnowmanPartsFoundInPresents.Count - 1);
                mSnowmanPartPlayerIsCarrying = mSnowmanPartsFoundInPresents[index];
                mSnowmanPartsFoundInPresents.RemoveAt(index);

                DisablePresentObject(mCurrentPresentIndexEnabled);

                // Resetting to -1 makes later UpdatePresents calls return early until the part is
                // attached and a new present is enabled.
                mCurrentPresentIndexEnabled = -1;

                // Maps the part's name to its pickup text; a name matching none of the five keeps
                // the empty string.
                string part_name = "";

                if(mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_CARROT)
                {
                    part_name = Globals.PICKUP_MESSAGE_FOR_CARROT;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_COAL)
                {
                    part_name = Globals.PICKUP_MESSAGE_FOR_COAL;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_SCARF)
                {
                    part_name = Globals.PICKUP_MESSAGE_FOR_SCARF;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_HAT)
                {
                    part_name = Globals.PICKUP_MESSAGE_FOR_HAT;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_BUTTONS)
                {
                    part_name = Globals.PICKUP_MESSAGE_FOR_BUTTONS;
                }

                // Returns the avatar to its idle animation before the pickup dialog appears.
                AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex,
                                                                             AskMyAvatarGame.mAvatarManager.mAvatarAnimator.GetIdleAnimForPlayer(), true);
                
                AskMyAvatarGame.EnableMessageDialog("Your gift is\n" + part_name, " PRESENT!");
            }



        }

        public void AttachPartBeingCarried()
        {
            // Does nothing unless a part was picked up and not yet attached.
            if(mSnowmanPartPlayerIsCarrying == null)
            {
                return;
            }

            AskMyAvatarGame.mcAudioManager.Play3DCue("AttachSnowmanPart", AskMyAvatarGame.GetAudioCameraObject());
            AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AvatarAnimatorBase.AnimationType.Celebrate, false);

            // Showing the part and clearing the carried reference ends the carry. This also stops
            // DisplayMessageIfPlayerCloseToSnowman from opening the attach dialog again.
            mSnowmanPartPlayerIsCarrying.Visibility = ObjectVisibility.RenderedAndCastShadow;
            mSnowmanPartPlayerIsCarrying = null;

            // An empty pool here means the part just attached was the last of the five, so the
            // quest ends instead of showing another present.
            if (mSnowmanPartsFoundInPresents.Count == 0)
            {
                mSnowmanIsFullyDressed = true;

                AskMyAvatarGame.mcAudioManager.Play3DCue("MilestoneAchieved", AskMyAvatarGame.GetAudioCameraObject());
                AskMyAvatarGame.EnableMessageDialog(Globals.DRESSING_SNOWMAN_ACHIEVEMENT_MESSAGE, Globals.DRESSING_SNOWMAN_ACHIEVEMENT_HEADER);
                
                return;
            }

            // Five parts mean five enables in a game: one at start and four after attaches.
            // Together they use up one shuffled order, so each present appears once.
            EnableRandomPresentObject();
        }

        private void DisplayMessageIfPlayerCloseToSnowman(GameTime game_time)
        {
            
            // Skipped during a fade or while the pause menu, stats or message dialog is up. It is
            // also skipped while an avatar dialog is attached to an avatar, so the snowman does
            // not open over those screens.
            if (AskMyAvatarGame.IsFadeToBlackSystemActive())
            {
                return;
            }

            if (!AskMyAvatarGame.IsPauseMenuEnabled() && !AskMyAvatarGame.IsStatsDialogEnabled() && !AskMyAvatarGame.IsMessageDialogEnabled())
            {
                if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToAvatar())
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Without a part in hand there is nothing to attach, so the snowman is ignored.
            if (mSnowmanPartPlayerIsCarrying == null)
            {
                return;
            }

            
            //Update as if the player's position was at y:0, which ignores the height
            //of their head so you don't have to be standing "too close" to the objective
            //in order to complete it.
            Matrix player_matrix = AskMyAvatarGame.mPlayerCollider.World;
            Vector3 player_position = player_matrix.Translation;
            player_position.Y = 0.0f;

            // Uses the same flattened player position as the present check, measured here to the
            // snowman's first mesh.
            Vector3 objective_position = mSnowmanObject.RenderableMeshes[0].World.Translation;


            float player_distance_to_objective = Vector3.Distance(player_position, objective_position);

            const float PLAYER_DISTANCE_TO_SNOWMAN = Globals.PLAYER_DISTANCE_TO_SNOWMAN_BEFORE_DISPLAYING_MESSAGE;        // distance in feet


            // While the snowman dialog is open, walking out of range closes it and clears the
            // ignore flag, so coming back reopens it. Staying in range leaves it open, and in
            // either case no new dialog starts this frame.
            if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToSnowman())
            {
                if (player_distance_to_objective >= PLAYER_DISTANCE_TO_SNOWMAN)
                {
                    DisengageFromSnowman(game_time, false);

                    mIgnoreSnowmanUntilPlayerWalksAway = false;
                }

                return;
            }

            //Essentially, this is a "scene check" to see if it's time to start talking to the snowman again after having talked to it already (meaning we ignore it), 
            //Once the player is far away from the snowman and ready to try talking to it again, we end the check.
            if(mIgnoreSnowmanUntilPlayerWalksAway && player_distance_to_objective >= PLAYER_DISTANCE_TO_SNOWMAN)
            {
                mIgnoreSnowmanUntilPlayerWalksAway = false;
            }

            // The dialog only opens once the player stops moving, so walking past the snowman does
            // not trigger it.
            if(mPlayField.mPlayerIsMoving)
            {
                return;
            }

            if (player_distance_to_objective < PLAYER_DISTANCE_TO_SNOWMAN && !mIgnoreSnowmanUntilPlayerWalksAway)
            {
                // Switches the camera field of view for the dialog; DisengageFromSnowman restores
                // the in-game one.
                AskMyAvatarGame.SetCameraFOVToReach_QUESTIONS(game_time);

                string attach_message = "";

                if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_CARROT)
                {
                    attach_message = Globals.ATTACH_MESSAGE_FOR_CARROT;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_COAL)
                {
                    attach_message = Globals.ATTACH_MESSAGE_FOR_COAL;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_SCARF)
                {
                    attach_message = Globals.ATTACH_MESSAGE_FOR_SCARF;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_HAT)
                {
                    attach_message = Globals.ATTACH_MESSAGE_FOR_HAT;
                }
                else if (mSnowmanPartPlayerIsCarrying.Name == Globals.SNOWMAN_PART_NAME_BUTTONS)
                {
                    attach_message = Globals.ATTACH_MESSAGE_FOR_BUTTONS;
                }
                                        
                
                AskMyAvatarGame.EnableAvatarDialog(attach_message, AvatarDialog.eDialogOwner.DIALOG_OWNER__SNOWMAN, AvatarManagerBase.INVALID_AVATAR_INDEX);

            }

        }

        
        /// <summary>
        /// Builds a random order of all present indices by drawing from the remaining ones. From
        /// [0,1,2,3,4], drawing position 2 queues 2 and leaves [0,1,3,4], and so on until five
        /// distinct indices are queued.
        /// </summary>
        private void ShufflePresentsToDisplay()
        {
            //Make a copy
            List<int> copy_list = new List<int>(MAX_PRESENTS);

            for (int i = 0; i < MAX_PRESENTS; i++)
            {
                copy_list.Add(i);
            }


            //Cleans out the existing list of presents left to pick
            mListOfPresentObjectsToPickFromRandomly.Clear();


            for (int index = 0; index < MAX_PRESENTS; index++)
            {
                int random = RNG.GetRandomInt(0, copy_list.Count - 1);

                mListOfPresentObjectsToPickFromRandomly.Add(copy_list[random]);


                copy_list.RemoveAt(random);
            }
        }

        /// <summary>
        /// Shows the next queued present and reshuffles when the queue is empty. It does nothing
        /// once the snowman is dressed or while any present is still visible.
        /// </summary>
        private void EnableRandomPresentObject()
        {
            if (mSnowmanIsFullyDressed)
            {
                return;
            }

            //Don't allow another enable if a present is already enabled
            for (int i = 0; i < mPresentObjects.Count; i++)
            {
                if (mPresentObjects[i].Visibility != ObjectVisibility.None)
                {
                    return;
                }
            }


            if (mListOfPresentObjectsToPickFromRandomly.Count == 0)
            {
                ShufflePresentsToDisplay();
            }

            // Takes the front of the queue. Its values run from 0 to MAX_PRESENTS - 1 and index
            // mPresentObjects directly, so at least MAX_PRESENTS presents must have been added.
            mCurrentPresentIndexEnabled = mListOfPresentObjectsToPickFromRandomly[0];
            mListOfPresentObjectsToPickFromRandomly.RemoveAt(0);

            EnablePresentObject(mCurrentPresentIndexEnabled);
        }

        private void EnablePresentObject(int present_index)
        {
            if (present_index >= 0 && present_index < MAX_PRESENTS)
            {
                int dummy_count = mPresentObjects.Count;
            }

            // The present is removed from the scene's object manager before its visibility and
            // collision change, then submitted again with the new settings.
            AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mPresentObjects[present_index]);
            mPresentObjects[present_index].Visibility = ObjectVisibility.RenderedAndCastShadow;
            mPresentObjects[present_index].CollisionType = CollisionType.Collide;
            AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(mPresentObjects[present_index]);

            
        }

        private void DisablePresentObject(int present_index)
        {
            if (present_index >= 0 && present_index < MAX_PRESENTS)
            {
                int dummy_count = mPresentObjects.Count;
            }

            // Leaves the present invisible, without collision and out of the object manager.
            AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mPresentObjects[present_index]);
            mPresentObjects[present_index].Visibility = ObjectVisibility.None;
            mPresentObjects[present_index].CollisionType = CollisionType.None;
            AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mPresentObjects[present_index]);
        }
        
        /// <summary>
        /// Acts only while an avatar dialog is open: it stores the flag, closes the dialog and
        /// restores the in-game field of view. Passing true keeps the snowman silent until the
        /// player is measured out of range in DisplayMessageIfPlayerCloseToSnowman.
        /// </summary>
        public void DisengageFromSnowman(GameTime game_time, bool ignore_snowman_until_player_walks_away)
        {
            if (AskMyAvatarGame.IsAvatarDialogEnabled())
            {
                mIgnoreSnowmanUntilPlayerWalksAway = ignore_snowman_until_player_walks_away;


                AskMyAvatarGame.DisableAvatarDialog();

                AskMyAvatarGame.SetCameraFOVToReach_IN_GAME(game_time);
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
        /// State is reset before HideAllObjects and EnableRandomPresentObject, because the latter
        /// returns early if the dressed flag is still set or a present is still visible. Clearing
        /// the queue forces a fresh shuffle. The part pool is refilled last, which is harmless
        /// because pickups are only tested in later Update calls.
        /// </summary>
        public void Game_StartNewOrResume(GameTime game_time)
        {
            mIgnoreSnowmanUntilPlayerWalksAway = false;
            mCurrentPresentIndexEnabled = -1;
            mSnowmanPartPlayerIsCarrying = null;
            mSnowmanIsFullyDressed = false;

            mListOfPresentObjectsToPickFromRandomly.Clear();


            HideAllObjects();

            EnableRandomPresentObject();

            SetSnowmanPartsForPickup();
        }

        /// <summary>
        /// Presents in fixed positions; the shuffle queue holds indices into this list.
        /// </summary>
        public List<SceneObject> mPresentObjects = new List<SceneObject>(MAX_PRESENTS);

        /// <summary>
        /// Queue of present indices still to show. It is emptied at each start or resume and
        /// refilled by ShufflePresentsToDisplay.
        /// </summary>
        public List<int> mListOfPresentObjectsToPickFromRandomly = new List<int>(MAX_PRESENTS);

        /// <summary>
        /// Must be set before a part is carried, since its first mesh gives the position for the
        /// attach dialog.
        /// </summary>
        public SceneObject mSnowmanObject;


        /// <summary>
        /// Set from DisengageFromSnowman's argument; cleared once the player is out of range of the
        /// snowman.
        /// </summary>
        private bool mIgnoreSnowmanUntilPlayerWalksAway = false;

        /// <summary>
        /// Index of the shown present, or -1 when none is shown.
        /// </summary>
        private int mCurrentPresentIndexEnabled = -1;

        /// <summary>
        /// Each part's Name is compared with the Globals part names to choose its pickup and attach
        /// messages.
        /// </summary>
        public SceneObject mCarrotObject;
        public SceneObject mCoalObject;
        public SceneObject mScarfObject;
        public SceneObject mHatObject;
        public SceneObject mButtonsObject;

        //The parts still to be found in the presents.
        public List<SceneObject> mSnowmanPartsFoundInPresents = new List<SceneObject>(MAX_SNOWMAN_PARTS);
        
        //The part you're currently carrying with your avatar to attach to the snowman.
        private SceneObject mSnowmanPartPlayerIsCarrying = null;

        //Once you fully build the Snowman, this is enabled.
        private bool mSnowmanIsFullyDressed = false;

        /// <summary>
        /// Length of each shuffled order and the bound on the indices it holds into
        /// mPresentObjects.
        /// </summary>
        public const int MAX_PRESENTS = 5;
        public const int MAX_SNOWMAN_PARTS = 5;
        private AskMyAvatarGame askmyavatar_game;
        private PlayField mPlayField;
    }
}
