/*
 * Builds the Xbox avatar crowd in stages. ParseNames reads paired male and female names from a
 * tab-separated file, LoadAvatar_WithSignedInUser fetches the signed-in gamer's avatar
 * asynchronously, and LoadAllAvatars, called repeatedly, fills the remaining slots up to
 * Globals.MAX_AVATARS. Those slots come first from the gamer's Live friends, one asynchronous
 * request at a time, and then from random avatars named from the parsed lists.
 * mAvatarLoadingState, shared with the base class and both callbacks, gates the work:
 * LoadSignedInAvatar must set it to STARTED before any friend or random avatar loads, and
 * WAITING_FOR_LOAD pauses LoadAllAvatars until a friend request returns.
 */
using System;
using System.Collections.Generic;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using DPSF;
using DPSF.ParticleSystems;
using System.IO;

namespace AskMyAvatar
{
    public class AvatarLoaderXbox : AvatarLoaderBase
    {
        public const string NAMES_FOLDER_NAME = "AvatarNames";
        private const string NAMES_FILE_NAME = @"default_names.txt";
        /// <summary>
        /// Built in Initialize from "Content", NAMES_FOLDER_NAME and NAMES_FILE_NAME, relative to
        /// the working directory.
        /// </summary>
        private string NAMES_FULL_PATH;

        public SignedInGamer mSignedInGamer;
        /// <summary>
        /// Decides in LoadAllAvatars whether Live friends are used at all.
        /// </summary>
        public bool mIsSignedInGamerSignedInToLive = false;
        public string mCurrentFriendsName = "";
        /// <summary>
        /// Friend walk state: a start index picked at random once, the current index wrapping round
        /// the list, and how many friends have been tried; -1 means not picked yet.
        /// </summary>
        public int mRandomFriendIndexToStartWith = -1;
        public int mCurrentFriendIndex = -1;
        /// <summary>
        /// Slot index of the latest LoadAllAvatars attempt; starting at -1 makes the first attempt
        /// slot 0.
        /// </summary>
        public int mCurrentAvatarIndexLoading = -1;
        public FriendCollection mFriendsList = null;
        public int mNumFriendsLoaded = 0;
        /// <summary>
        /// Both lists are consumed as names are handed out, and are cleared and set to null once
        /// every slot is filled.
        /// </summary>
        public List<string> mMaleNames;
        public List<string> mFemaleNames;

        //======================================================
        #region INIT FUNCTIONS
        //======================================================
        public void Initialize(AskMyAvatarGame askmyavatar, AvatarManagerBase avatar_manager)
        {
            base.Initialize(askmyavatar, avatar_manager);
            // Built before Reset and LoadContent, which depend on it.
            NAMES_FULL_PATH = System.IO.Path.Combine("Content", NAMES_FOLDER_NAME, NAMES_FILE_NAME);
            Reset();
        }

        public void ResetAndLoadContent()
        {
            Reset();
            LoadContent();
        }

        public void LoadContent()
        {
            // The result is not used; if the file is missing, the lists stay empty and random
            // avatars end up with empty names.
            bool parsed_successfully = ParseNames();
        }

        public void Reset()
        {
            mCurrentFriendsName = "";
            mRandomFriendIndexToStartWith = -1;
            mCurrentFriendIndex = -1;
            mCurrentAvatarIndexLoading = -1;
            mFriendsList = null;
            mNumFriendsLoaded = 0;
            // Existing lists are kept, so names parsed before a reset survive it; only null lists
            // are recreated.
            if (mMaleNames == null)
                mMaleNames = new List<string>();
            if (mFemaleNames == null)
                mFemaleNames = new List<string>(); 
            

            base.Reset();
        }


        bool ParseNames()
        {
            if ((mMaleNames == null) || (mFemaleNames == null))
            {
                Reset();
            }


            // If both lists already hold names the file is not read again, so repeated LoadContent
            // calls do not duplicate entries.
            if ((mMaleNames.Count > 0) && (mFemaleNames.Count > 0))
            {
                return true;
            }



            if (!File.Exists(NAMES_FULL_PATH))
            {
                Console.WriteLine("{0} does not exist.", NAMES_FULL_PATH);
                return false;
            }

            using (StreamReader sr = File.OpenText(NAMES_FULL_PATH))
            {
                int count = 0;
                // The first line is read and discarded as a header. Each later line must hold a
                // male name, a tab and a female name; any further columns are ignored.
                string s = sr.ReadLine();
                s = sr.ReadLine();
                while (s != null)
                {
                    string[] name_strings = s.Split('\t');
                    mMaleNames.Add(name_strings[0]);
                    mFemaleNames.Add(name_strings[1]);

                    count++;
                    s = sr.ReadLine();
                }
                sr.Close();
            }
            return true;
        }
        #endregion




