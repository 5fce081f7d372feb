/*
 * Chooses and drives each avatar's body animation in mAvatarManagerBase.mAvatars, using one pool
 * of shared animation objects per AnimationType. mAnimationPool and the idle and response lists
 * are filled by AvatarAnimatorXbox.LoadAllAnimations, which must run before any play or update
 * call. PlayRandomIdle and PlayRandomResponse pick a type by the avatar's body type and go through
 * PlayAnimation. PlayAnimation calls SetAvatarAnimation on mAvatarAnimator and falls back to
 * Stand_3 if that throws. SetAvatarAnimation stores the chosen pooled object in the avatar's
 * entry. UpdateAllAnimations then advances each entry every frame, releases the snowball during a
 * throw and returns finished one-shot animations to a random idle.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace AskMyAvatar
{
    public class AvatarAnimatorBase
    {
        /// <summary>
        /// Each value's integer is its index into mAnimationPool, so new playable types must go
        /// before MAX_UNIQUE_AVATAR_ANIMATION_TYPES, which sizes the pool; the 23 playable types
        /// give it the value 23.
        /// </summary>
        public enum AnimationType
        {
            Stand_3,
            Stand_4,
            Stand_6,
            FemaleConfused,
            FemaleIdleCheckNails,
            FemaleIdleFixShoe,
            FemaleIdleLookAround,
            FemaleIdleShiftWeight,
            FemaleLaugh,
            FemaleShocked,
            FemaleYawn,
            MaleConfused,
            MaleIdleLookAround,
            MaleIdleShiftWeight,
            MaleIdleStretch,
            MaleLaugh,
            MaleSurprised,
            MaleYawn,
            Celebrate,
            Wave,
            Walk,
            Clap,
            Throw,

            MAX_UNIQUE_AVATAR_ANIMATION_TYPES,
            /// <summary>
            /// ANIMATION_TYPE_INVALID lies past the end of the pool and marks an unset
            /// tAnimationPoolInfo; it is not a playable index.
            /// </summary>
            ANIMATION_TYPE_INVALID,
        };

        /// <summary>
        /// Number of pooled animation objects per type: LoadAllAnimations sizes each pool with it
        /// and SetAvatarAnimation wraps the pool index with it. With 1, every avatar playing a type
        /// shares the same object.
        /// </summary>
        public const int MAX_ANIMS_PER_TYPE__STAND_3 = 1;
        public const int MAX_ANIMS_PER_TYPE__STAND_4 = 1;
        public const int MAX_ANIMS_PER_TYPE__STAND_6 = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_CONFUSED = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_IDLE_CHECK_NAILS = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_IDLE_FIX_SHOE = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_IDLE_LOOK_AROUND = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_IDLE_SHIFT_WEIGHT = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_LAUGH = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_SHOCKED = 1;
        public const int MAX_ANIMS_PER_TYPE__FEMALE_YAWN = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_CONFUSED = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_IDLE_LOOK_AROUND = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_IDLE_SHIFT_WEIGHT = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_IDLE_STRETCH = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_LAUGH = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_SURPRISED = 1;
        public const int MAX_ANIMS_PER_TYPE__MALE_YAWN = 1;
        public const int MAX_ANIMS_PER_TYPE__CELEBRATE = 1;
        public const int MAX_ANIMS_PER_TYPE__WAVE = 1;
        public const int MAX_ANIMS_PER_TYPE__WALK = 1;
        public const int MAX_ANIMS_PER_TYPE__CLAP = 1;
        public const int MAX_ANIMS_PER_TYPE__THROW = 1;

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
        /// <summary>
        /// Owner of the mAvatars list whose entries this class reads, changes and writes back.
        /// </summary>
        public AvatarManagerBase mAvatarManagerBase;
        /// <summary>
        /// Target of PlayAnimation; AvatarAnimatorXbox passes itself here, so the call lands on
        /// this class's own SetAvatarAnimation.
        /// </summary>
        public AvatarAnimatorXbox mAvatarAnimator;

        /// <summary>
        /// One entry per AnimationType: the preloaded animation objects for that type, the index of
        /// the next one to hand out, and whether the type loops.
        /// </summary>
        public struct tAnimationPoolInfo
        {
            public AnimationType mAnimationType;
            public int mCurrentAnimIndexInPool;
            public IAvatarAnimation[] mAnimationPoolPerType;
            public bool mLoopAnim;

            /// <summary>
            /// Resets to an unset, looping, empty pool; the loaders call it before filling the
            /// entry.
            /// </summary>
            public void Init()
            {
                mAnimationType = AnimationType.ANIMATION_TYPE_INVALID;
                mCurrentAnimIndexInPool = 0;
                mAnimationPoolPerType = null;
                mLoopAnim = true;
            }
        };

        /// <summary>
        /// Indexed by (int)AnimationType and null until LoadAllAnimations builds it.
        /// </summary>
        public tAnimationPoolInfo[] mAnimationPool;
        public AnimationType[] mMaleIdleAnims;
        public AnimationType[] mFemaleIdleAnims;
        /// <summary>
        /// The random pickers draw from these by body type: player idles for GetRandomIdle, answer
        /// responses for GetRandomResponse.
        /// </summary>
        public AnimationType[] mMalePlayerIdleAnims;
        public AnimationType[] mFemalePlayerIdleAnims;
        public AnimationType[] mMaleAnswerResponsesAnims;
        public AnimationType[] mFemaleAnswerResponsesAnims;

        public void Initialize(AskMyAvatarGame askmyavatar, AvatarManagerBase avatar_manager, AvatarAnimatorXbox avatar_animator)
        {
            AskMyAvatarGame = askmyavatar;
            mAvatarManagerBase = avatar_manager;
            mAvatarAnimator = avatar_animator;
            Reset();
        }

        public void Reset()
        {

        }

        /// <summary>
        /// Random idle for the avatar at mSignedInPlayerIndex.
        /// </summary>
        public AnimationType GetIdleAnimForPlayer()
        {
            return GetRandomIdle(mAvatarManagerBase.mSignedInPlayerIndex);
        }
        /// <summary>
        /// Picks from the player idle lists for whatever avatar_index is given: the male list for
        /// AvatarBodyType.Male and the female list for any other body type. With no avatars it
        /// returns Stand_3 without reading any list.
        /// </summary>
        private AnimationType GetRandomIdle(int avatar_index)
        {
            if (mAvatarManagerBase.mAvatars == null || mAvatarManagerBase.mAvatars.Count==0)
            {
                return AnimationType.Stand_3;
            }
            AnimationType rand_anim;
            if (mAvatarManagerBase.mAvatars[avatar_index].mAvatarDescription.BodyType == AvatarBodyType.Male)
            {
                int rand_response_index = RNG.GetRandomInt(0, mMalePlayerIdleAnims.Length-1);
                rand_anim = mMalePlayerIdleAnims[rand_response_index];
            }
            else
            {
                int rand_response_index = RNG.GetRandomInt(0, mFemalePlayerIdleAnims.Length-1);
                rand_anim = mFemalePlayerIdleAnims[rand_response_index];
            }
            return rand_anim;
        }
        /// <summary>
        /// Same choice as GetRandomIdle but from the answer response lists, and with no empty-list
        /// check, so avatar_index must name an existing avatar.
        /// </summary>
        private AnimationType GetRandomResponse(int avatar_index)
        {
            AnimationType rand_anim;
            if (mAvatarManagerBase.mAvatars[avatar_index].mAvatarDescription.BodyType == AvatarBodyType.Male)
            {
                int rand_response_index = RNG.GetRandomInt(0, mMaleAnswerResponsesAnims.Length-1);
                rand_anim = mMaleAnswerResponsesAnims[rand_response_index];
            }
            else
            {
                int rand_response_index = RNG.GetRandomInt(0, mFemaleAnswerResponsesAnims.Length-1);
                rand_anim = mFemaleAnswerResponsesAnims[rand_response_index];
            }
            return rand_anim;
        }

        /// <summary>
        /// Idle requests pass true, which lets SetAvatarAnimation refuse an idle over another idle;
        /// returns false without choosing when there are no avatars.
        /// </summary>
        public bool PlayRandomIdle(int avatar_index)
        {
            if (mAvatarManagerBase.mAvatars.Count == 0)
            {
                return false;
            }
            AnimationType rand_anim = GetRandomIdle(avatar_index);
            return PlayAnimation(avatar_index, rand_anim, true);
        }
        /// <summary>
        /// Responses pass false, so they replace an idle. Their pools are loaded non-looping, so
        /// UpdateAllAnimations puts the avatar back on an idle when the response ends.
        /// </summary>
        public bool PlayRandomResponse(int avatar_index)
        {
            if (mAvatarManagerBase.mAvatars.Count == 0)
            {
                return false;
            }
            AnimationType rand_anim = GetRandomResponse(avatar_index);
            return PlayAnimation(avatar_index, rand_anim, false);
        }
        /// <summary>
        /// Returns true when either the requested type or the Stand_3 fallback was applied without
        /// throwing. The fallback is sent as an idle, so an avatar already on an idle keeps its
        /// animation and this still returns true.
        /// </summary>
        public bool PlayAnimation(int avatar_index, AnimationType animation_type, bool animation_is_idle_type)
        {
            bool anim_worked = false;
            try
            {
                mAvatarAnimator.SetAvatarAnimation(avatar_index, animation_type, animation_is_idle_type);
                anim_worked = true;
            }
            catch (Exception e)
            {
                try
                {
                    mAvatarAnimator.SetAvatarAnimation(avatar_index, AnimationType.Stand_3, true);
                    anim_worked = true;
                }
                catch (Exception ee)
                {
                    anim_worked = false;
                    return false;
                }
            }
            return anim_worked;
        }

        public void SetAvatarAnimation(int avatar_index, AnimationType animation_type, bool animation_is_idle_type)
        {
            // An index outside the list is ignored without an error.
            if (avatar_index < 0 || avatar_index >= mAvatarManagerBase.mAvatars.Count)
            {
                return;
            }
            AvatarManagerBase.tAvatarInfo mAvatarInfo = mAvatarManagerBase.mAvatars[avatar_index];
            //Don't need to set the animation if its already set to this type
            if (mAvatarInfo.mCurrentAnimationType == animation_type)
            {
                return;
            }
            // An idle never replaces another idle. Example: an avatar on Stand_4 that is asked for
            // MaleYawn as an idle keeps Stand_4, while MaleLaugh sent with false replaces it.
            if (animation_is_idle_type && mAvatarInfo.mAnimationIsIdleType)
            {
                return;
            }

            // Looks up the pool size for this type so that the round-robin index below can wrap.
            int anim_len_valid = 0;
            if (animation_type == AnimationType.Stand_3)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__STAND_3;
            }
            else if (animation_type == AnimationType.Stand_4)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__STAND_4;
            }
            else if (animation_type == AnimationType.Stand_6)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__STAND_6;
            }
            else if (animation_type == AnimationType.FemaleConfused)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_CONFUSED;
            }
            else if (animation_type == AnimationType.FemaleIdleCheckNails)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_IDLE_CHECK_NAILS;
            }
            else if (animation_type == AnimationType.FemaleIdleFixShoe)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_IDLE_FIX_SHOE;
            }
            else if (animation_type == AnimationType.FemaleIdleLookAround)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_IDLE_LOOK_AROUND;
            }
            else if (animation_type == AnimationType.FemaleIdleShiftWeight)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_IDLE_SHIFT_WEIGHT;
            }
            else if (animation_type == AnimationType.FemaleLaugh)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_LAUGH;
            }
            else if (animation_type == AnimationType.FemaleShocked)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_SHOCKED;
            }
            else if (animation_type == AnimationType.FemaleYawn)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__FEMALE_YAWN;
            }
            else if (animation_type == AnimationType.MaleConfused)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_CONFUSED;
            }
            else if (animation_type == AnimationType.MaleIdleLookAround)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_IDLE_LOOK_AROUND;
            }
            else if (animation_type == AnimationType.MaleIdleShiftWeight)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_IDLE_SHIFT_WEIGHT;
            }
            else if (animation_type == AnimationType.MaleIdleStretch)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_IDLE_STRETCH;
            }
            else if (animation_type == AnimationType.MaleLaugh)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_LAUGH;
            }
            else if (animation_type == AnimationType.MaleSurprised)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_SURPRISED;
            }
            else if (animation_type == AnimationType.MaleYawn)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__MALE_YAWN;
            }
            else if (animation_type == AnimationType.Wave)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__WAVE;
            }
            else if (animation_type == AnimationType.Clap)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__CLAP;
            }
            else if (animation_type == AnimationType.Throw)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__THROW;
            }
            else if (animation_type == AnimationType.Celebrate)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__CELEBRATE;
            }

            else if (animation_type == AnimationType.Walk)
            {
                anim_len_valid = MAX_ANIMS_PER_TYPE__WALK;
            }

            // Hands out the pool's next object. Several avatars can hold the same object, so
            // rewinding a non-looping type here also restarts it for every other avatar that
            // shares it.
            int cur_anim_id = mAnimationPool[(int)animation_type].mCurrentAnimIndexInPool;
            mAvatarInfo.mCurrentAnimation = mAnimationPool[(int)animation_type].mAnimationPoolPerType[cur_anim_id];
            if (!mAnimationPool[(int)animation_type].mLoopAnim)
            {
                mAvatarInfo.mCurrentAnimation.CurrentPosition = TimeSpan.Zero;
            }
            mAvatarInfo.mCurrentAnimationType = animation_type;
            mAvatarInfo.mAnimationIsIdleType = animation_is_idle_type;
            // Stores the changed entry back into the list so that the new animation is kept.
            mAvatarManagerBase.mAvatars[avatar_index] = mAvatarInfo;
            // Round-robin over the pool: with a size of 1 the index goes from 0 to 1, reaches the
            // limit and resets to 0, so object 0 is handed out every time.
            mAnimationPool[(int)animation_type].mCurrentAnimIndexInPool++;
            if (mAnimationPool[(int)animation_type].mCurrentAnimIndexInPool >= anim_len_valid)
            {
                mAnimationPool[(int)animation_type].mCurrentAnimIndexInPool = 0;
            }
        }

        /// <summary>
        /// Window, in seconds of the throw animation's position, during which the snowball is
        /// released.
        /// </summary>
        float THROW_START_FRAME = 0.7f;
        float THROW_END_FRAME = 0.8f;
        /// <summary>
        /// One flag for all avatars. A throw sets it and a position past THROW_END_FRAME clears it,
        /// so each pass through the window throws only once.
        /// </summary>
        bool mThrownOnceAlready = false;
        /// <summary>
        /// Advances each visible, ready avatar's current animation by the frame time and applies it
        /// to the avatar's scene object. It also releases the snowball during a throw and swaps an
        /// ended non-looping animation for a random idle.
        /// </summary>
        public void UpdateAllAnimations(GameTime game_time)
        {
            // Per-frame record of the animation object each processed avatar uses. Pooled objects
            // are shared, so a second avatar on the same object must not advance it a second time.
            IAvatarAnimation[] temp_active_anim = new IAvatarAnimation[mAvatarManagerBase.mAvatars.Count];
            for (int avatar_index = 0; avatar_index < mAvatarManagerBase.mAvatars.Count; avatar_index++)
            {
                //Dont do any animation calculations on invisible avatars
                if (mAvatarManagerBase.mAvatars[avatar_index].IsActive() == false || mAvatarManagerBase.mAvatars[avatar_index].mCurrentAnimation == null || mAvatarManagerBase.mAvatars[avatar_index].mSunburnsAvatarObject.Visibility == ObjectVisibility.None || mAvatarManagerBase.mAvatars[avatar_index].mAvatarRenderer.State!=AvatarRendererState.Ready)
                {
                    continue;
                }
                bool animations_are_same = false;
                try
                {
                    // Compares object identity against avatars handled earlier this frame.
                    // Example: avatars 0 and 2 both hold the single Wave object; avatar 0 updates
                    // it, avatar 2 finds it in slot 0 and only applies it.
                    for (int i = 0; i < temp_active_anim.Length; i++)
                    {
                        if (temp_active_anim[i] != null && mAvatarManagerBase.mAvatars[avatar_index].mCurrentAnimation == temp_active_anim[i])
                        {
                            animations_are_same = true;
                            break;
                        }
                    }

                    temp_active_anim[avatar_index] = mAvatarManagerBase.mAvatars[avatar_index].mCurrentAnimation;
                }
                catch
                {
                }
                AvatarManagerBase.tAvatarInfo mAvatarInfo = mAvatarManagerBase.mAvatars[avatar_index];
                // Looping comes from the pool entry of the current type, not from the animation
                // object.
                bool loop_anim = mAnimationPool[(int)mAvatarInfo.mCurrentAnimationType].mLoopAnim;
                TimeSpan pos = new TimeSpan(0);
                // The position is read before Update, so the throw window and end checks below use
                // where the animation stood at the start of this frame.
                pos = mAvatarInfo.mCurrentAnimation.CurrentPosition;
                TimeSpan elapsed_time = game_time.ElapsedGameTime;
                //Only change the animation if its not actually the same thing
                if (!animations_are_same)
                {
                    mAvatarInfo.mCurrentAnimation.Update(elapsed_time, loop_anim);
                    if (mAvatarInfo.mCurrentAnimationType == AnimationType.Throw)
                    {
                        // Example: a start-of-frame position of 0.72 s lies between 0.7 and 0.8 s,
                        // so the snowball is thrown. The flag then blocks later frames until a
                        // position above 0.8 s clears it.
                        TimeSpan throw_start = TimeSpan.FromSeconds(THROW_START_FRAME);
                        TimeSpan throw_end = TimeSpan.FromSeconds(THROW_END_FRAME);
                        if (mThrownOnceAlready == false && pos > throw_start && pos < throw_end)
                        {
                            mThrownOnceAlready = true;
                            AskMyAvatarGame.mPlayField.mSnowball.ThrowSnowball();
                        }
                        if (pos > throw_end)
                        {
                            mThrownOnceAlready = false;
                        }
                    }
                }

                // Applied even when the update above was skipped, so every avatar sharing the
                // object shows the same pose.
                mAvatarInfo.mSunburnsAvatarObject.ApplyAnimation(mAvatarInfo.mCurrentAnimation);
                mAvatarInfo.mSunburnsAvatarObject.Update(game_time);

                //If loop anim is false, set the animation idle again
                if (loop_anim == false)
                {
                    // pos predates this frame's update, so the switch to an idle happens on the
                    // frame after the position reached the length.
                    double anim_len = mAvatarInfo.mCurrentAnimation.Length.TotalSeconds;
                    if (pos.TotalSeconds >= anim_len)
                    {
                        // The entry is written back before PlayRandomIdle so that it works on
                        // current state. It is read again afterwards so that the final write below
                        // keeps the new idle instead of overwriting it.
                        mAvatarManagerBase.mAvatars[avatar_index] = mAvatarInfo;
                        PlayRandomIdle(avatar_index);
                        mAvatarInfo = mAvatarManagerBase.mAvatars[avatar_index];
                    }
                }
                mAvatarManagerBase.mAvatars[avatar_index] = mAvatarInfo;
            }
        }
    }
}
