// Stand-in for the avatar part of XNA 4.0's GamerServices: avatar descriptions, the avatar renderer,
// IAvatarAnimation and the preset animations. A plain stand-in: the 3D avatar renderer is not rebuilt,
// so a renderer here draws nothing, and there is no skeleton data, so every bone transform is identity.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male,
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    //
    // Only the presets the game loads. PresetLengthSeconds holds their lengths in this order.
    //
    public enum AvatarAnimationPreset
    {
        Celebrate,
        Clap,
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
        Stand3,
        Stand4,
        Stand6,
        Wave,
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // An animation an avatar plays: a position within a length, and a transform per bone.
    //
    public interface IAvatarAnimation
    {
        TimeSpan CurrentPosition { get; set; }
        TimeSpan Length { get; }
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // What an avatar looks like. Here only its body type: random for a random avatar, and for a
    // gamer's avatar taken from the gamertag, so the same gamertag always gets the same body.
    //
    public class AvatarDescription
    {
        static Random msRandom = new Random();

        AvatarBodyType mBodyType;
        public AvatarBodyType BodyType { get { return mBodyType; } }

        // Every description made here describes a whole avatar.
        public bool IsValid { get { return true; } }

        AvatarDescription(AvatarBodyType body_type)
        {
            mBodyType = body_type;
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(msRandom.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male);
        } // end function CreateRandom

        //
        // The description is at hand at once, so the request completes (and the callback runs)
        // before this returns.
        //
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object asyncState)
        {
            int character_sum = 0;
            foreach (char c in gamer.Gamertag)
            {
                character_sum += c;
            }

            GamerServicesAsyncResult result = new GamerServicesAsyncResult(callback, asyncState);
            result.Complete(new AvatarDescription(character_sum % 2 == 0 ? AvatarBodyType.Female : AvatarBodyType.Male), true);
            return result;
        } // end function BeginGetFromGamer

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((GamerServicesAsyncResult)result).Result;
        } // end function EndGetFromGamer
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // Draws an avatar in XNA; here it draws nothing and is Ready once made, until disposed.
    //
    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        public Matrix Projection { get; set; }

        AvatarRendererState mState = AvatarRendererState.Ready;
        public AvatarRendererState State { get { return mState; } }

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            Projection = Matrix.Identity;
        }

        public void Dispose()
        {
            mState = AvatarRendererState.Unavailable;
        } // end function Dispose
    }

    /////////////////////////////////////////////////////////////////////////////
    //
    // A preset animation: a fixed length per preset, and identity bone transforms.
    //
    public class AvatarAnimation : IAvatarAnimation
    {
        static readonly double[] PresetLengthSeconds = {
            3.5, 4.0, 4.2, 6.0, 5.5, 6.5, 5.0, 3.0, 3.0, 4.5,       // Celebrate .. FemaleYawn
            4.2, 6.5, 5.0, 6.0, 3.0, 3.0, 4.5,                      // MaleConfused .. MaleYawn
            4.0, 4.0, 4.0, 3.0 };                                   // Stand3 .. Wave

        static readonly ReadOnlyCollection<Matrix> msIdentityBones = new ReadOnlyCollection<Matrix>(Array.ConvertAll(new Matrix[AvatarRenderer.BoneCount], bone => Matrix.Identity));

        TimeSpan mLength;

        public TimeSpan CurrentPosition { get; set; }
        public TimeSpan Length { get { return mLength; } }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return msIdentityBones; } }

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            mLength = TimeSpan.FromSeconds(PresetLengthSeconds[(int)animationPreset]);
        }

        //
        // Moves on by the elapsed time: past the end it wraps round when looping, and otherwise
        // stays at the end.
        //
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= mLength)
            {
                position = loop ? TimeSpan.FromTicks(position.Ticks % mLength.Ticks) : mLength;
            }
            CurrentPosition = position;
        } // end function Update
    }
}