        /// <summary>
        /// ASYNC method to set up the avatar model
        /// </summary>
        public void LoadAvatar_WithSignedInUser()
        {
            // Avatars from an earlier load are unloaded first, with a debug note written to the
            // registry.
            if (mAvatarManagerBase.mAvatars.Count != 0)
            {
                AskMyAvatarGame.REGISTRY_DEBUG_SetSetting("mAvatarManager.mAvatars.Count != 0 !!");

                mAvatarManagerBase.UnloadAvatars();
            }
            // Without a signed-in gamer no request is made, and nothing here moves the state to
            // STARTED.
            if (AskMyAvatarGame.GetSignedInGamer() != null)
            {
                AvatarDescription.BeginGetFromGamer(AskMyAvatarGame.GetSignedInGamer(), new AsyncCallback(LoadSignedInAvatar), null);
            }
        }

        /// <summary>
        /// CALLED from LoadAvatar_WithSignedInUser() (after asyncronous "AvatarDescription.BeginGetFromGamer" call has completed).
        /// </summary>
        public void LoadSignedInAvatar(System.IAsyncResult result)
        {
            #region USE SIGNED IN PLAYER AVATAR
            // Runs when the request completes; an invalid description is replaced by a random
            // avatar.
            AvatarDescription avatarDescription = AvatarDescription.EndGetFromGamer(result);
            if (!avatarDescription.IsValid)
            {
                avatarDescription = AvatarDescription.CreateRandom();
            }

            Vector3 position = Vector3.Zero;
            float roation = 0.0f;
            bool use_default_avatars = true;


            // use_default_avatars first records whether a slot is free, then whether LoadAvatar
            // succeeded.
            if (mAvatarManagerBase.mAvatars.Count >= Globals.MAX_AVATARS)
            {
                use_default_avatars = false;
            }

            if (use_default_avatars)
            {///////loads signed in avatar
                // The signed-in avatar is appended, taking the next free index.
                mAvatarManagerBase.mSignedInPlayerIndex = mAvatarManagerBase.mAvatars.Count;
                use_default_avatars = LoadAvatar(mAvatarManagerBase.mSignedInPlayerIndex, avatarDescription, position, roation, AskMyAvatarGame.GetSignedInGamerTag());
                if (use_default_avatars)
                {
                    // The entry is read, enabled and written back into the list.
                    AvatarManagerBase.tAvatarInfo avatar = mAvatarManagerBase.mAvatars[mAvatarManagerBase.mSignedInPlayerIndex];
                    avatar.Enable();
                    mAvatarManagerBase.mAvatars[mAvatarManagerBase.mSignedInPlayerIndex] = avatar;

                    mAvatarManagerBase.mAvatars[mAvatarManagerBase.mSignedInPlayerIndex].mSunburnsAvatarObject.Visibility = ObjectVisibility.RenderedShadowed;

                    // Re-applies the position and rotation stored on the entry.
                    mAvatarManagerBase.SetAvatarPositionAndRotation(mAvatarManagerBase.mSignedInPlayerIndex, mAvatarManagerBase.mAvatars[mAvatarManagerBase.mSignedInPlayerIndex].mPosition, mAvatarManagerBase.mAvatars[mAvatarManagerBase.mSignedInPlayerIndex].mRotation);

                    mAvatarManagerBase.PlayRandomIdle(mAvatarManagerBase.mSignedInPlayerIndex);

                    mSignedInGamer = AskMyAvatarGame.GetSignedInGamer();
                    if (mSignedInGamer != null)
                        mIsSignedInGamerSignedInToLive = mSignedInGamer.IsSignedInToLive;
                    else
                        mIsSignedInGamerSignedInToLive = false;

                    this.AskMyAvatarGame.mPlayField.ResetPlayerPosition();
                    // Unblocks LoadAllAvatars.
                    mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__STARTED;
                }
            }
            #endregion
            return;
        }

