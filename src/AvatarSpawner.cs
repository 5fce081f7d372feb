/*
 * Places avatars in the world by choosing spawn points inside four corner quadrants of the
 * rectangle given by the world bounds in Globals. Initialize must run first, because it stores the
 * game and avatar manager and computes the quadrants. SpawnAvatar keeps a quadrant index between
 * calls and advances it after every attempt, so successive spawns cycle through top-left,
 * top-right, bottom-right and bottom-left. A candidate point is rejected if it falls inside the
 * bounding box of a listed environment object or of the signed-in player's avatar, and repeated
 * rejections end at a fixed fallback point. The signed-in player's avatar is always placed at the
 * origin with angle 0.
 */
#region Using Statements
using System;

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
#endregion

namespace AskMyAvatar
{
    // AvatarSpawner will be responsible of spawning avatars that the player engages
    // Currently it does a random spawn of the 32 default avatars
    public class AvatarSpawner
    {
        /// <summary>
        /// The game supplies the avatar manager, environment objects and placement call, while
        /// mAvatarManagerBase is used only to clamp the index in SpawnAvatar.
        /// </summary>
        AskMyAvatarGame askmyavatar_game;
        AvatarManagerBase mAvatarManagerBase;

        // Info about the 4 quadrants in which the avatars move around in
        int mCurrentQuadrantForSpawning;
        /// <summary>
        /// Each quadrant is a rectangle on the ground plane, with mLeft and mRight as X limits and
        /// mTop and mBottom as Z limits; mTop is the smaller Z because the world runs from -60 at
        /// the top to -7 at the bottom.
        /// </summary>
        struct tQuadrantInfo
        {
            public float mTop;
            public float mLeft;
            public float mRight;
            public float mBottom;
        }
        /// <summary>
        /// Set only in Initialize.
        /// </summary>
        tQuadrantInfo mTopLeftQuadrant;
        tQuadrantInfo mTopRightQuadrant;
        tQuadrantInfo mBottomRightQuadrant;
        tQuadrantInfo mBottomLeftQuadrant;

        /// <summary>
        /// With the current Globals, height is 53 and width 63, so each quadrant spans 22.5 in Z
        /// and 27.5 in X, leaving an 8-unit gap between quadrants on both axes.
        /// </summary>
        public float WORLD_BOUNDS__HEIGHT, WORLD_BOUNDS__WIDTH, MAX_QUADRANT_HEIGHT, MAX_QUADRANT_WIDTH;

        public AskMyAvatarGame AskMyAvatarGame
        {
            get { return askmyavatar_game; }
            set { askmyavatar_game = value; }
        }

