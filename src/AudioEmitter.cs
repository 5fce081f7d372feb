#region Using Statements

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// The callback parameters from when a cue stops 
    /// </summary>
    public delegate void AfterStopDelegate();

    /// <summary>
    /// Represents a positional audio emitter
    /// </summary>
    public interface IAudioEmitter
    {
        /// <summary>
        /// The position of the emitter
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// The direction the emitter is facing
        /// </summary>
        Vector3 Forward { get; }

        /// <summary>
        /// The up vector of the emitter
        /// </summary>
        Vector3 Up { get; }

        /// <summary>
        /// The velocity of the emitter
        /// </summary>
        Vector3 Velocity { get; }
    }
}