        /// <summary>
        /// ASYNC method to set up the 31 random avatar models
        /// </summary>
        public void LoadAllAvatars()
        {
            // Completion is checked before the state checks, so it fires even while a request is
            // pending. It marks loading done, drops the name lists, and asks for a garbage
            // collection and a scene optimize.
            if (mAvatarManagerBase.mAvatars.Count == Globals.MAX_AVATARS)
            {
                mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__DONE;
                mAvatarsHaveBeenLoaded = true;

                mMaleNames.Clear();
                mMaleNames = null;

                mFemaleNames.Clear();
                mFemaleNames = null;


                this.AskMyAvatarGame.Request_GarbageCollection();

                AskMyAvatarGame.mSceneInterface.ObjectManager.Optimize();

                return;
            }

            // Idle until the signed-in avatar has set STARTED, and while a friend request is
            // pending.
            if (mAvatarLoadingState == eAvatarLoadingState.AVATAR_LOADING_STATE__DONE)
                return;

            if (mAvatarLoadingState == eAvatarLoadingState.AVATAR_LOADING_STATE__NOT_STARTED)
                return;
            if (mAvatarLoadingState == eAvatarLoadingState.AVATAR_LOADING_STATE__WAITING_FOR_LOAD)
                return;


            // Throttled to every 30th update frame: frames 30 and 60 go ahead, frames 31 to 59
            // return.
            if ((AskMyAvatarGame.mCurrentUpdateFrame) % 30 != 0) return;

            // The slot counter advances on every attempt that gets past the throttle.
            mCurrentAvatarIndexLoading++;

            bool reached_max_friends_to_use = false;
            bool avatar_description_request_successfully_sent = false;

            #region USE LIVE FRIENDS
            //USE LIVE FRIENDS
            if (mIsSignedInGamerSignedInToLive)
            {
                //the mFriendsList doesn't get set properly in Reset() when its in "LoadingState", so I need to check
                //if its set up here
                if (mFriendsList == null)
                {
                    // The friends list is fetched lazily, on the first attempt with a Live gamer.
                    mFriendsList = mSignedInGamer.GetFriends();
                }
                // Friends count as exhausted when the list is empty or as many have been tried as
                // it holds.
                reached_max_friends_to_use = (mFriendsList.Count == 0) || (mNumFriendsLoaded >= mFriendsList.Count);

                if (!reached_max_friends_to_use && mRandomFriendIndexToStartWith == -1)
                {
                    mRandomFriendIndexToStartWith = RNG.GetRandomInt(0, mFriendsList.Count - 1);
                }

                if (mCurrentFriendIndex == -1)
                {
                    mCurrentFriendIndex = mRandomFriendIndexToStartWith;
                }
            }
            else
            {
                reached_max_friends_to_use = true;
            }
            #endregion

            #region LOAD FRIENDS AVATARS IF POSSIBLE
            string user_name = "";

            avatar_description_request_successfully_sent = false;

            // The signed-in player's slot is passed over, and this attempt loads nothing.
            if (mCurrentAvatarIndexLoading == mAvatarManagerBase.mSignedInPlayerIndex)
                return;

            AvatarManagerBase.tAvatarInfo new_avatarInfo = new AvatarManagerBase.tAvatarInfo();
            new_avatarInfo.Init();

            // One friend is tried per attempt. A null friend, or one whose gamertag matches the
            // signed-in gamer, sends no request, so that attempt falls through to a random avatar.
            if (mFriendsList != null && mFriendsList.Count > 0 && !reached_max_friends_to_use)
            {
                FriendGamer friend = mFriendsList[mCurrentFriendIndex];
                if ((friend != null) && (friend.Gamertag != AskMyAvatarGame.GetSignedInGamerTag()))
                {
                    avatar_description_request_successfully_sent = true;
                    try
                    {
                        // The next calls are held off until the callback sets the state back to
                        // STARTED. Both are set before the request, which may complete at once.
                        mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__WAITING_FOR_LOAD;

                        mCurrentFriendsName = friend.Gamertag;
                        AvatarDescription.BeginGetFromGamer(friend, new System.AsyncCallback(this.Async_LoadFriendsAvatarDescription), null);
                    }
                    catch
                    {
                        mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__STARTED;
                    }
                }

                // The walk advances even when no request went out. Example with 5 friends starting
                // at 3: indices 3, 4, 0, 1 and 2 are tried; after the fifth, mNumFriendsLoaded
                // equals the count and the next attempt treats friends as exhausted.
                mCurrentFriendIndex++;
                mNumFriendsLoaded++;
                if (mCurrentFriendIndex > (mFriendsList.Count - 1))
                {
                    mCurrentFriendIndex = 0;
                }


                if (mCurrentFriendIndex == mRandomFriendIndexToStartWith)
                {
                    reached_max_friends_to_use = true;
                }
            }
            #endregion LOAD FRIENDS AVATARS IF POSSIBLE


            #region USE DEFAULT AVATARS
            //**********************************************
            //we can only sent one request out at a time...so it will always
            //take the default path, the next time the Draw is called it will load the online avatar;
            //the draw only calls this function when mAvatarLoadingState == eAvatarLoadingState.AVATAR_LOADING_STATE__STARTED;
            if (!avatar_description_request_successfully_sent)
            {
                if (AskMyAvatarGame.Get_IsPlayerAllowedToSeeDetailedOnlineInfo())
                {
                    mCurrentFriendsName = "";
                }

                // No friend request went out this attempt, so this slot gets a random avatar.
                new_avatarInfo.mAvatarDescription = AvatarDescription.CreateRandom(); 


                #region ASSIGN NEW_AVATAR NAMES
                int random_index = 0;
                try
                {
                    random_index = 0;
                    // The name matches the body type: male avatars draw from the male list and all
                    // others from the female list. The chosen name is removed even when a
                    // vulgar-word match blanks it, so no name is handed out twice. An empty list
                    // or any other failure leaves the name empty.
                    if (new_avatarInfo.mAvatarDescription.BodyType == AvatarBodyType.Male)
                    {
                        random_index = RNG.GetRandomInt(0, mMaleNames.Count - 1);
                        user_name = mMaleNames[random_index];
                        if (AskMyAvatarGame.ContainsVulgarWord(user_name))
                            user_name = "";
                        mMaleNames.RemoveAt(random_index);
                    }
                    else
                    {
                        random_index = RNG.GetRandomInt(0, mFemaleNames.Count - 1);
                        user_name = mFemaleNames[random_index];
                        if (AskMyAvatarGame.ContainsVulgarWord(user_name))
                            user_name = "";
                        mFemaleNames.RemoveAt(random_index);
                    }
                }
                catch
                {
                    user_name = "";
                }
                #endregion

                Vector3 position = Vector3.Zero;
                float rotation = 0.0f;
                // Random avatars load at this attempt's slot index, whereas friends' avatars load
                // at the current end of the list.
                LoadAvatar(mCurrentAvatarIndexLoading, new_avatarInfo.mAvatarDescription, position, rotation, user_name);
            }
            #endregion
        }