        public void Initialize( AskMyAvatarGame askmyavatar, AvatarManagerBase avatar_manager )
        {
            AskMyAvatarGame = askmyavatar;
            mAvatarManagerBase = avatar_manager;

            // Restarts the round-robin at the top-left quadrant.
            mCurrentQuadrantForSpawning = 0;

            // Math.Abs is needed because TOP (-60) is numerically below BOTTOM (-7), whereas RIGHT
            // already exceeds LEFT.
            WORLD_BOUNDS__HEIGHT = Math.Abs(Globals.WORLD_BOUNDS__TOP - Globals.WORLD_BOUNDS__BOTTOM);
            WORLD_BOUNDS__WIDTH = Globals.WORLD_BOUNDS__RIGHT - Globals.WORLD_BOUNDS__LEFT;
            MAX_QUADRANT_HEIGHT = WORLD_BOUNDS__HEIGHT / 2 - 4;
            MAX_QUADRANT_WIDTH = WORLD_BOUNDS__WIDTH / 2 - 4;

            // 08 60
            mTopLeftQuadrant.mLeft   = Globals.WORLD_BOUNDS__LEFT;
            mTopLeftQuadrant.mTop    = Globals.WORLD_BOUNDS__TOP;
            // Left quadrants extend right from LEFT to 8 + 27.5 = 35.5, and right quadrants extend
            // left from RIGHT, covering 43.5 to 71.
            mTopLeftQuadrant.mRight  = Globals.WORLD_BOUNDS__LEFT + MAX_QUADRANT_WIDTH;
            mTopLeftQuadrant.mBottom = Globals.WORLD_BOUNDS__TOP + MAX_QUADRANT_HEIGHT;

            // 71 60
            mTopRightQuadrant.mLeft = Globals.WORLD_BOUNDS__RIGHT - MAX_QUADRANT_WIDTH;
            mTopRightQuadrant.mTop = Globals.WORLD_BOUNDS__TOP;
            mTopRightQuadrant.mRight = Globals.WORLD_BOUNDS__RIGHT;
            mTopRightQuadrant.mBottom = Globals.WORLD_BOUNDS__TOP + MAX_QUADRANT_HEIGHT;

            // 71 07
            mBottomRightQuadrant.mLeft  = Globals.WORLD_BOUNDS__RIGHT - MAX_QUADRANT_WIDTH;
            // Bottom quadrants are measured up from BOTTOM, so their mTop is -7 - 22.5 = -29.5,
            // while the top quadrants end at -37.5.
            mBottomRightQuadrant.mTop    = Globals.WORLD_BOUNDS__BOTTOM - MAX_QUADRANT_HEIGHT;
            mBottomRightQuadrant.mRight  = Globals.WORLD_BOUNDS__RIGHT;
            mBottomRightQuadrant.mBottom = Globals.WORLD_BOUNDS__BOTTOM;

            // 08 07
            mBottomLeftQuadrant.mLeft   = Globals.WORLD_BOUNDS__LEFT;
            mBottomLeftQuadrant.mTop    = Globals.WORLD_BOUNDS__BOTTOM - MAX_QUADRANT_HEIGHT;
            mBottomLeftQuadrant.mRight  = Globals.WORLD_BOUNDS__LEFT + MAX_QUADRANT_WIDTH;
            mBottomLeftQuadrant.mBottom = Globals.WORLD_BOUNDS__BOTTOM;
        }

        /// <summary>
        /// Spawns every avatar in the game's manager list except the signed-in player's, which is
        /// left untouched; if the signed-in index matches no list position, none is skipped.
        /// </summary>
        public void SpawnAllAvatars()
        {
            for ( int i = 0; i < AskMyAvatarGame.mAvatarManager.mAvatars.Count; i++)
            {
                if (i == AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex)
                {
                    continue;
                }

                SpawnAvatar(i);
            }
        }

