// Stand-in for the sound engine behind src/FMOD/FMOD.cs (the rest of its wrapper and the native
// library), written from the project's callers: a sound device that makes sounds only from files
// that exist and keeps the system, listener, sound and channel state. It plays no audio.
using System;
using System.IO;

namespace FMOD
{
    /// <summary>
    /// Call results.
    /// </summary>
    public enum RESULT : int
    {
        OK,
        ERR_FILE_NOTFOUND,
    }

    /// <summary>
    /// Sound modes; flags combine by bitwise OR.
    /// </summary>
    [Flags]
    public enum MODE : uint
    {
        DEFAULT     = 0x00,
        LOOP_OFF    = 0x01,
        LOOP_NORMAL = 0x02,
        _2D         = 0x04,
        _3D         = 0x08,
        HARDWARE    = 0x10,
    }

    /// <summary>
    /// System.init flags.
    /// </summary>
    [Flags]
    public enum INITFLAG : int
    {
        NORMAL           = 0x00,
        _3D_RIGHTHANDED  = 0x01,
    }

    /// <summary>
    /// The version this stand-in reports and the wrapper expects.
    /// </summary>
    public class VERSION
    {
        public const uint number = 0x00041000;
    }

    /// <summary>
    /// A 3D vector in the sound device's space.
    /// </summary>
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// The state a DSP callback gets.
    /// </summary>
    public struct DSP_STATE
    {
        public IntPtr instance;
    }

    /// <summary>
    /// Makes the sound system.
    /// </summary>
    public class Factory
    {
        public static RESULT System_Create(ref System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    /// <summary>
    /// Result texts.
    /// </summary>
    public class Error
    {
        public static string String(RESULT errcode)
        {
            switch (errcode)
            {
                case RESULT.OK: return "No errors.";
                case RESULT.ERR_FILE_NOTFOUND: return "File not found.";
                default: return "Unknown error.";
            }
        }
    }

    /// <summary>
    /// The sound system: keeps its init state, 3D settings and listener attributes.
    /// </summary>
    public class System
    {
        private bool mInitialized;
        private int mMaxChannels;
        private INITFLAG mFlags;
        private float mDopplerScale, mDistanceFactor, mRolloffScale;
        private VECTOR mListenerPos, mListenerVel, mListenerForward, mListenerUp;

        public RESULT getVersion(ref uint version)
        {
            version = VERSION.number;
            return RESULT.OK;
        }

        public RESULT init(int maxchannels, INITFLAG flags, IntPtr extradriverdata)
        {
            mMaxChannels = maxchannels;
            mFlags = flags;
            mInitialized = true;
            return RESULT.OK;
        }

        public RESULT set3DSettings(float dopplerscale, float distancefactor, float rolloffscale)
        {
            mDopplerScale = dopplerscale;
            mDistanceFactor = distancefactor;
            mRolloffScale = rolloffscale;
            return RESULT.OK;
        }

        public RESULT set3DListenerAttributes(int listener, ref VECTOR pos, ref VECTOR vel, ref VECTOR forward, ref VECTOR up)
        {
            mListenerPos = pos;
            mListenerVel = vel;
            mListenerForward = forward;
            mListenerUp = up;
            return RESULT.OK;
        }

        public RESULT update()
        {
            return RESULT.OK;
        }

        /// <summary>
        /// Makes a sound from a file that exists; else the sound stays null.
        /// </summary>
        public RESULT createSound(string name, MODE mode, ref Sound sound)
        {
            if (!File.Exists(name))
            {
                return RESULT.ERR_FILE_NOTFOUND;
            }
            sound = new Sound(mode);
            return RESULT.OK;
        }

        public RESULT playSound(CHANNELINDEX channelid, Sound sound, bool paused, ref Channel channel)
        {
            channel = new Channel(paused);
            return RESULT.OK;
        }
    }

    /// <summary>
    /// A sound made from a file: keeps its mode, 3D distances and whether it was released.
    /// </summary>
    public class Sound
    {
        private MODE mMode;
        private float mMinDistance = 1.0f, mMaxDistance = 10000.0f;
        private bool mReleased;

        public Sound(MODE mode)
        {
            mMode = mode;
        }

        /// <summary>
        /// A loop flag replaces the earlier loop flag; other flags are added.
        /// </summary>
        public RESULT setMode(MODE mode)
        {
            if ((mode & (MODE.LOOP_OFF | MODE.LOOP_NORMAL)) != 0)
            {
                mMode &= ~(MODE.LOOP_OFF | MODE.LOOP_NORMAL);
            }
            mMode |= mode;
            return RESULT.OK;
        }

        public RESULT set3DMinMaxDistance(float min, float max)
        {
            mMinDistance = min;
            mMaxDistance = max;
            return RESULT.OK;
        }

        public RESULT release()
        {
            mReleased = true;
            return RESULT.OK;
        }
    }

    /// <summary>
    /// A channel a sound plays on: keeps its 3D attributes, paused, muted and stopped.
    /// </summary>
    public class Channel
    {
        private VECTOR mPos, mVel;
        private bool mPaused, mMute, mStopped;

        public Channel(bool paused)
        {
            mPaused = paused;
        }

        public RESULT set3DAttributes(ref VECTOR pos, ref VECTOR vel)
        {
            mPos = pos;
            mVel = vel;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            mPaused = paused;
            return RESULT.OK;
        }

        public RESULT setMute(bool mute)
        {
            mMute = mute;
            return RESULT.OK;
        }

        public RESULT stop()
        {
            mStopped = true;
            return RESULT.OK;
        }
    }
}
