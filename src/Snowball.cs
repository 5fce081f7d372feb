/*
 * Keeps a fixed pool of throwable snowballs, each a rendered mesh paired with a physics collider
 * in the scene. Update copies enabled colliders' positions onto their meshes every frame. Unless a
 * dialog, pause or debug menu is open, it then fades the hit-counter text and starts the throw
 * animation when the throw input arrives and a ball is free. ThrowSnowball launches a free ball
 * from in front of the signed-in avatar. OnSnowballCollision returns it to the pool, plays sound
 * and particles, and for an avatar target stops and turns it and updates the hit count. Pool
 * entries are structs, so edits are copied back.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using DPSF;
using DPSF.ParticleSystems;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;

namespace AskMyAvatar
{
    public class Snowball
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        private AskMyAvatarGame askmyavatar_game = null;
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        //
        const float SNOWBALL_SCALE = 0.01F;
        /// <summary>
        /// Pool size: at most four snowballs can be in flight, and a throw made while all four are
        /// enabled does nothing.
        /// </summary>
        const int MAX_SNOWBALLS = 4;
        // Struct for holding 1 snowball's info
        public struct tSnowballInfo
        {
            /// <summary>
            /// Marks a ball as in flight. Only enabled balls have their mesh synced and react to
            /// collisions.
            /// </summary>
            public bool mEnabled;
            /// <summary>
            /// Mesh and collider are reference objects, so setting their properties through a copy
            /// of this struct reaches the real objects. Only mEnabled needs the copy written back
            /// to the list.
            /// </summary>
            public SceneObject mSnowballObject;
            public SnowballCollider mSnowballCollider;
            //
            public void Init()
            {
                mEnabled = false;
                mSnowballObject = null;
                mSnowballCollider = null;
            }
        } // end struct tSnowballInfo
        //
        private List<tSnowballInfo> mSnowballInfo = new List<tSnowballInfo>(MAX_SNOWBALLS);
        //
        private PlayField mPlayField;
        //
        private Matrix mSnowballScaleMatrix;
        //
        private DPSF.ParticleSystems.ExplosionDebrisParticleSystem mcExplosionDebrisParticleSystem = null;
        //
        // Struct for holding ball hit information to the player
        public struct tSnowballHitsInfo
        {
            /// <summary>
            /// How long the hit count stays on screen after a new avatar is hit.
            /// </summary>
            public const float NUM_SECONDS_TO_DISPLAY_SNOWBALL_HITS = 5.0f;
            /// <summary>
            /// UpdateSnowballHitsDisplay fades the text with the class-level
            /// DISPLAY_TRANSPARENCY_SPEED, 3 per update, not with this constant.
            /// </summary>
            public const float DISPLAY_TRANSPARENCY_SPEED = 5.0f;
            //
            public int mNumberOfAvatarsHitBySnowball;
            public TimeSpan mSnowballHitsDisplayTimer;
            /// <summary>
            /// Alpha of the hit text on a 0..255 scale, cast straight to a byte in DrawText.
            /// </summary>
            public float mDisplayTransparency;
            public string mMessage;
            //
            public void Init()
            {
                mNumberOfAvatarsHitBySnowball = 0;
                mSnowballHitsDisplayTimer = TimeSpan.Zero;
                mDisplayTransparency = 255.0f;
                mMessage = "";
            }
        } // end struct tSnowballHitsInfo

        // Used for drawing # of avatars hit with snowball text
        private tSnowballHitsInfo mSnowballHitsInfo;
        //
        private const float SNOWBALL_THROW_HEIGHT_OFFSET = 1.3f;
        /// <summary>
        /// ThrowSnowball normalizes the avatar's forward vector before scaling it by this, so every
        /// throw gets a push of the same magnitude.
        /// </summary>
        private const float THROW_FORCE = 950.0f;
        private const float POSITION_IN_FRONT_OF_PLAYER_OFFSET = 1.0f;
        //
        private const float DISPLAY_TRANSPARENCY_SPEED = 3.0f;
        /// <summary>
        /// Anchor for the hit-count text as fractions of the screen: centred at half the width and
        /// placed at 10% of the height.
        /// </summary>
        private const float SNOWBALL_HITS_POS_X = 0.5f;
        private const float SNOWBALL_HITS_POS_Y = 0.1f;
        /////////////////////////////////////////////////////////////////////////

        // Initialization ////////////////////////////////////////////////////////
        //
        public void Initialize(AskMyAvatarGame askmyavatar, PlayField playfield)
        {
            // Must precede LoadContent and Update, which reach the scene, content and input
            // through this reference. The scale matrix is built once here and reused for every
            // ball's mesh and collider.
            AskMyAvatarGame = askmyavatar;
            //
            mPlayField = playfield;
            //
            mSnowballScaleMatrix = Matrix.CreateScale(SNOWBALL_SCALE);
        }
        //
        public void LoadContent()
        {
            // Load the snowballs as well as their colliders
            for (int index = 0; index < MAX_SNOWBALLS; index++)
            {
                // Create the snowball now
                Model model = AskMyAvatarGame.mContentRepository.Load<Model>("Models/SnowBall");

                // Get the mesh
                ModelMesh mesh = model.Meshes[0];

                // Create the SceneObject & set its World position
                tSnowballInfo snowball_info_to_submit;
                // Built as a local and added to the list at the end of the loop, so every field is
                // set before the struct is copied in.
                snowball_info_to_submit = new tSnowballInfo();
                snowball_info_to_submit.mSnowballObject = new SceneObject(mesh);
                // Starts at the shared world matrix. Since mEnabled is still false,
                // DisableAllSnowballs below moves only the collider, and the mesh stays here,
                // hidden, until a throw enables the ball.
                snowball_info_to_submit.mSnowballObject.World = AskMyAvatarGame.msWorldMatrix;
                snowball_info_to_submit.mSnowballObject.UpdateType = UpdateType.Automatic;
                AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(snowball_info_to_submit.mSnowballObject);

                // Create the snowball collider
                snowball_info_to_submit.mSnowballCollider = new SnowballCollider();
                AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(snowball_info_to_submit.mSnowballCollider);
                // All colliders share one handler, which works out which ball was hit by comparing
                // collider references.
                snowball_info_to_submit.mSnowballCollider.CollisionReactEvent += OnSnowballCollision;

                //
                mSnowballInfo.Add(snowball_info_to_submit);
            }

            //
            DisableAllSnowballs();

            // The particle system is created only once, even if LoadContent runs again. The
            // snowball list gets MAX_SNOWBALLS new entries on every call; UnloadContent empties
            // it.
            if (mcExplosionDebrisParticleSystem == null)
            {
                // Create and set-up the Explosion Debris Particle System
                mcExplosionDebrisParticleSystem = new ExplosionDebrisParticleSystem(AskMyAvatarGame);

                // Add it to the ParticleSystemManager
                mcExplosionDebrisParticleSystem.DrawOrder = 120;
                AskMyAvatarGame.mcParticleSystemManager.AddParticleSystem(mcExplosionDebrisParticleSystem);
                // Loads the particle system's resources. DoSnowballCollisionEffect checks
                // IsInitialized, so a burst requested before this completes is skipped.
                mcExplosionDebrisParticleSystem.AutoInitialize(AskMyAvatarGame.GraphicsDevice, AskMyAvatarGame.Content, AskMyAvatarGame.mcSpriteBatch);

                // Turn off automatic memory management
                mcExplosionDebrisParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
        }
        //
        public void UnloadContent()
        {
            for (int index = 0; index < mSnowballInfo.Count; index++)
            {
                // Each ball's mesh and collider leave the scene, and the collider its handler.
                AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mSnowballInfo[index].mSnowballObject);
                AskMyAvatarGame.mSceneInterface.ObjectManager.Remove(mSnowballInfo[index].mSnowballCollider);
                mSnowballInfo[index].mSnowballCollider.CollisionReactEvent -= OnSnowballCollision;
            }
            // The pool is emptied, so LoadContent builds MAX_SNOWBALLS entries anew.
            mSnowballInfo.Clear();

            if (mcExplosionDebrisParticleSystem != null)
            {
                mcExplosionDebrisParticleSystem.Destroy();
            }
        }
        //
        /////////////////////////////////////////////////////////////////////////

        // Disabling & Enabling ////////////////////////////////////////////////////////
        //
        //
        private void DisableAllSnowballs()
        {
            // Parks every pooled ball; this runs on load and on each new or resumed game.
            for (int index = 0; index < mSnowballInfo.Count; index++)
            {
                DisableSnowball(index);
            }
        }
        //
        //
        private void DisableSnowball(int snowball_index)
        {
            // Out-of-range indices are ignored.
            if (snowball_index < 0 || snowball_index >= mSnowballInfo.Count) { return; }

            //
            // Place snowball far away and hide it
            //
            mSnowballInfo[snowball_index].mSnowballObject.Visibility = ObjectVisibility.None;
            // The parking spot is the fixed point (1, 1, 1). The ball is kept out of view by
            // Visibility None, not by distance.
            Vector3 snowball_far_away = new Vector3(1.0F, 1.0F, 1.0f);
            SetSnowballPosition_Collider(snowball_index, snowball_far_away);
            // This syncs every enabled ball. The ball being disabled is still flagged enabled
            // here, so its mesh snaps to the parked position before the flag clears, and later
            // syncs skip it.
            UpdateSnowballPosition_SceneObject();

            //
            // remove forces
            //
            if (mSnowballInfo[snowball_index].mSnowballCollider.CollisionMove != null)
            {
                // Forces are cleared so the parked collider carries no earlier push.
                mSnowballInfo[snowball_index].mSnowballCollider.CollisionMove.RemoveForces();
            }

            // 
            tSnowballInfo snowball_info = mSnowballInfo[snowball_index];
            // The list indexer returns a copy of the struct, so the flag change has to be written
            // back by index.
            snowball_info.mEnabled = false;
            mSnowballInfo[snowball_index] = snowball_info;
        }
        //
        /////////////////////////////////////////////////////////////////////////

        // Update ////////////////////////////////////////////////////////////
        //
        public void Update(GameTime game_time)
        {
            // Runs before the dialog check so meshes keep following their colliders even while a
            // menu holds up play.
            UpdateSnowballPosition_SceneObject();

            //
            ///////////////
            //
            if (AskMyAvatarGame.IsAvatarDialogEnabled() == true ||
                AskMyAvatarGame.IsPauseMenuEnabled() == true ||
                AskMyAvatarGame.IsConfirmationDialogEnabled() == true ||
                AskMyAvatarGame.IsMessageDialogEnabled() == true ||
                AskMyAvatarGame.IsDebugMenuActive() == true)
                return;
            //
            UpdateSnowballHitsDisplay(game_time);
            //
            if (AskMyAvatarGame.KeyWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Throw.mKey) ||
                AskMyAvatarGame.ButtonWasJustPressed(AskMyAvatarGame.mFeaturesInterface.mFeaturesInterface_Throw.mButton))
            {
                int available_snowball_index = -1;
                // The throw animation starts only when at least one ball is free; ThrowSnowball
                // repeats the search when it launches.
                if (IsThereAnAvailableSnowballToThrow(out available_snowball_index) == true)
                {
                    AskMyAvatarGame.mAvatarManager.mAvatarAnimator.PlayAnimation(AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex, AvatarAnimatorBase.AnimationType.Throw, false);
                }
            }
        } // end function Update(GameTime game_time)
        //
        private void UpdateSnowballHitsDisplay(GameTime game_time)
        {
            // The timer freezes while a dialog or menu is open, because Update returns before
            // calling this. Alpha falls by a fixed 3 per update, not by elapsed time. From 255 it
            // reaches 0 after 85 updates, about 1.4 s at 60 updates per second, well before the 5
            // s timer ends, so the text is then drawn fully transparent.
            if (mSnowballHitsInfo.mSnowballHitsDisplayTimer > TimeSpan.Zero)
            {
                mSnowballHitsInfo.mSnowballHitsDisplayTimer -= game_time.ElapsedGameTime;
                if (mSnowballHitsInfo.mSnowballHitsDisplayTimer <= TimeSpan.Zero)
                {
                    mSnowballHitsInfo.mSnowballHitsDisplayTimer = TimeSpan.Zero;
                }
                else
                {
                    mSnowballHitsInfo.mDisplayTransparency -= DISPLAY_TRANSPARENCY_SPEED;
                    if (mSnowballHitsInfo.mDisplayTransparency < 0.0f)
                    {
                        mSnowballHitsInfo.mDisplayTransparency = 0.0f;
                    }
                }
            }
        } // end function UpdateSnowballHitsDisplay(GameTime game_time)
        //
        private void SetSnowballPosition_Collider(int snowball_index, Vector3 position)
        {
            Matrix snowball_world_translated = Matrix.CreateTranslation(position);
            // Scale, then translate (XNA row-vector order): the ball is shrunk to 1% about its
            // origin and then moved to the given position.
            mSnowballInfo[snowball_index].mSnowballCollider.World = mSnowballScaleMatrix * snowball_world_translated;
        }
        //
        private void UpdateSnowballPosition_SceneObject()
        {
            // Only enabled balls follow their colliders; parked meshes keep their last world
            // matrix.
            for (int index = 0; index < mSnowballInfo.Count; index++)
            {
                if (mSnowballInfo[index].mEnabled == true)
                {
                    // Position the SceneObject/Snowball to the Colliders Position
                    // Get the position from the collider
                    Vector3 position = mSnowballInfo[index].mSnowballCollider.World.Translation;

                    // Create the snowball world position (translate from origin and scale)
                    Matrix snowball_world_translated = Matrix.CreateTranslation(position);
                    mSnowballInfo[index].mSnowballObject.World = mSnowballScaleMatrix * snowball_world_translated;
                }
            }
        }
        //
        private bool IsThereAnAvailableSnowballToThrow(out int snowball_index)
        {
            // Returns the first disabled ball in pool order. With all four in flight it returns
            // false and leaves the index at -1.
            snowball_index = -1;
            //
            for (int index = 0; index < mSnowballInfo.Count; index++)
            {
                if (mSnowballInfo[index].mEnabled == false)
                {
                    snowball_index = index;
                    return true;
                }
            }
            //
            return false;
        }
        //
        public void ThrowSnowball()
        {
            int snowball_index = -1;
            // With no free ball the throw is dropped, sound included.
            if (IsThereAnAvailableSnowballToThrow(out snowball_index) == false) return;

            //
            // Play Sound Cue for snowball throw
            AskMyAvatarGame.mcAudioManager.Play3DCue("SnowballThrow", AskMyAvatarGame.GetAudioCameraObject());

            //
            tSnowballInfo snowball_info = mSnowballInfo[snowball_index];

            // Remove all forces currently on the ball
            if (snowball_info.mSnowballCollider.CollisionMove != null)
            {
                snowball_info.mSnowballCollider.CollisionMove.RemoveForces();
            }

            //
            Matrix avatar_world = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mSunburnsAvatarObject.World;

            //
            // Set the initial Snowball position
            //
            snowball_info.mSnowballObject.Visibility = ObjectVisibility.Rendered | ObjectVisibility.CastShadows | ObjectVisibility.Occluder;
            //
            Vector3 throw_direction = avatar_world.Forward;
            // Example: an avatar at (2, 0, 5) facing (0, 0, -1) gives a start of (2, 1.3, 4) and,
            // after normalizing, a force of (0, 0, -950).
            Vector3 snowball_start_position = avatar_world.Translation;
            snowball_start_position.Y = snowball_start_position.Y + SNOWBALL_THROW_HEIGHT_OFFSET;
            // The offset uses the forward vector before normalization, so its length follows the
            // avatar matrix's scale; the force below normalizes it first.
            snowball_start_position = snowball_start_position + (POSITION_IN_FRONT_OF_PLAYER_OFFSET * throw_direction);
            SetSnowballPosition_Collider(snowball_index, snowball_start_position);
            //

            //
            // Apply Collision Force on the Snowball
            //
            throw_direction = Vector3.Normalize(throw_direction);
            throw_direction = throw_direction * THROW_FORCE;
            snowball_info.mSnowballCollider.CollisionMove.ApplyObjectForce(throw_direction);

            // Mark the snowball to now be enabled
            snowball_info.mEnabled = true;

            //
            mSnowballInfo[snowball_index] = snowball_info;
        }
        /////////////////////////////////////////////////////////////////////////

        //
        private void OnSnowballCollision(IMovableObject collider, IMovableObject collidee, CollisionPoint worldcollisionpoint, ref bool collisionhandled)
        {
            // The sender is matched by reference against the pool. A collider from outside the
            // pool, or a failed cast, leaves the index at -1 and the event is ignored. Parked
            // balls can still collide, but the handler ignores them because they are not enabled.
            SnowballCollider snowball_collider = collider as SnowballCollider;
            //
            int snowball_index = -1;
            for (int index = 0; index < mSnowballInfo.Count; index++)
            {
                if (mSnowballInfo[index].mSnowballCollider == snowball_collider)
                {
                    snowball_index = index;
                    break;
                }
            }
            //
            if (snowball_index == -1) return;

            //
            if (mSnowballInfo[snowball_index].mEnabled == false)
                return;


            //
            // Play Sound Cue for snowball impact
            if (AskMyAvatarGame.mcAudioManager.IsPlaying("SnowballImpact") == false)
            {
                // The impact cue is skipped while one is still playing, so quick successive hits
                // don't stack the sound.
                AskMyAvatarGame.mcAudioManager.Play3DCue("SnowballImpact", AskMyAvatarGame.GetAudioCameraObject());
            }
            // The burst uses the collider's position before DisableSnowball moves it to the
            // parking spot.
            DoSnowballCollisionEffect(mSnowballInfo[snowball_index].mSnowballCollider.World.Translation, Color.White);

            //
            DisableSnowball(snowball_index);
            //
            AvatarCollider avatar_collider = collidee as AvatarCollider;
            //
            if (avatar_collider != null)
            {
                // An index outside the avatar list ends the handler before any avatar change or
                // write-back.
                if (avatar_collider.mAvatarIndexAttachedTo < 0 || avatar_collider.mAvatarIndexAttachedTo >= AskMyAvatarGame.mAvatarManager.mAvatars.Count) return;
                //
                AvatarManagerBase.tAvatarInfo avatar_info_to_modify = AskMyAvatarGame.mAvatarManager.mAvatars[avatar_collider.mAvatarIndexAttachedTo];
                avatar_info_to_modify.mHitBySnowballTimer = TimeSpan.FromSeconds(Globals.NUM_SECONDS_TO_SHOW_EXCLAMATION_WHEN_HIT_BY_SNOWBALL);
                AskMyAvatarGame.mAvatarManager.StopWalking(ref avatar_info_to_modify, avatar_collider.mAvatarIndexAttachedTo);
                //
                // Set Avatar rotation to face back towards player
                //
                Vector3 player_pos = AskMyAvatarGame.mPlayerCollider.World.Translation;
                // The player's height is dropped before the subtraction, so the direction is taken
                // across the ground plane.
                player_pos.Y = 0.0f;
                //
                Vector3 avatar_facing = Vector3.Normalize(avatar_info_to_modify.mPosition - player_pos);
                // Y is zeroed after normalizing, so the vector has unit length only when the
                // avatar's own Y is 0. Example: avatar (3, 0, 4) and player (0, y, 0) give (0.6,
                // 0, 0.8), pointing from the player toward the avatar.
                avatar_facing.Y = 0.0f;
                //
                AskMyAvatarGame.mAvatarManager.SetAvatarPositionAndRotation(ref avatar_info_to_modify, avatar_facing);

                //
                // Update Display Info
                //
                if (avatar_info_to_modify.mWasHitBySnowball == false)
                {
                    // Each avatar adds to the count only on its first hit; repeat hits still stop
                    // and turn it.
                    avatar_info_to_modify.mWasHitBySnowball = true;
                    mSnowballHitsInfo.mNumberOfAvatarsHitBySnowball += 1;
                    //
                    int num_avatars_hit_total = Globals.MAX_AVATARS;
                    if (AskMyAvatarGame.mAvatarManager.mAvatarLoader.mAvatarLoadingState == AvatarLoaderBase.eAvatarLoadingState.AVATAR_LOADING_STATE__DONE)
                    {
                        num_avatars_hit_total = AskMyAvatarGame.mAvatarManager.mAvatars.Count;
                    }
                    num_avatars_hit_total -= 1;
                    mSnowballHitsInfo.mMessage = mSnowballHitsInfo.mNumberOfAvatarsHitBySnowball + "/" + num_avatars_hit_total;
                    //
                    mSnowballHitsInfo.mSnowballHitsDisplayTimer = TimeSpan.FromSeconds(tSnowballHitsInfo.NUM_SECONDS_TO_DISPLAY_SNOWBALL_HITS);
                    mSnowballHitsInfo.mDisplayTransparency = 255.0f;
                    //
                    //
                    if (mSnowballHitsInfo.mNumberOfAvatarsHitBySnowball == (AskMyAvatarGame.mAvatarManager.mAvatars.Count - 1))
                    {
                        AskMyAvatarGame.mcAudioManager.Play3DCue("MilestoneAchieved", AskMyAvatarGame.GetAudioCameraObject());
                        //
                        AskMyAvatarGame.EnableMessageDialog("You've hit\nEveryone!", "CONGRATS!");
                    }
                }


                // Update
                AskMyAvatarGame.mAvatarManager.mAvatars[avatar_collider.mAvatarIndexAttachedTo] = avatar_info_to_modify;
                //
            } // end if (avatar_collider != null)
            //
        } // end private void OnSnowballCollision(IMovableObject collider, IMovableObject collidee, CollisionPoint worldcollisionpoint, ref bool collisionhandled)
        //
        public void DoSnowballCollisionEffect(Vector3 pos, Color color)
        {
            // Bursts are skipped until the particle system exists and has initialized.
            if (mcExplosionDebrisParticleSystem == null) return;
            if (mcExplosionDebrisParticleSystem.IsInitialized == false) return;

            //
            mcExplosionDebrisParticleSystem.ShockwaveZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXYAxisEnabled = false;
            // Only the X-axis shockwave ring is enabled. Each call sets all nine flags, so the
            // setup doesn't depend on earlier bursts.
            mcExplosionDebrisParticleSystem.ShockwaveXAxisEnabled = true;
            mcExplosionDebrisParticleSystem.ShockwaveTransparency = 0.8F;
            mcExplosionDebrisParticleSystem.ShockwaveColor = color;
            mcExplosionDebrisParticleSystem.ShockwaveDuration = 1.0F;
            mcExplosionDebrisParticleSystem.ShockwaveSize = 5;
            //
            mcExplosionDebrisParticleSystem.mCameraPos = AskMyAvatarGame.camera.Position;

            //
            mcExplosionDebrisParticleSystem.Emitter.PositionData.Position = pos;
            // The emitter is moved to the impact point before Explode, so the burst appears there.
            mcExplosionDebrisParticleSystem.Explode();
        } // end function DoSnowballCollisionEffect(Vector3 pos, Color color)



        //
        //
        //
        //
        public void DrawText(SpriteBatch sprite_batch)
        {
            //
            // Draw Number of avatars hit by snowball detail text
            //
            if (mSnowballHitsInfo.mSnowballHitsDisplayTimer <= TimeSpan.Zero)
                return;
            //
            Color transparency_color = Color.White;
            // The cast stays in range because the fade starts at 255 and Update clamps it at 0.
            transparency_color.A = (byte)mSnowballHitsInfo.mDisplayTransparency;
            //
            int draw_x_pos = (int)(AskMyAvatarGame.gScreenSize_Width * SNOWBALL_HITS_POS_X);
            int draw_y_pos = (int)(AskMyAvatarGame.gScreenSize_Height * SNOWBALL_HITS_POS_Y);
            Vector2 text_width = AskMyAvatarGame.mcFont_36.MeasureString(mSnowballHitsInfo.mMessage);
            // Centring subtracts half the measured text width. Example: a 1280-wide screen gives x
            // = 640, so text 100 pixels wide starts at 590; a 720-high screen puts it at y = 72.
            draw_x_pos = draw_x_pos - ((int)text_width.X / 2);
            Vector2 text_pos = new Vector2(draw_x_pos, draw_y_pos);
            AskMyAvatarGame.DrawStringWithShadow(sprite_batch, AskMyAvatarGame.mcFont_36, mSnowballHitsInfo.mMessage, text_pos, transparency_color);
        } // end function DrawText(SpriteBatch sprite_batch)



        //
        //
        //
        //
        public void Game_StartNew(GameTime game_time)
        {
            // New and resumed games share the same reset.
            Game_StartNewOrResume(game_time);
        }
        //
        public void Game_Resume(GameTime game_time)
        {
            Game_StartNewOrResume(game_time);
        }
        //
        public void Game_StartNewOrResume(GameTime game_time)
        {
            // Parks every ball and zeroes the hit counter, timer and message. The avatars' own hit
            // flags are kept in the avatar manager and are not changed here.
            DisableAllSnowballs();
            mSnowballHitsInfo.Init();
        }
        /////////////////////////////////////////////////////////////////////////

        // end class Snowball
    }
}
