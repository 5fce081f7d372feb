/*
 * Builds the animation data that AvatarAnimatorBase reads: one pool per AnimationType from
 * built-in avatar presets or custom keyframe assets, plus the idle and answer-response lists the
 * random pickers draw from. Initialize passes this object as the base's animator, so playback
 * requests come back to the base class's SetAvatarAnimation. LoadCustomAnimation reads the content
 * repository through the game reference that Initialize sets, so Initialize comes first.
 * LoadAllAnimations must run before any play or update call, because both index mAnimationPool.
 */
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
    public class AvatarAnimatorXbox:AvatarAnimatorBase
    {
        public void Initialize(AskMyAvatarGame askmyavatar, AvatarManagerBase avatar_manager)
        {
            // Resolves to the base class's three-argument overload, with this object as the
            // animator.
            Initialize(askmyavatar, avatar_manager, this);
        }
        public void LoadAllAnimations()
        {
            // Sized to MAX_UNIQUE_AVATAR_ANIMATION_TYPES so that every playable type has a slot;
            // each of the 23 playable types is loaded below.
            mAnimationPool = new tAnimationPoolInfo[(int)AnimationType.MAX_UNIQUE_AVATAR_ANIMATION_TYPES];
            LoadAnimation(AnimationType.Stand_3, AvatarAnimationPreset.Stand3, MAX_ANIMS_PER_TYPE__STAND_3,true);
            LoadAnimation(AnimationType.Stand_4, AvatarAnimationPreset.Stand4, MAX_ANIMS_PER_TYPE__STAND_4,true);
            LoadAnimation(AnimationType.Stand_6, AvatarAnimationPreset.Stand6, MAX_ANIMS_PER_TYPE__STAND_6,true);
            // The last argument sets looping. The confused, laugh, shocked, surprised, celebrate
            // and clap responses play once, so UpdateAllAnimations returns the avatar to an idle
            // when they end. The stands, idles, yawns and Wave loop.
            LoadAnimation(AnimationType.FemaleConfused, AvatarAnimationPreset.FemaleConfused, MAX_ANIMS_PER_TYPE__FEMALE_CONFUSED, false);
            LoadAnimation(AnimationType.FemaleIdleCheckNails, AvatarAnimationPreset.FemaleIdleCheckNails, MAX_ANIMS_PER_TYPE__FEMALE_IDLE_CHECK_NAILS,true);
            LoadAnimation(AnimationType.FemaleIdleFixShoe, AvatarAnimationPreset.FemaleIdleFixShoe, MAX_ANIMS_PER_TYPE__FEMALE_IDLE_FIX_SHOE,true);
            LoadAnimation(AnimationType.FemaleIdleLookAround, AvatarAnimationPreset.FemaleIdleLookAround, MAX_ANIMS_PER_TYPE__FEMALE_IDLE_LOOK_AROUND,true);
            LoadAnimation(AnimationType.FemaleIdleShiftWeight, AvatarAnimationPreset.FemaleIdleShiftWeight, MAX_ANIMS_PER_TYPE__FEMALE_IDLE_SHIFT_WEIGHT, true);
            LoadAnimation(AnimationType.FemaleLaugh, AvatarAnimationPreset.FemaleLaugh, MAX_ANIMS_PER_TYPE__FEMALE_LAUGH, false);
            LoadAnimation(AnimationType.FemaleShocked, AvatarAnimationPreset.FemaleShocked, MAX_ANIMS_PER_TYPE__FEMALE_SHOCKED, false);
            LoadAnimation(AnimationType.FemaleYawn, AvatarAnimationPreset.FemaleYawn, MAX_ANIMS_PER_TYPE__FEMALE_YAWN, true);
            LoadAnimation(AnimationType.MaleConfused, AvatarAnimationPreset.MaleConfused, MAX_ANIMS_PER_TYPE__MALE_CONFUSED, false);
            LoadAnimation(AnimationType.MaleIdleLookAround, AvatarAnimationPreset.MaleIdleLookAround, MAX_ANIMS_PER_TYPE__MALE_IDLE_LOOK_AROUND,true);
            LoadAnimation(AnimationType.MaleIdleShiftWeight, AvatarAnimationPreset.MaleIdleShiftWeight, MAX_ANIMS_PER_TYPE__MALE_IDLE_SHIFT_WEIGHT,true);
            LoadAnimation(AnimationType.MaleIdleStretch, AvatarAnimationPreset.MaleIdleStretch, MAX_ANIMS_PER_TYPE__MALE_IDLE_STRETCH, true);
            LoadAnimation(AnimationType.MaleLaugh, AvatarAnimationPreset.MaleLaugh, MAX_ANIMS_PER_TYPE__MALE_LAUGH, false);
            LoadAnimation(AnimationType.MaleSurprised, AvatarAnimationPreset.MaleSurprised, MAX_ANIMS_PER_TYPE__MALE_SURPRISED, false);
            LoadAnimation(AnimationType.MaleYawn, AvatarAnimationPreset.MaleYawn, MAX_ANIMS_PER_TYPE__MALE_YAWN,true);
            LoadAnimation(AnimationType.Celebrate, AvatarAnimationPreset.Celebrate, MAX_ANIMS_PER_TYPE__CELEBRATE, false);
            LoadAnimation(AnimationType.Wave, AvatarAnimationPreset.Wave, MAX_ANIMS_PER_TYPE__WAVE,true);
            LoadAnimation(AnimationType.Clap, AvatarAnimationPreset.Clap, MAX_ANIMS_PER_TYPE__CLAP, false);
            // Walk and Throw come from keyframe assets instead of presets. Throw plays once, and
            // its position drives the snowball release in UpdateAllAnimations.
            LoadCustomAnimation("walk",AnimationType.Walk, MAX_ANIMS_PER_TYPE__WALK,true);
            LoadCustomAnimation("throw",AnimationType.Throw, MAX_ANIMS_PER_TYPE__THROW, false);
            // Wider idle sets than the player lists below; they add the stretch or fix-shoe idle,
            // the yawn and Wave.
            mMaleIdleAnims = new AnimationType[]    {   AnimationType.Stand_3, 
                                                        AnimationType.Stand_4, 
                                                        AnimationType.Stand_6, 
                                                        AnimationType.MaleIdleLookAround, 
                                                        AnimationType.MaleIdleShiftWeight,
                                                        AnimationType.MaleIdleStretch, 
                                                        AnimationType.MaleYawn,
                                                        AnimationType.Wave};
            mFemaleIdleAnims = new AnimationType[] {    AnimationType.Stand_3, 
                                                        AnimationType.Stand_4, 
                                                        AnimationType.Stand_6, 
                                                        AnimationType.FemaleIdleCheckNails, 
                                                        AnimationType.FemaleIdleFixShoe, 
                                                        AnimationType.FemaleIdleLookAround, 
                                                        AnimationType.FemaleIdleShiftWeight, 
                                                        AnimationType.FemaleYawn,
                                                        AnimationType.Wave};

            // GetRandomIdle chooses from these lists. Walk and Throw appear in no list in this
            // method, so random picks never select them.
            mMalePlayerIdleAnims = new AnimationType[] {AnimationType.Stand_3, 
                                                        AnimationType.Stand_4, 
                                                        AnimationType.Stand_6, 
                                                        AnimationType.MaleIdleLookAround, 
                                                        AnimationType.MaleIdleShiftWeight
                                                        };
            mFemalePlayerIdleAnims = new AnimationType[] {  AnimationType.Stand_3, 
                                                        AnimationType.Stand_4, 
                                                        AnimationType.Stand_6, 
                                                        AnimationType.FemaleIdleCheckNails, 
                                                        AnimationType.FemaleIdleLookAround, 
                                                        AnimationType.FemaleIdleShiftWeight
                                                        };

            // GetRandomResponse chooses from these lists. Every entry is loaded non-looping, so
            // each response ends and hands back to an idle.
            mMaleAnswerResponsesAnims = new AnimationType[] {   AnimationType.MaleConfused,
                                                        AnimationType.MaleLaugh,
                                                        AnimationType.MaleSurprised,
                                                        AnimationType.Celebrate,
                                                        AnimationType.Clap};
            mFemaleAnswerResponsesAnims = new AnimationType[] { AnimationType.FemaleConfused,
                                                        AnimationType.FemaleLaugh,
                                                        AnimationType.FemaleShocked,
                                                        AnimationType.Celebrate,
                                                        AnimationType.Clap};

        }

        /// <summary>
        /// Builds one preset animation object for each pool slot. The elements of mAnimationPool
        /// are structs reached by index, so each assignment changes the array element itself and
        /// not a copy.
        /// </summary>
        void LoadAnimation(AnimationType anim_type, AvatarAnimationPreset avatar_anim, int num_anims_per_type, bool loop_anim)
        {
            mAnimationPool[(int)anim_type].Init();
            mAnimationPool[(int)anim_type].mAnimationType = anim_type;
            mAnimationPool[(int)anim_type].mAnimationPoolPerType = new IAvatarAnimation[num_anims_per_type];
            mAnimationPool[(int)anim_type].mLoopAnim = loop_anim;
            for (int i = 0; i < num_anims_per_type; i++)
            {
                mAnimationPool[(int)anim_type].mAnimationPoolPerType[i] = new AvatarAnimation(avatar_anim);
            }
        }
        /// <summary>
        /// Loads the keyframe data once from the content repository under AvatarAnimations/Xbox/
        /// plus the asset name, for example AvatarAnimations/Xbox/throw for Throw. It then builds a
        /// separate player for each slot from that same data.
        /// </summary>
        void LoadCustomAnimation(string anim_asset_name, AnimationType anim_type, int max_anims_per_type, bool loop_anim)
        {
            mAnimationPool[(int)anim_type].Init();
            mAnimationPool[(int)anim_type].mAnimationType = anim_type;
            mAnimationPool[(int)anim_type].mAnimationPoolPerType = new IAvatarAnimation[max_anims_per_type];
            mAnimationPool[(int)anim_type].mLoopAnim = loop_anim;
            CustomAvatarAnimation.CustomAvatarAnimationData anim_data = AskMyAvatarGame.mContentRepository.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("AvatarAnimations/Xbox/" + anim_asset_name);
            for (int i = 0; i < max_anims_per_type; i++)
            {
                mAnimationPool[(int)anim_type].mAnimationPoolPerType[i] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(anim_data.Name, anim_data.Length, anim_data.Keyframes, anim_data.ExpressionKeyframes);
            }
        }
    }
}
