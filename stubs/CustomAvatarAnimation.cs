// Stand-in for the custom avatar animation sample (namespace CustomAvatarAnimation): the animation
// data that the content pipeline writes and the player that plays it on an avatar. A plain stand-in
// written from the game's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    //
    // a bone's transform from Time on
    //
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    //
    // the face from Time on, each part as its index
    //
    public class ExpressionKeyframe
    {
        public TimeSpan Time;
        public int LeftEye;
        public int LeftEyebrow;
        public int Mouth;
        public int RightEye;
        public int RightEyebrow;
    }

    //
    // what an animation asset (AvatarAnimations/...) holds
    //
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
        public List<ExpressionKeyframe> ExpressionKeyframes = new List<ExpressionKeyframe>();
    }

    //
    // plays animation data: the position advances with Update, loops or holds at Length, and each
    // bone takes the transform of its last keyframe at or before the position (identity before any)
    //
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        public const int BONE_COUNT = 71;

        private List<Keyframe> mKeyframes;
        private List<ExpressionKeyframe> mExpressionKeyframes;
        private Matrix[] mBoneTransforms = new Matrix[BONE_COUNT];
        private TimeSpan mCurrentPosition = TimeSpan.Zero;

        public string Name { get; private set; }
        public TimeSpan Length { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }
        // the last expression keyframe at or before the position, null before any
        public ExpressionKeyframe Expression { get; private set; }

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            Name = name;
            Length = length;
            mKeyframes = new List<Keyframe>(keyframes);
            mKeyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            mExpressionKeyframes = new List<ExpressionKeyframe>(expressionKeyframes);
            mExpressionKeyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            BoneTransforms = new ReadOnlyCollection<Matrix>(mBoneTransforms);
            CurrentPosition = TimeSpan.Zero;
        }

        public TimeSpan CurrentPosition
        {
            get { return mCurrentPosition; }
            set
            {
                mCurrentPosition = value;
                PoseAtCurrentPosition();
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = mCurrentPosition + elapsedAnimationTime;
            if (position >= Length)
            {
                position = (loop && Length > TimeSpan.Zero) ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            }
            CurrentPosition = position;
        }

        private void PoseAtCurrentPosition()
        {
            for (int bone = 0; bone < BONE_COUNT; bone++)
            {
                mBoneTransforms[bone] = Matrix.Identity;
            }
            foreach (Keyframe keyframe in mKeyframes)
            {
                if (keyframe.Time > mCurrentPosition)
                {
                    break;
                }
                mBoneTransforms[keyframe.Bone] = keyframe.Transform;
            }
            Expression = mExpressionKeyframes.FindLast(keyframe => keyframe.Time <= mCurrentPosition);
        }
    }
}