        /// <summary>
        /// CALLED from LoadAllAvatars() (after asyncronous "AvatarDescription.BeginGetFromGamer" call has completed).
        /// </summary>
        private void Async_LoadFriendsAvatarDescription(System.IAsyncResult result)
        {
            // Drops results that arrive after loading has been reset to NOT_STARTED.
            if (mAvatarLoadingState == eAvatarLoadingState.AVATAR_LOADING_STATE__NOT_STARTED)
                return;

            // Uses the name stored before the request; the request passes no state object to carry
            // it.
            string users_name = mCurrentFriendsName;

            AvatarDescription avatarDescription = null;
            try
            {
                avatarDescription = AvatarDescription.EndGetFromGamer(result);
            }
            catch
            {
            }

            // If EndGetFromGamer throws or returns an invalid description, a random avatar named
            // "Random" takes the slot.
            if (avatarDescription == null || !avatarDescription.IsValid)
            {
                avatarDescription = AvatarDescription.CreateRandom();
                users_name = "Random";
            }

            Vector3 position = Vector3.Zero;
            float rotation = 0.0f;

            // Added only while slots remain; the state returns to STARTED either way, so
            // LoadAllAvatars resumes.
            if (mAvatarManagerBase.mAvatars.Count < Globals.MAX_AVATARS)
            {
                LoadAvatar(mAvatarManagerBase.mAvatars.Count, avatarDescription, position, rotation, users_name);
            }

            mAvatarLoadingState = eAvatarLoadingState.AVATAR_LOADING_STATE__STARTED;
        }
    }
}
