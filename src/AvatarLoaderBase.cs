/*
 * Creates an avatar from its description: a renderer, a scene avatar object and, for avatars other
 * than the signed-in player, a collider. These are registered with the game's scene and the avatar
 * is placed disabled at a fixed loading position. The new entry is appended to
 * mAvatarManagerBase.mAvatars and the spawner is then asked to spawn it. Initialize must run first
 * so that the game and manager references are set. Reset returns the loading fields to their
 * not-started values.
 */
using System;
using System.Linq;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;

using AskMyAvatar;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;

namespace AskMyAvatar
{
    public class AvatarLoaderBase
    {
        private AskMyAvatarGame askmyavatar_game;
        public AskMyAvatarGame AskMyAvatarGame
        {
            get
            {
                return askmyavatar_game;
            }
            set
            {
                askmyavatar_game = value;
            }
        }
        public AvatarManagerBase mAvatarManagerBase;

        public bool mAvatarsHaveBeenLoaded;
        public enum eAvatarLoadingState
        {
            AVATAR_LOADING_STATE__NOT_STARTED,
            AVATAR_LOADING_STATE__STARTED,
            AVATAR_LOADING_STATE__WAITING_FOR_LOAD,
            AVATAR_LOADING_STATE__DONE,
        };
        public eAvatarLoadingState mAvatarLoadingState;
        public int mCurrentAvatarIndexLoading;

        public void Initialize(AskMyAvatarGame askmyavatar, AvatarManagerBase avatar_manager)
        {
            AskMyAvatarGame = askmyavatar;
            mAvatarManagerBase = avatar_manager;
        }
        public void Reset()
        {
            mAvatarsHaveBeenLoaded = false;
            mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__NOT_STARTED;
            mCurrentAvatarIndexLoading = -1;
        }

        /// <summary>
        /// Returns true once the avatar entry has been added, whether or not spawning succeeds. The
        /// entry goes to the end of the list, so its position equals avatar_index only when lower
        /// indexes were filled in order.
        /// </summary>
        public bool LoadAvatar(int avatar_index, AvatarDescription avatar_description, Vector3 avatar_position, float avatar_rotation, string avatar_name)
        {
            bool avatar_loaded = false;
            int num_avatars_before = mAvatarManagerBase.mAvatars.Count;

            try
            {
                AvatarManagerBase.tAvatarInfo mAvatarInfo = new AvatarManagerBase.tAvatarInfo();
                mAvatarInfo.Init();
                mAvatarInfo.mAvatarDescription = avatar_description;

                // Fixed loading position (28, 0, -27), used both for the scene object's World
                // translation and for mPosition.
                Vector3 vInvisibleAvatarLoadingSpot = Vector3.Zero;
                vInvisibleAvatarLoadingSpot.X = 28;
                vInvisibleAvatarLoadingSpot.Z = -27;
                bool force_clothing = true;
                // Both branches set false, so the renderer is created with force_clothing false in
                // either case.
                if (avatar_index == mAvatarManagerBase.mSignedInPlayerIndex)
                {
                    force_clothing = false;
                }
                else
                {
                    force_clothing = false;
                }
                mAvatarInfo.mAvatarRenderer = new AvatarRenderer(mAvatarInfo.mAvatarDescription, force_clothing);
                mAvatarInfo.mAvatarRenderer.Projection = AskMyAvatarGame.msProjectionMatrix;

                mAvatarInfo.mSunburnsAvatarObject = new SynapseGaming.LightingSystem.Rendering.Avatar(mAvatarInfo.mAvatarRenderer, mAvatarInfo.mAvatarDescription);
                mAvatarInfo.mSunburnsAvatarObject.UpdateType = UpdateType.Automatic;
                // Only avatars other than the signed-in player get a collider. It records its
                // avatar index and is submitted to the scene's object manager.
                if (avatar_index != mAvatarManagerBase.mSignedInPlayerIndex)
                {
                    mAvatarInfo.mAvatarCollider = new AvatarCollider();
                    mAvatarInfo.mAvatarCollider.mAvatarIndexAttachedTo = avatar_index;
                    mAvatarInfo.mAvatarCollider.World = AskMyAvatarGame.msWorldMatrix;
                    AskMyAvatarGame.mSceneInterface.ObjectManager.Submit(mAvatarInfo.mAvatarCollider);
                }
                else
                {
                    mAvatarInfo.mAvatarCollider = null;
                }
                mAvatarInfo.mSunburnsAvatarObject.World = Matrix.CreateTranslation(vInvisibleAvatarLoadingSpot);
                mAvatarInfo.mSunburnsAvatarObject.Name = avatar_name;
                AskMyAvatarGame.mSceneInterface.AvatarManager.Submit(mAvatarInfo.mSunburnsAvatarObject);

                mAvatarInfo.mPosition = vInvisibleAvatarLoadingSpot;
                mAvatarInfo.mRotation = avatar_rotation;
                // Hands the renderer to the scene's resource manager.
                AskMyAvatarGame.mSceneInterface.ResourceManager.AssignOwnership(mAvatarInfo.mAvatarRenderer);
                // The avatar is added to the list disabled; nothing in this method enables it.
                mAvatarInfo.Disable();
                mAvatarManagerBase.mAvatars.Add(mAvatarInfo);

                // The count is at least 1 right after Add, so this sets avatar_loaded whenever no
                // exception occurred.
                if (mAvatarManagerBase.mAvatars.Count != 0)
                {
                    avatar_loaded = true;
                }
            }
            catch (Exception e)
            {
                // This removes the last entry on failure only when this avatar was already added,
                // so an earlier avatar is kept.
                if(mAvatarManagerBase.mAvatars.Count>num_avatars_before)
                {
                    mAvatarManagerBase.mAvatars.RemoveAt(mAvatarManagerBase.mAvatars.Count - 1);
                }
                avatar_loaded = false;
            }

            if (avatar_loaded == true)
            {
                // An index past the end is clamped to the last entry. Example: avatar_index 5 with
                // 3 avatars spawns index 2.
                if (avatar_index >= mAvatarManagerBase.mAvatars.Count)
                {
                    avatar_index = mAvatarManagerBase.mAvatars.Count - 1;
                    if (avatar_index < 0)
                    {
                        return false;
                    }
                }
                try
                {
                    // Spawn failures are caught and do not change the return value.
                    mAvatarManagerBase.mAvatarSpawner.SpawnAvatar(avatar_index);
                }
                catch (Exception e)
                {
                }
            }
            return avatar_loaded;
        }

        public void SpawnAllAvatars()
        {
            mAvatarManagerBase.mAvatarSpawner.SpawnAllAvatars();
        }
        
    }
}
