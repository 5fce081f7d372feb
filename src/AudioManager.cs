/*
 * Loads every named cue into memory once, plays cues as 3D sounds placed against a listener, and
 * loops one music sound alongside them. LoadContent fills mSoundEffects from CUE_NAMES. Play3DCue
 * makes a new instance on each call and keeps it with its emitter in mPlayingCues. Update, run
 * each frame, moves the listener, re-places the live cues and disposes the finished ones. The
 * music is one reused instance held outside the list, so it is not placed in 3D, and neither the
 * per-frame cleanup nor StopAllAudioExceptMusic touches it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AskMyAvatar
{
    /// <summary>
    /// Plays the game's sound cues, each placed by its emitter against the listener at the audio
    /// camera, and the looping music. A cue's sound is Content/Sounds/[cue].wav.
    /// </summary>
    public class AudioManager
    {
        // Class VARs ////////////////////////////////////////////////////////////
        //
        private AskMyAvatarGame askmyavatar_game = null;
        /// <summary>
        /// Set by Initialize; PlayPlayerFootstepsAudio reads it to reach the audio camera, so
        /// Initialize must come first.
        /// </summary>
        public AskMyAvatarGame AskMyAvatarGame { get { return askmyavatar_game; } set { askmyavatar_game = value; } }
        //
        public const string MUSIC_CUE = "Music";
        public const string FOOTSTEPS_CUE = "Footsteps";
        /// <summary>
        /// Fifteen names, each loaded by LoadContent and used as its key in mSoundEffects;
        /// Play3DCue and PlayMusic look sounds up with the dictionary indexer, so only these names
        /// can be played.
        /// </summary>
        public static readonly string[] CUE_NAMES = { "QuestionEnabled", "YES_Button", "NO_Button", "PauseEnabled", "PauseDisabled",
                                                      "OptionNavigation", "OptionSelection", "BackSelection", "SnowballThrow", "SnowballImpact",
                                                      "MilestoneAchieved", "PresentPickup", "AttachSnowmanPart", FOOTSTEPS_CUE, MUSIC_CUE };
        //
        // one playing cue and the emitter that places it
        private class tPlayingCue
        {
            /// <summary>
            /// Kept so that IsPlaying can find a cue by its name.
            /// </summary>
            public string mCueName;
            public SoundEffectInstance mInstance;
            /// <summary>
            /// Read again every frame by Apply3D, so a moving emitter carries its sound with it.
            /// </summary>
            public IAudioEmitter mEmitter;
        }
        //
        private Dictionary<string, SoundEffect> mSoundEffects = new Dictionary<string, SoundEffect>();
        /// <summary>
        /// Holds each non-music instance started by Play3DCue until Update sees it stopped or a
        /// stop call clears the list.
        /// </summary>
        private List<tPlayingCue> mPlayingCues = new List<tPlayingCue>();
        private SoundEffectInstance mMusic = null;
        /// <summary>
        /// mListener and mEmitter are one shared pair: Apply3D copies a cue's emitter values into
        /// mEmitter just before each call, so one object serves every cue.
        /// </summary>
        private AudioListener mListener = new AudioListener();
        private AudioEmitter mEmitter = new AudioEmitter();
        /////////////////////////////////////////////////////////////////////////

        public void Initialize(AskMyAvatarGame askmyavatar)
        {
            AskMyAvatarGame = askmyavatar;
        }

        //
        // raw wav files are read as they are, not through the content pipeline
        //
        public void LoadContent()
        {
            foreach (string cue_name in CUE_NAMES)
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine("Content", "Sounds", cue_name + ".wav")))
                {
                    // Indexer assignment, so a repeated name would replace the earlier sound
                    // instead of throwing; the stream is disposed once FromStream has read it.
                    mSoundEffects[cue_name] = SoundEffect.FromStream(stream);
                }
            }
        } // end function LoadContent()

        //
        // moves the listener to the audio camera, re-places the playing cues by their emitters
        // and lets go of the cues that have finished
        //
        public void Update(IAudioEmitter listener_object)
        {
            // The listener moves first so that the cues re-placed below use this frame's listener.
            mListener.Position = listener_object.Position;
            mListener.Forward = listener_object.Forward;
            mListener.Up = listener_object.Up;
            mListener.Velocity = listener_object.Velocity;
            //
            for (int index = mPlayingCues.Count - 1; index >= 0; index--)
            {
                // Walks backward so RemoveAt does not shift cues still to be visited; paused cues
                // are not Stopped, so they stay in the list.
                if (mPlayingCues[index].mInstance.State == SoundState.Stopped)
                {
                    mPlayingCues[index].mInstance.Dispose();
                    mPlayingCues.RemoveAt(index);
                }
                else
                {
                    Apply3D(mPlayingCues[index]);
                }
            }
        } // end function Update(IAudioEmitter listener_object)

        public SoundEffectInstance Play3DCue(string cue_name, IAudioEmitter emitter)
        {
            tPlayingCue cue = new tPlayingCue();
            cue.mCueName = cue_name;
            // A fresh instance on each call lets one cue sound several times at once; an unknown
            // name throws KeyNotFoundException here.
            cue.mInstance = mSoundEffects[cue_name].CreateInstance();
            cue.mEmitter = emitter;
            // Placed before Play so the sound starts from its emitter's position.
            Apply3D(cue);
            cue.mInstance.Play();
            mPlayingCues.Add(cue);
            // The caller gets the same instance the list holds, and Update disposes it once it has
            // stopped.
            return cue.mInstance;
        } // end function Play3DCue(string cue_name, IAudioEmitter emitter)

        private void Apply3D(tPlayingCue cue)
        {
            mEmitter.Position = cue.mEmitter.Position;
            mEmitter.Forward = cue.mEmitter.Forward;
            mEmitter.Up = cue.mEmitter.Up;
            mEmitter.Velocity = cue.mEmitter.Velocity;
            cue.mInstance.Apply3D(mListener, mEmitter);
        }

        public bool IsPlaying(string cue_name)
        {
            // The music is checked separately because it is never added to mPlayingCues.
            if (cue_name == MUSIC_CUE)
            {
                return mMusic != null && mMusic.State == SoundState.Playing;
            }
            // True if any instance with this name is playing; paused instances do not count.
            return mPlayingCues.Exists(cue => cue.mCueName == cue_name && cue.mInstance.State == SoundState.Playing);
        }

        //
        // the music loops until StopAllAudio
        //
        public void PlayMusic()
        {
            // Created on the first call and reused after that, so a PlayMusic after StopAllAudio
            // plays the same instance again.
            if (mMusic == null)
            {
                mMusic = mSoundEffects[MUSIC_CUE].CreateInstance();
                mMusic.IsLooped = true;
            }
            mMusic.Play();
        }

        //
        // one footsteps sound at a time: it is not restarted while it still plays
        //
        public void PlayPlayerFootstepsAudio()
        {
            // The emitter is the audio camera, which is also where Update puts the listener.
            if (!IsPlaying(FOOTSTEPS_CUE))
            {
                Play3DCue(FOOTSTEPS_CUE, AskMyAvatarGame.GetAudioCameraObject());
            }
        }

        public void StopAllAudioExceptMusic()
        {
            foreach (tPlayingCue cue in mPlayingCues)
            {
                // Stopped and disposed here rather than left for Update, because the list is
                // cleared right after.
                cue.mInstance.Stop();
                cue.mInstance.Dispose();
            }
            mPlayingCues.Clear();
        }

        public void StopAllAudio()
        {
            StopAllAudioExceptMusic();
            if (mMusic != null)
            {
                // Stopped but kept, so a later PlayMusic reuses this instance.
                mMusic.Stop();
            }
        }

        public void PauseAllAudio()
        {
            foreach (tPlayingCue cue in mPlayingCues)
            {
                // Paused cues stay in the list, and Update keeps re-placing them until they are
                // resumed.
                cue.mInstance.Pause();
            }
            if (mMusic != null)
            {
                mMusic.Pause();
            }
        }

        public void ResumeAllAudio()
        {
            foreach (tPlayingCue cue in mPlayingCues)
            {
                cue.mInstance.Resume();
            }
            if (mMusic != null)
            {
                mMusic.Resume();
            }
        }

        // end class AudioManager
    }
}
