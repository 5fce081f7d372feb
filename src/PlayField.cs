/*
 * Runs the play-field part of the game each frame. When the state is in-playfield, it keeps the
 * signed-in player's avatar in step with the physics collider, times footstep sounds and turns
 * idle avatars toward a nearby player. When the player stands still next to an avatar, it opens a
 * question dialog with a spinning marker square. Update is the per-frame entry: it moves the
 * player first, then runs the avatar and dialog checks that read the new position and the shared
 * mPlayerIsMoving flag, then updates the Postbox, Snowman and Snowball children. Initialize must
 * run before LoadContent and Update, because both use the children and the question manager it
 * creates. Objects hidden while a question is shown are recorded in one list and restored when the
 * player walks away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.IO;
using SynapseGaming.LightingSystem;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Collision.Controllers;
using Microsoft.Xna.Framework.Net;

namespace AskMyAvatar
{
    /// <summary>
    /// Hosted as an ObjectEntity but renders nothing itself, because LoadContent clears Model and
    /// SceneObject. It coordinates the player, the other avatars, the question manager and its
    /// child objects.
    /// </summary>
    public class PlayField : ObjectEntity
    {

        /// <summary>
        /// Two states gate all per-frame work; Count only equals the number of states and is not a
        /// state itself.
        /// </summary>
        public enum Actions
        {
            ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD,
            ARCADE_ROOM_STATE__IN_PLAYFIELD,

            Count,
        };
        /// <summary>
        /// Starts out of the play field; only SetPlayFieldStateReady switches it in, while
        /// Initialize and Game_End switch it back out.
        /// </summary>
        public Actions mState = Actions.ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD;

        public Postbox mPostbox;
        public Snowman mSnowman;
        public Snowball mSnowball;
        /// <summary>
        /// A value-type field, so calls such as mHotSquare.Init() change the field in place, while
        /// a local copy of it would not affect the square.
        /// </summary>
        public tHotSquareInfo mHotSquare;
        public QuestionManager mQuestionManager;
        /// <summary>
        /// Overwritten each unpaused frame by the character controller input and read by the
        /// footsteps, the walk/idle animation choice and the question trigger, which only fires
        /// while this is false.
        /// </summary>
        public bool mPlayerIsMoving = false;


        /// <summary>
        /// Set on every start or resume and consumed on the first frame the pause menu is up, so
        /// the avatar sync and avatar spawning there happen once per start.
        /// </summary>
        private bool mFirstTimeIn = true;
        /// <summary>
        /// The height the collider's centre is clamped to: half the collider height plus 0.1, e.g.
        /// a height of 2 gives 1.1.
        /// </summary>
        private float mPlayerHeightOffset = 0;

        // avatar stuff ////////////////
        private float MIN_DISTANCE_FOR_COLLISION_CHECK = 1.0f;
        /////////////////////////////////

        private List<SceneObject> mSceneObjectsToHideDuringQuestion;

        /// <summary>
        /// Holds whether footsteps are playing and the time since the last step sound.
        /// </summary>
        private tPlayerFootstepAudioInfo mPlayerFootstepAudioInfo = new tPlayerFootstepAudioInfo();


        /// <summary>
        /// The children are created and given this play field as parent before LoadContent runs,
        /// because LoadContent calls into mQuestionManager and mSnowball. mPlayerCollider must
        /// already exist here, since its height sets the clamp offset.
        /// </summary>
        public override void Initialize(AskMyAvatarGame askmyavatar, SceneInterface sceneinterface, string path, Matrix worldmatrix)
        {
            AskMyAvatarGame = askmyavatar;

            mPostbox = new Postbox();
            mPostbox.Initialize(AskMyAvatarGame, this);
            mSnowman = new Snowman();
            mSnowman.Initialize(AskMyAvatarGame, this);
            mSnowball = new Snowball();
            mSnowball.Initialize(AskMyAvatarGame, this); 

            // Leaves the square's scene object null until LoadHotSquareModel creates it during
            // LoadContent.
            mHotSquare.Init();

            mQuestionManager = new QuestionManager();
            mQuestionManager.Initialize(AskMyAvatarGame);

            mState = Actions.ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD;

            // Uses half the height so the capsule's centre sits where its bottom touches Y = 0;
            // the extra 0.1 lifts it slightly above the ground.
            mPlayerHeightOffset = AskMyAvatarGame.mPlayerCollider.Height / 2 ;
            mPlayerHeightOffset += 0.1f;

            mSceneObjectsToHideDuringQuestion = new List<SceneObject>();

            // Runs last so every object it loads into already exists.
            LoadContent(AskMyAvatarGame, sceneinterface, worldmatrix);
        }

        /// <summary>
        /// The only place that enters the play field; it also sets the player's presence to the
        /// press-start mode.
        /// </summary>
        public void SetPlayFieldStateReady()
        {
            mState = Actions.ARCADE_ROOM_STATE__IN_PLAYFIELD;
            AskMyAvatarGame.SetRichPresence(GamerPresenceMode.PressStartToPlay);
        }
        /// <summary>
        /// Any state other than NOT_IN_PLAYFIELD counts as ready.
        /// </summary>
        public bool IsPlayFieldStateReady()
        {
            if (mState == Actions.ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets this entity's own scene object to render without shadows, then leaves the
        /// environment objects to the environment manager.
        /// </summary>
        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.RenderedOnly;
            AskMyAvatarGame.mEnvironmentManager.SetDefaultObjectVisibilityOptions_ForEnvironment();
        }

        /// <summary>
        /// The parameters are not read; the play field loads its question data, the square model
        /// and the snowball content, then clears its own Model and SceneObject.
        /// </summary>
        public override void LoadContent(AskMyAvatarGame askmyavatar, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            mQuestionManager.LoadContent();

            LoadHotSquareModel();
            mSnowball.LoadContent();

            Model = null;
            SceneObject = null;
        }
        /// <summary>
        /// Only the first mesh of the model is used. The object is Dynamic because
        /// UpdateHotSquarePosition rewrites its mesh transform every visible frame. It is submitted
        /// to the scene and then hidden at once, so it exists but stays invisible until
        /// EnableHotSquare.
        /// </summary>
        public void LoadHotSquareModel()
        {
            Model loaded_model;
            loaded_model = AskMyAvatarGame.mContentRepository.Load<Model>("Models/HotSquare");
            ModelMesh model_mesh = loaded_model.Meshes[0];
            mHotSquare.mSceneObj = new SceneObject(model_mesh);
            mHotSquare.mSceneObj.World = AskMyAvatarGame.msWorldMatrix;
            mHotSquare.mSceneObj.UpdateType = UpdateType.Dynamic;
            AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(mHotSquare.mSceneObj);

            DisableHotSquare();
        }


        /// <summary>
        /// Drops the question manager, snowball and square object, so Initialize must run again
        /// before LoadContent or Update use them.
        /// </summary>
        public override void UnloadContent()
        {
            mQuestionManager.UnloadContent();
            mQuestionManager = null;

            mHotSquare.mSceneObj = null;

            mSnowball.UnloadContent();
            mSnowball = null;
        }
        public void ResetBeforeEnviornmentChange()
        {
        }
        public void ReloadAfterEnviornmentChange()
        {
        }

        public override void Enable()
        {
        }
        public override void Disable()
        {

        }

        /// <summary>
        /// Update is skipped while out of the play field, while a free camera is active or while
        /// the scene editor is attached.
        /// </summary>
        public override void Update(GameTime game_time)
        {
            if (mState == Actions.ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD)
            {
                return;
            }

            // Do not run if user is using the free cameras
            if (AskMyAvatarGame.IsFreeCamActive() == true)
                return;

            // Do not run if editor is attached
            if (AskMyAvatarGame.mSceneInterface.Editor != null && AskMyAvatarGame.mSceneInterface.Editor.EditorAttached)
                return;

            // Runs first so the collider position and mPlayerIsMoving are current for everything
            // below in the same frame.
            UpdatePlayer(game_time);

            SetDebugLine();
            UpdatePlayerFootsteps(game_time);

            CheckIfAvatarsShouldBeFacingThePlayer(game_time);

            DisplayMessageIfPlayerCloseToAvatar(game_time);
            // Runs after the message check, so a square enabled this frame gets its transform
            // before drawing.
            UpdateHotSquarePosition(game_time);

            mPostbox.Update(game_time);
            mSnowman.Update(game_time);
            mSnowball.Update(game_time);
        }


        /// <summary>
        /// Does nothing until a signed-in avatar index exists. While the pause menu is up it only
        /// turns the avatar toward the camera; stats and message dialogs freeze the player;
        /// otherwise input moves the capsule and the avatar is placed on it.
        /// </summary>
        public void UpdatePlayer(GameTime game_time)
        {
            if (mState != Actions.ARCADE_ROOM_STATE__IN_PLAYFIELD)
            {
                return;
            }

            // not using avatars yet
            if (AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex == AvatarManagerBase.INVALID_AVATAR_INDEX)
            {
                return;
            }

            // save current position
            Vector3 position = AskMyAvatarGame.mPlayerCollider.World.Translation;
            
            // if we are under the ground, or go through the walls, move us up a little
            if (position.Y > mPlayerHeightOffset || position.Y < 0)
            {
                // Any height above the offset or below zero snaps to the offset, e.g. with offset
                // 1.1 both Y = 1.3 and Y = -0.2 become 1.1. The rebuilt world matrix holds only
                // the translation.
                position.Y = mPlayerHeightOffset;

                Matrix world = Matrix.CreateTranslation(position);
                AskMyAvatarGame.mPlayerCollider.World = world;
                                    
                if (AskMyAvatarGame.mPlayerCollider.CollisionMove != null)
                {
                    // Accumulated forces are cleared after the snap, and only when the collider
                    // has a collision move.
                    AskMyAvatarGame.mPlayerCollider.CollisionMove.RemoveForces();
                }            
            }
            
            
            // Returns before input is read, so the player cannot move while paused.
            if (AskMyAvatarGame.IsPauseMenuEnabled() == true)
            {
                RotatePlayerAvatarToFaceTheCamera();

                if (mFirstTimeIn)
                {
                    mFirstTimeIn = false;
                    SetNewPlayerPosition();

                    // When mAvatarsNeedToBeLoaded was true, spawning is skipped; the flag is
                    // cleared either way, so it is false on the next first entry.
                    if (AskMyAvatarGame.mAvatarsNeedToBeLoaded == false)
                    {
                        AskMyAvatarGame.mAvatarManager.mAvatarLoader.SpawnAllAvatars();
                    }

                    AskMyAvatarGame.mAvatarsNeedToBeLoaded = false;
                }

                return;
            }
            else if (AskMyAvatarGame.IsStatsDialogEnabled() == true ||
                      AskMyAvatarGame.IsMessageDialogEnabled() == true)
            {
                // Returns before SetNewPlayerPosition as well, so the avatar's position and
                // animation are not touched while these dialogs are up.
                return;
            }

            {
                
                // update time and input
                float seconds = (float)game_time.ElapsedGameTime.TotalSeconds;
                Microsoft.Xna.Framework.Input.KeyboardState keyboard_state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
                Microsoft.Xna.Framework.Input.GamePadState gamepad_state = Microsoft.Xna.Framework.Input.GamePad.GetState(AskMyAvatarGame.GetPlayerIndex());
       
                // logic is turning walking on/off from AvatarAnimator as soon as the Walking animation is updated
                // so just doing the input will update where the physics capsule is
                // but disable moving and turning when throwing the snowball
                if (AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mCurrentAnimationType != AvatarAnimatorBase.AnimationType.Throw)
                {
                    int index = 0;
                    // Each registered controller gets the player's index. mPlayerIsMoving ends up
                    // holding the last controller's result; with no controllers it keeps its
                    // previous value. The whole block is skipped while the avatar is throwing, so
                    // throwing stops both movement and turning.
                    foreach (ICharacterController controller in PhysicsMoveCharacterController.CharacterControllers)
                    {
                        controller.PlayerIndex = AskMyAvatarGame.GetPlayerIndex();

                        mPlayerIsMoving = AskMyAvatarGame.mPlayerCollider.UpdateThirdPersonInput(game_time, AskMyAvatarGame.camera, controller as PhysicsMoveCharacterController);

                        ++index;
                    }
                }
            }

            
            
            // Runs even while throwing, so the avatar keeps following the capsule.
            SetNewPlayerPosition();
                
            

        } // update player

        /// <summary>
        /// Places the signed-in avatar at the capsule's ground position and heading, then picks the
        /// walk or idle animation from mPlayerIsMoving.
        /// </summary>
        private void SetNewPlayerPosition()
        {
            // Nothing happens when there are no avatars yet or no collider.
            if (AskMyAvatarGame.mAvatarManager.mAvatars.Count == 0 ||
                AskMyAvatarGame.mPlayerCollider == null)
            {
                return;
            }
            
            // The modified copy is written back into mAvatars at the end, so the list holds the
            // new position.
            AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex];

            avatar_helper.mPosition = AskMyAvatarGame.mPlayerCollider.World.Translation;
            avatar_helper.mPosition.Y = 0;

            float degrees = AskMyAvatarGame.mPlayerCollider.RotationY;
            degrees = MathHelper.ToDegrees(degrees);
            // RotationY is in radians and becomes degrees turned half a circle, e.g. π/2 gives 90,
            // then 270.
            degrees += 180;

            AskMyAvatarGame.mAvatarManager.SetAvatarPositionAndRotation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, avatar_helper.mPosition, degrees);

            AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex] = avatar_helper;


            // movement
            if (mPlayerIsMoving == true)
            {
                // A throw in progress is never replaced by the walk animation.
                if (AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mCurrentAnimationType != AvatarAnimatorBase.AnimationType.Throw)
                {
                    AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AvatarAnimatorBase.AnimationType.Walk, false);
                }
            }
            else
            {
                // Throw and Celebrate are left to finish; any other animation switches to the
                // player's idle animation.
                if (AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mCurrentAnimationType != AvatarAnimatorBase.AnimationType.Throw &&
                    AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mCurrentAnimationType != AvatarAnimatorBase.AnimationType.Celebrate)
                {
                    AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AskMyAvatarGame.mAvatarManager.mAvatarAnimator.GetIdleAnimForPlayer(), true);
                }
            }
            
        } //update player's position


        /// <summary>
        /// The first moving frame plays a step sound at once, and later steps play each time the
        /// timer passes FOOTSTEPS_WALKING_AUDIO_SPEED. Standing still or any open menu only clears
        /// the playing flag, so the next move starts the steps again.
        /// </summary>
        private void UpdatePlayerFootsteps(
            GameTime game_time)
        {
            // if stopped moving, or if in a menu, then stop footsteps audio 
            if (mPlayerIsMoving == false ||
                AskMyAvatarGame.IsPauseMenuEnabled() == true || 
                AskMyAvatarGame.IsConfirmationDialogEnabled() == true ||
                AskMyAvatarGame.IsAvatarDialogEnabled() == true ||
                AskMyAvatarGame.IsStatsDialogEnabled() == true ||
                AskMyAvatarGame.IsMessageDialogEnabled() == true)
            {
                // Clearing the flag makes the next moving frame play a step sound immediately.
                mPlayerFootstepAudioInfo.mIsPlayingFootsteps = false;
                return;
            }


            // if just started moving, play footsteps audio 
            if (mPlayerFootstepAudioInfo.mIsPlayingFootsteps == false)
            {
                mPlayerFootstepAudioInfo.mIsPlayingFootsteps = true;
                AskMyAvatarGame.mcAudioManager.PlayPlayerFootstepsAudio();
                mPlayerFootstepAudioInfo.mFootstepsTimer_Walking = TimeSpan.Zero;
            }
            else
            {
                // With 16 ms frames, 31 frames give 496 ms, which does not pass the 500 ms limit;
                // the 32nd frame reaches 512 ms and plays the next step.
                mPlayerFootstepAudioInfo.mFootstepsTimer_Walking += game_time.ElapsedGameTime;

                if (mPlayerFootstepAudioInfo.mFootstepsTimer_Walking > TimeSpan.FromSeconds(tPlayerFootstepAudioInfo.FOOTSTEPS_WALKING_AUDIO_SPEED))
                {
                    AskMyAvatarGame.mcAudioManager.PlayPlayerFootstepsAudio();
                    mPlayerFootstepAudioInfo.mFootstepsTimer_Walking = TimeSpan.Zero;
                }
            }
            
        } // UpdatePlayerFootsteps()

        /// <summary>
        /// Gives the avatar manager the horizontal direction from the camera to the player, with
        /// both Y values flattened to 0.
        /// </summary>
        public void RotatePlayerAvatarToFaceTheCamera()
        {
            // Also guards against a signed-in index that lies past the end of the avatar list.
            if (AskMyAvatarGame.mAvatarManager.mAvatars.Count == 0 ||
                AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex >= AskMyAvatarGame.mAvatarManager.mAvatars.Count)
            {
                return;
            }

            AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex];

            Vector3 player_pos = AskMyAvatarGame.mPlayerCollider.World.Translation;
            player_pos.Y = 0;

            Vector3 camera_pos = AskMyAvatarGame.camera.Position;
            camera_pos.Y = 0;

            // Nudging X keeps the difference from being a zero vector, whose Normalize would give
            // NaN, when the camera is level with the player.
            if (camera_pos.X == player_pos.X)
            {
                camera_pos.X += 0.1f;
            }
            Vector3 direction = Vector3.Normalize( player_pos - camera_pos );

            AskMyAvatarGame.mAvatarManager.SetAvatarPositionAndRotation(ref avatar_helper, direction);            
        }

        public void RotatePlayerAvatarToFaceAvatar(int avatar_idx)
        {
        }

        // debug //
        public void SetDebugLine()
        {
 
        }

        // checks player to see if anything will collide with it
        // returns true if something will
        // the scene object collided with is passed back
        public bool DoesCollide(int avatar_index, Vector3 current_pos, Vector3 new_pos, Vector3 forward_direction, ref SceneObject scene_object_collided_with)
        {
            // Cleared first, so it stays null when nothing is hit and also when the hit is another
            // avatar, because that branch never sets it.
            scene_object_collided_with = null;

            Vector3 p = new_pos;
            // The ray starts 0.5 above the new position. Its direction is normalized, so
            // intersection distances are in world units and only hits at more than 0 and less than
            // MIN_DISTANCE_FOR_COLLISION_CHECK count, e.g. a box 0.6 ahead collides but one 1.5
            // ahead does not.
            p.Y += 0.5f;
            
            forward_direction = Vector3.Normalize(forward_direction);

            Ray ray = new Ray(p, forward_direction);

            Vector3 from = p;
            Vector3 to = p;
            to = from + forward_direction * 10;

            // The debug line runs 10 units along the ray and is scaled into the drawing space with
            // WORLD_SCALE_MULTIPLIER; it does not affect the collision test.
            from *= Globals.WORLD_SCALE_MULTIPLIER;
            to *= Globals.WORLD_SCALE_MULTIPLIER;
            AskMyAvatarGame.SetDebugLine(from, to, Color.Red);

            float? intersects;
            
            // check the environment objects
            foreach (SceneEntity scene_object in AskMyAvatarGame.mEnvironmentManager.mEnvironment_1.mSceneObjectsForAvatarCollision)
            {
                // The cast assumes every entry of the collision list is a SceneObject; any other
                // entity type throws here.
                SceneObject scene_obj = (SceneObject)scene_object;
                
                // skip trees
                if (scene_object.Name == "Tree")
                {
                    continue;
                }

                // Environment objects are tested before avatars, so an environment hit is reported
                // even when an avatar is nearer.
                intersects = ray.Intersects(scene_object.WorldBoundingBox);
                if (intersects != null && intersects > 0.0f && intersects < MIN_DISTANCE_FOR_COLLISION_CHECK)
                {
                    scene_object_collided_with = scene_obj;

                    return true;
                }
            }

            // Every other active avatar is tested against its bounding box, skipping the moving
            // avatar itself; the first hit returns.
            for (int i = 0; i < AskMyAvatarGame.mAvatarManager.mAvatars.Count; ++i)
            {
                if (i == avatar_index)
                {
                    continue;
                }

                if (AskMyAvatarGame.mAvatarManager.mAvatars[i].IsActive() == false)
                {
                    continue;
                }

                Avatar avatar = AskMyAvatarGame.mAvatarManager.mAvatars[i].mSunburnsAvatarObject;
                intersects = ray.Intersects(avatar.WorldBoundingBox);

                if (intersects != null && intersects > 0.0f && intersects < MIN_DISTANCE_FOR_COLLISION_CHECK)
                {
                    return true;
                }
            }

            return false;
        } // DoesCollide()



        /// <summary>
        /// Each active, non-walking avatar other than the player turns toward the player if it is
        /// within message distance, or within the wider visible distance and inside the player's
        /// view cone. It turns a little each frame and is told to stop walking.
        /// </summary>
        private void CheckIfAvatarsShouldBeFacingThePlayer(GameTime game_time)
        {
            Matrix player_world = AskMyAvatarGame.mPlayerCollider.World;
            Vector3 player_pos = player_world.Translation;
            player_pos.Y = 0;

            for (int i = 0; i < AskMyAvatarGame.mAvatarManager.mAvatars.Count; ++i)
            {
                if (i == AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex)
                {
                    continue;
                }

                if(AskMyAvatarGame.mAvatarManager.mAvatars[i].IsActive() == false ||
                    AskMyAvatarGame.mAvatarManager.mAvatars[i].mIsWalking == true)                
                {
                    continue;
                }

                AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[i];
                
                Vector3 avatar_pos = avatar_helper.mPosition;

                float dist = Vector3.Distance(player_pos, avatar_pos);
                
                if (dist < Globals.PLAYER_DISTANCE_TO_AVATAR_BEFORE_DISPLAYING_MESSAGE ||
                    (dist < Globals.AVATAR_NOT_TOO_CLOSE_TO_PLAYER_BUT_CAN_BE_SEEN && 
                     IsAvatarInPlayersCone(i, Globals.ANGLE_OF_CONE_FOR_PLAYER_ENGAGING_AVATAR) == true))
                {
                    // Points from the avatar toward the player on the ground plane, since the
                    // player's Y was zeroed above.
                    Vector3 direction = Vector3.Normalize( avatar_pos - player_pos );
                    direction.Y = 0;

                    // Milliseconds is only the millisecond part of the frame time, so this equals
                    // the frame time only for frames under one second. For example, if the speed
                    // constant were 0.01, a 16 ms frame would move the facing 16 percent of the
                    // way toward the player.
                    float lerp_amount = game_time.ElapsedGameTime.Milliseconds * Globals.AVATAR_ROTATION_SPEED_WHEN_FACING_PLAYER;
                    Vector3 new_direction = Vector3.Lerp(avatar_helper.mSunburnsAvatarObject.World.Forward, direction, lerp_amount);
                    new_direction = Vector3.Normalize(new_direction);
                    // Normalized before Y is cleared, so the forward vector stays level for
                    // SetAvatarPositionAndRotation.
                    new_direction.Y = 0;

                    AskMyAvatarGame.mAvatarManager.SetAvatarPositionAndRotation(ref avatar_helper, new_direction);
                    AskMyAvatarGame.mAvatarManager.StopWalking(ref avatar_helper, i);
                    // The changed copy is written back so the rotation and stopped-walking state
                    // persist.
                    AskMyAvatarGame.mAvatarManager.mAvatars[i] = avatar_helper;
                }
            }
        }

        /// <summary>
        /// Opens a question when the player stands still beside an avatar, or keeps an open avatar
        /// dialog alive while the player stays close. It does nothing once every question has been
        /// used, during a fade, while other menus are open or while the dialog belongs to the
        /// postbox.
        /// </summary>
        private void DisplayMessageIfPlayerCloseToAvatar(GameTime game_time)
        {
            // if we've used all the questions already, return
            if (mQuestionManager.mNoMoreQuestionsToView == true)
            {
                return;
            }

            if (AskMyAvatarGame.IsFadeToBlackSystemActive() == true)
            {
                return;
            }

            // if player or avatar is interacting with a menu, return
            if (AskMyAvatarGame.IsPauseMenuEnabled() == true ||
                AskMyAvatarGame.IsStatsDialogEnabled() == true ||
                AskMyAvatarGame.IsMessageDialogEnabled() == true)
            {
                return;
            }

            if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToPostbox() == true)
            {
                return;
            }

            Vector3 player_pos = AskMyAvatarGame.mPlayerCollider.World.Translation;
            player_pos.Y = 0;

            // if avatar in active chat mode
            if (AskMyAvatarGame.IsAvatarDialogEnabled_AndAttachedToAvatar() == true)
            {
                // The avatar the open dialog belongs to, used to measure whether the player has
                // walked away.
                int avatar_index = AskMyAvatarGame.mAvatarDialog.mAvatarIndex;

                Vector3 avatar_pos = AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index].mPosition;
                float dist = Vector3.Distance(player_pos, avatar_pos);

                // if player is still within distance, then reset the timer on the message to disappear
                if (dist < Globals.PLAYER_DISTANCE_TO_AVATAR_BEFORE_DISPLAYING_MESSAGE)
                {
                    AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index];
                    // Refreshed to the full retention time on every frame the player stays within
                    // range.
                    avatar_helper.mTimeForNewMessageTimer = TimeSpan.FromSeconds(Globals.NUM_SECONDS_FOR_AVATAR_TO_RETAIN_MESSAGE);
                    AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index] = avatar_helper;
                }
                // if the player is not in the radius anymore, kill the dialog                
                else
                {
                    // While the stats dialog is up, the dialog is left open even though the player
                    // walked out of range.
                    if (AskMyAvatarGame.IsStatsDialogEnabled() == false)
                    {
                        DisengageFromAvatar(avatar_index, game_time);
                    }
                }

                return;
            }


            // check the distance from the player to all other avatars
            if (mPlayerIsMoving == false)
            {
                // The loop only runs while the player stands still. The first avatar found in
                // range with its message ready opens the dialog and returns, so at most one dialog
                // opens per frame.
                for (int i = 0; i < AskMyAvatarGame.mAvatarManager.mAvatars.Count; ++i)
                {
                    if (i == AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex)
                    {
                        continue;
                    }

                    if (AskMyAvatarGame.mAvatarManager.mAvatars[i].IsActive() == false)
                    {
                        continue;
                    }

                    Vector3 avatar_pos = AskMyAvatarGame.mAvatarManager.mAvatars[i].mPosition;
                    float dist = Vector3.Distance(player_pos, avatar_pos);

                    if (dist < Globals.PLAYER_DISTANCE_TO_AVATAR_BEFORE_DISPLAYING_MESSAGE)
                    {
                        AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[i];
                        // Set right away on the avatar's scene object as soon as the player is in
                        // range, whether or not a question opens.
                        avatar_helper.mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedAndShadowed;
                                                                      

                        // if the message is up, we need to move the avatar's position a bit so the sign
                        // doesn't cover up the box and doesn't look weird
                        if (avatar_helper.mTimeUntilMessageDisplay <= TimeSpan.Zero)
                        {
                            // Hides the environment objects between the player and the camera;
                            // ShowObjectThatWeHidDuringQuestion restores them.
                            HideObjectIfItsInTheWay();

                            // Replays walk then idle on the player up to five times, stopping as
                            // soon as the player's animation differs from this avatar's.
                            for (int j = 0; j < 5; ++j)
                            {
                                if (avatar_helper.mCurrentAnimationType != AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mCurrentAnimationType)
                                {
                                    break;
                                }

                                AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AvatarAnimatorBase.AnimationType.Walk, false);
                                AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AskMyAvatarGame.mAvatarManager.mAvatarAnimator.GetIdleAnimForPlayer(), true);
                            }

                            avatar_helper.mHitBySnowballTimer = TimeSpan.Zero;
                            AskMyAvatarGame.mAvatarManager.StopWalking(ref avatar_helper, i);
                            // Switches the camera's field of view to the question setting;
                            // DisengageFromAvatar switches it back to the in-game setting.
                            AskMyAvatarGame.SetCameraFOVToReach_QUESTIONS(game_time);

                            string question = "";
                            if (avatar_helper.mTimeForNewMessageTimer <= TimeSpan.Zero)
                            {
                                // A new question is drawn only when this avatar's retention timer
                                // has run out; otherwise its stored index is asked again.
                                int question_index;
                                // QUESTIONS
                                question = mQuestionManager.GetNextRandomQuestion(out question_index, i);

                                
                                // since each avatar is asking a different set of questions,
                                // when each avatar hits max number of questions, we need to bail
                                if (question_index == Globals.INVALID_QUESTION_INDEX)
                                {
                                    // Leaves the avatar loop, so no other avatar is tried this
                                    // frame.
                                    break;
                                }


                                // An empty question returns without opening the dialog or writing
                                // the avatar back.
                                if (question == "")
                                {
                                    // this is the fix for the error message box when all questions are done                                    
                                    return;
                                }

                                // Stored so that coming back before the retention timer runs out
                                // shows the same question.
                                avatar_helper.mQuestionIndex = question_index;
                            }
                            else
                            {
                                // when we jump into the avatar again, grab the same question
                                question = mQuestionManager.GetQuestionFromIndex(avatar_helper.mQuestionIndex, true, true);
                            }

                            // Opens the dialog owned by this avatar; the keep-alive branch above
                            // uses its index on later frames.
                            AskMyAvatarGame.EnableAvatarDialog(question, AvatarDialog.eDialogOwner.DIALOG_OWNER__AVATAR, i);

                            // Centres the spinning square on the avatar's ground position.
                            this.EnableHotSquare(avatar_pos);

                            // Starts the retention window; the new timer and question index are
                            // saved back into the list on the next line.
                            avatar_helper.mTimeForNewMessageTimer = TimeSpan.FromSeconds(Globals.NUM_SECONDS_FOR_AVATAR_TO_RETAIN_MESSAGE);
                            AskMyAvatarGame.mAvatarManager.mAvatars[i] = avatar_helper;

                            return;
                        }
                    }
                }
            }
        } // DisplayMessageIfPlayerCloseToAvatar()



        /// <summary>
        /// Casts a ray from a point 2 units along +Z from the player toward the camera. Every
        /// visible collidable environment object the ray meets is hidden and recorded.
        /// </summary>
        public void HideObjectIfItsInTheWay()
        {
            Vector3 position = AskMyAvatarGame.mPlayerCollider.World.Translation;
            position.Z += 2;

            Vector3 camera_pos = AskMyAvatarGame.camera.Position;
            // Same nudge as in RotatePlayerAvatarToFaceTheCamera, so the difference is never a
            // zero vector when the X values match.
            if (camera_pos.X == position.X)
            {
                camera_pos.X += 0.1f;
            }
            Vector3 direction = Vector3.Normalize(position - camera_pos);
            // Negated so the ray runs from the player toward the camera rather than away from it.
            direction = -direction;
            Ray ray = new Ray(position, direction);

            SceneObject scene_object_hit = null;
            float? intersects;

            // check the environment objects
            foreach (SceneEntity scene_object in AskMyAvatarGame.mEnvironmentManager.mEnvironment_1.mSceneObjectsForAvatarCollision)
            {
                scene_object_hit = (SceneObject)scene_object;

                // Objects already hidden are skipped, so repeated calls do not record the same
                // object twice.
                if (scene_object_hit.Visibility == ObjectVisibility.Hidden)
                {
                    continue;
                }

                intersects = ray.Intersects(scene_object.WorldBoundingBox);
                // Any hit counts at any distance, so objects beyond the camera along the same line
                // are hidden too.
                if (intersects != null)
                {
                    mSceneObjectsToHideDuringQuestion.Add(scene_object_hit);
                    scene_object_hit.Visibility = ObjectVisibility.Hidden;
                    
                }
            }            

            

        }

        /// <summary>
        /// Makes every recorded object rendered and shadowed again, except those named "COL_Tree",
        /// then empties the list. Those skipped objects stay hidden, since they leave the list as
        /// well.
        /// </summary>
        public void ShowObjectThatWeHidDuringQuestion()
        {
            for (int i = 0; i < mSceneObjectsToHideDuringQuestion.Count; ++i)
            {
                if (mSceneObjectsToHideDuringQuestion[i].Name == "COL_Tree")
                {
                    continue;
                }

                mSceneObjectsToHideDuringQuestion[i].Visibility = ObjectVisibility.RenderedAndShadowed;
            }

            mSceneObjectsToHideDuringQuestion.Clear();

        }

        /// <summary>
        /// Acts only while the avatar dialog is open. With the stats dialog up, the question is
        /// marked done and the dialog stays open. Otherwise the dialog and square close and the
        /// camera's field of view returns to the in-game setting. Hidden objects are restored in
        /// both cases.
        /// </summary>
        private void DisengageFromAvatar(int avatar_index, GameTime game_time)
        {
            if (AskMyAvatarGame.IsAvatarDialogEnabled() == true)
            {
                // if the stats dialog is up, the question has been already answered
                if (AskMyAvatarGame.IsStatsDialogEnabled() == true)
                {
                    mQuestionManager.SetQuestionToDone(avatar_index, game_time);
                }
                else
                {
                    AskMyAvatarGame.DisableAvatarDialog();
                    this.DisableHotSquare();
                    AskMyAvatarGame.SetCameraFOVToReach_IN_GAME(game_time);
                }

                ShowObjectThatWeHidDuringQuestion();
            }

        }

        /// <summary>
        /// True when the collider's direction and the unit vector toward the avatar form an angle
        /// below cone_angle. For example, a 30 degree cone gives a cosine of about 0.866, so an
        /// avatar 20 degrees off (cosine 0.94) is inside. An avatar at the player's exact position
        /// normalizes to NaN, so the test fails.
        /// </summary>
        private bool IsAvatarInPlayersCone(int avatar_index, float cone_angle)
        {
            Matrix world = AskMyAvatarGame.mPlayerCollider.World;
            Vector3 player_pos = world.Translation;
            player_pos.Y = 0;

            double min_cos = Math.Cos(MathHelper.ToRadians(cone_angle));
            Vector3 dir_to_avatar = AskMyAvatarGame.mAvatarManager.mAvatars[avatar_index].mPosition - player_pos;
            dir_to_avatar.Normalize();

            Vector3 forward = AskMyAvatarGame.mPlayerCollider.World.Forward;
            forward.Normalize();

            if (Vector3.Dot(AskMyAvatarGame.mPlayerCollider.direction, dir_to_avatar) > min_cos)
            {                             
                return true;                  
            }

            return false;
        }


        /// <summary>
        /// The avatar position is scaled by WORLD_SCALE_MULTIPLIER and raised 2 units in that
        /// scaled space. The square becomes visible here, but its mesh transform is only set in the
        /// next UpdateHotSquarePosition.
        /// </summary>
        private void EnableHotSquare(Vector3 avatar_pos)
        {
            mHotSquare.mPosition = avatar_pos;
            mHotSquare.mPosition *= Globals.WORLD_SCALE_MULTIPLIER;
            mHotSquare.mPosition.Y += 2;

            mHotSquare.mSceneObj.Visibility = ObjectVisibility.RenderedOnly;
        }

        /// <summary>
        /// Hiding the square is what stops UpdateHotSquarePosition; position and spin reset so the
        /// next enable starts from zero rotation.
        /// </summary>
        public void DisableHotSquare()
        {
            mHotSquare.mSceneObj.Visibility = ObjectVisibility.Hidden;
            mHotSquare.mPosition = Vector3.Zero;
            mHotSquare.mSpin = 0.0f;
        }


        /// <summary>
        /// Spin decreases each frame and wraps below zero by adding 360, e.g. -5 becomes 355.
        /// </summary>
        private void UpdateHotSquarePosition(GameTime game_time)
        {
            if (mHotSquare.mSceneObj.Visibility == ObjectVisibility.Hidden)
            {
                return;
            }

            mHotSquare.mSpin -= game_time.ElapsedGameTime.Milliseconds * AskMyAvatarGame.GetFrameBasedTimer(game_time, Globals.HOT_SQUARE_SPIN_SPEED);
            if (mHotSquare.mSpin < 0.0f)
            {
                mHotSquare.mSpin = 360.0f + mHotSquare.mSpin;
            }

            RenderableMesh hot_square_mesh = mHotSquare.mSceneObj.RenderableMeshes[0];
            Matrix pos_matrix = Matrix.CreateTranslation(mHotSquare.mPosition);

            // Tilts the mesh about a quarter turn around X, then spins it around Y. XNA multiplies
            // row vectors, so these rotations apply before the translation.
            Matrix rot_matrix = Matrix.CreateRotationX(-1.57f);
            rot_matrix *= Matrix.CreateRotationY(MathHelper.ToRadians(mHotSquare.mSpin));

            hot_square_mesh.MeshToObject = rot_matrix * pos_matrix;
            // Bounds are recalculated after the mesh transform changes, so they follow the moved
            // square.
            mHotSquare.mSceneObj.CalculateBounds();
        }



        public void ProcessInput(GameTime game_time)
        { 
            // bail if the editor is attached
            if (AskMyAvatarGame.mSceneInterface.Editor != null && AskMyAvatarGame.mSceneInterface.Editor.EditorAttached)
                return; // don't update

            // Returns while the pause, confirmation, message or debug menus are up, or during a
            // fade to black.
            if (AskMyAvatarGame.IsPauseMenuEnabled() == true ||
                AskMyAvatarGame.IsConfirmationDialogEnabled() == true ||                
                AskMyAvatarGame.IsMessageDialogEnabled() == true ||
                AskMyAvatarGame.IsDebugMenuActive() == true)
            {
                return;
            }

            if (AskMyAvatarGame.IsFadingToBlack() == true)
            {
                return;
            }

        }


        public void HandleTheUsersGamertagChanging(GameTime game_time)
        {
        }

        public void PressStartActivated()
        {
            // Press start puts the player back at the spawn point.
            ResetPlayerPosition();
            
        }

        /// <summary>
        /// Acts only with a valid signed-in index inside the avatar list and an existing collider.
        /// The capsule goes to a fixed spawn point at the clamp height, the avatar to the same
        /// point on the ground, and the camera just behind it.
        /// </summary>
        public void ResetPlayerPosition()
        {
            if (AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex != AvatarManagerBase.INVALID_AVATAR_INDEX && 
                AskMyAvatarGame.mAvatarManager.mAvatars.Count > AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex &&
                AskMyAvatarGame.mPlayerCollider != null)
            {

                Vector3 position = new Vector3(40f, mPlayerHeightOffset, -29.5f);

                Vector3 diff = Vector3.Zero;

                Matrix world = Matrix.CreateTranslation(position);
                AskMyAvatarGame.mPlayerCollider.World = world;

                AvatarManagerBase.tAvatarInfo avatar_helper = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex];
                position.Y = 0;
                // The avatar stands on the ground (Y = 0) while the capsule above is at the clamp
                // height.
                avatar_helper.mPosition = position;
                AskMyAvatarGame.mAvatarManager.SetAvatarPositionAndRotation(ref avatar_helper, diff);
                AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex] = avatar_helper;

                // have camera go close to the player
                position.Z -= 1.0f;                
                // The camera is placed at ground level, since position.Y was cleared above.
                AskMyAvatarGame.camera.Position = position;    
            }
        }


        public void DrawText(SpriteBatch sprite_batch)
        {
            // Text drawing is left entirely to the snowball.
            mSnowball.DrawText(sprite_batch);
        }



        /// <summary>
        /// The shared reset runs before the children start, so they see the player already back at
        /// the spawn point.
        /// </summary>
        public override void Game_StartNew(GameTime game_time)
        {
            // do general stuff
            Game_StartNewOrResume(game_time);


            mPostbox.Game_StartNew(game_time);
            mSnowman.Game_StartNew(game_time);
            mSnowball.Game_StartNew(game_time);
        
        }

        public override void Game_Resume(GameTime game_time)
        {
            // do general stuff
            Game_StartNewOrResume(game_time);


            // Children resume in the same order as on a new game.
            mPostbox.Game_Resume(game_time);
            mSnowman.Game_Resume(game_time);
            mSnowball.Game_Resume(game_time);
        }

        /// <summary>
        /// The state is not changed here, so the play field stays inactive until
        /// SetPlayFieldStateReady. Setting mFirstTimeIn makes the next paused frame sync the avatar
        /// and spawn the others.
        /// </summary>
        public override void Game_StartNewOrResume(GameTime game_time)
        {
            mFirstTimeIn = true;

            DisableHotSquare();

            // reset
            mPlayerIsMoving = false;
            mPlayerFootstepAudioInfo.Init();

            // put player back into arena
            ResetPlayerPosition();
        }

        public override void Game_End(GameTime game_time)
        {
            // Once out of the play field, Update returns at once every frame.
            mState = Actions.ARCADE_ROOM_STATE__NOT_IN_PLAYFIELD;
        }
              



        // return false if versions mismatch
        public bool Serialize(BinaryReader reader, BinaryWriter writer, String version_number)
        {
            // When a writer is given it takes precedence: the tag is written and the result is
            // true. Otherwise the tag is read and must match. Any exception, such as reading past
            // the stream's end or a null reader, gives false.
            bool version_passed = false;

            // Only this tag is written or checked; no play-field state goes through the stream.
            string identifier = "PLAY_FIELD";

            try
            {
                if (writer != null)
                {
                    writer.Write(identifier);
                    version_passed = true;
                }
                else
                {
                    string test = reader.ReadString();

                    // A different string at this point in the stream means the data does not match
                    // and gives false.
                    if (test == identifier)
                    {
                        version_passed = true;
                    }
                }
            }
            catch
            {
                version_passed = false;
            }

            return version_passed;
        }
        // serialize


        public struct tHotSquareInfo
        {
            public SceneObject mSceneObj;
            public Vector3 mPosition;
            public float mSpin;

            /// <summary>
            /// Also clears the scene object reference, so calling it after LoadHotSquareModel loses
            /// the loaded square.
            /// </summary>
            public void Init()
            {
                mSceneObj = null;
                mPosition = Vector3.Zero;
                mSpin = 0.0f;
            }
        }


        private struct tPlayerFootstepAudioInfo
        {
            /// <summary>
            /// Seconds between repeated step sounds while walking.
            /// </summary>
            public const float FOOTSTEPS_WALKING_AUDIO_SPEED = 0.5f;

            public bool mIsPlayingFootsteps;
            public TimeSpan mFootstepsTimer_Walking;

            /// <summary>
            /// Resets the footsteps so the first moving frame after a start or resume plays a step
            /// immediately.
            /// </summary>
            public void Init()
            {
                mIsPlayingFootsteps = false;
                mFootstepsTimer_Walking = TimeSpan.Zero;
            }
        };


        
        
    }
}