        // SpawnAvatar()
        //
        // Originally did not check for avatar_index being anything other than default
        // avatars and did not account for 32 - 64 avatar indexes which is uninitialized
        public void SpawnAvatar( int avatar_index )
        {
            // An out-of-range index is clamped to the last avatar, so index 40 with 32 avatars
            // becomes 31; with an empty list the clamp gives -1 and nothing is spawned.
            if (avatar_index >= mAvatarManagerBase.mAvatars.Count)
            {
                avatar_index = mAvatarManagerBase.mAvatars.Count - 1;

                if (avatar_index < 0)
                {
                    return;
                }
            }

            Vector3 random_position = Vector3.Zero;
            float random_angle = 0.0f;

            // The signed-in player's avatar skips the collision search entirely.
            if (avatar_index == AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex)
            {
                random_position = Vector3.Zero;
                random_angle = 0.0f;
            }
            else
            {
                bool invalid_spawn = true;
                int attempt_count = 0;
                
                // Each pass picks a point in the current quadrant and then advances the quadrant,
                // so a rejected point is retried in the next quadrant rather than the same one.
                while (invalid_spawn)
                {
                    if (mCurrentQuadrantForSpawning == 0)
                    {
                        random_position = new Vector3(
                            RNG.GetRandomFloat( mTopLeftQuadrant.mLeft, mTopLeftQuadrant.mRight ),
                            0,
                            RNG.GetRandomFloat( mTopLeftQuadrant.mTop, mTopLeftQuadrant.mBottom ) );
                    }
                    else if (mCurrentQuadrantForSpawning == 1)
                    {
                        random_position = new Vector3(
                            RNG.GetRandomFloat( mTopRightQuadrant.mLeft, mTopRightQuadrant.mRight ),
                            0,
                            RNG.GetRandomFloat( mTopRightQuadrant.mTop, mTopRightQuadrant.mBottom ) );
                    }
                    else if (mCurrentQuadrantForSpawning == 2)
                    {
                        random_position = new Vector3(
                            RNG.GetRandomFloat( mBottomRightQuadrant.mLeft, mBottomRightQuadrant.mRight ),
                            0,
                            RNG.GetRandomFloat( mBottomRightQuadrant.mTop, mBottomRightQuadrant.mBottom ) );
                    }
                    else
                    {
                        random_position = new Vector3(
                            RNG.GetRandomFloat( mBottomLeftQuadrant.mLeft, mBottomLeftQuadrant.mRight ),
                            0,
                            RNG.GetRandomFloat( mBottomLeftQuadrant.mTop, mBottomLeftQuadrant.mBottom ) );
                    }


                    // Wraps 3 back to 0, and the index carries over to the next SpawnAvatar call.
                    mCurrentQuadrantForSpawning++;
                    if (mCurrentQuadrantForSpawning > 3)
                    {
                        mCurrentQuadrantForSpawning = 0;
                    }

                    // Fix height of sphere for collision detection
                    Vector3 spawning_position = random_position;
                    // Only this copy is raised for the containment tests; the position actually
                    // placed keeps Y at 0.
                    spawning_position.Y += 0.1f;
                    invalid_spawn = false;

                    // Make sure no collisions with objects in the environment
                    // Went through the trouble of having a list of objects in the
                    // environment that should collide so that this fast collision detection
                    // could be accomplished :-)
                    foreach (SceneEntity se in AskMyAvatarGame.mEnvironmentManager.mEnvironment_1.mSceneObjectsForAvatarCollision)
                    {
                        SceneObject so = (SceneObject)se;
                        BoundingBox box = so.WorldBoundingBox;
                        // Only a Contains result rejects the spot, and the first such hit ends the
                        // scan.
                        ContainmentType contain_type = box.Contains(spawning_position);
                        if (contain_type == ContainmentType.Contains)
                        {
                            invalid_spawn = true;
                            break;
                        }
                    }

                    if (!invalid_spawn)
                    {
                        // The player's box is checked only when the signed-in index is valid and
                        // inside the list, which keeps the indexer in range.
                        if ((AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex != AvatarManagerBase.INVALID_AVATAR_INDEX) &&
                            (AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex < AskMyAvatarGame.mAvatarManager.mAvatars.Count))
                        {
                            SynapseGaming.LightingSystem.Rendering.Avatar player_avatar = AskMyAvatarGame.mAvatarManager.mAvatars[AskMyAvatarGame.mAvatarManager.mSignedInPlayerIndex].mSunburnsAvatarObject;
                            ContainmentType contain_type = player_avatar.WorldBoundingBox.Contains(spawning_position);
                            if (contain_type == ContainmentType.Contains)
                            {
                                invalid_spawn = true;
                            }
                        }
                    }

                    if (invalid_spawn)
                    {
                        // The 21st rejected attempt (count 21 > 20) switches to the fixed point X
                        // 28, Z -27 without further collision checks, so the loop always ends.
                        ++attempt_count;
                        if (attempt_count > 20)
                        {
                            random_position.X = 28;
                            random_position.Z = -27;
                            invalid_spawn = false;
                        }
                    }
                }

                // Something is wrong with random initialized floats above, revert to default value
                if (random_position.X < Globals.WORLD_BOUNDS__LEFT 
                 || random_position.X > Globals.WORLD_BOUNDS__RIGHT 
                 || random_position.Z < Globals.WORLD_BOUNDS__TOP 
                 || random_position.Z > Globals.WORLD_BOUNDS__BOTTOM)
                {
                    // The fallback point lies inside the world bounds (8 ≤ 28 ≤ 71 and -60 ≤ -27 ≤
                    // -7), so it passes this same check.
                    random_position.X = 28;
                    random_position.Z = -27;
                }

                // The angle is drawn only for non-player avatars, between 0 and 360, after the
                // position is settled.
                random_angle = RNG.GetRandomFloat( 0, 360 );
            }

            // The avatar is enabled before it is positioned, and both calls use the possibly
            // clamped index.
            AskMyAvatarGame.mAvatarManager.EnableAvatar(avatar_index);
            AskMyAvatarGame.SetAvatarPositionAndRotation(avatar_index, random_position, random_angle);
        }
    }
}
