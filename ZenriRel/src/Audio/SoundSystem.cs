using System;
using System.Collections.Generic;
using System.Timers;
using ZenriRel.Base;

using ZenriRel.Math;

namespace ZenriRel.Audio
{
    /**
     * \class SoundSystem
     * 
     * \brief Soundsystem class.
     * 
     * The Soundsystem class handles all 3d sounds in the game.
     * If a game object has a soundemitter the soundsystem updates the sound position in the virtual world.
     * 
     */
    public class SoundSystem
    {
        private FMOD.System system;    ///> fmod 3d system
        private Dictionary<string,Sound> mSoundDic; ///> dictionary of preloaded sounds
        private FMOD.VECTOR lastpos;    ///> last position of the listener
        private FMOD.VECTOR listenerpos;    ///> current position of the listener
 
        FMOD.VECTOR listenerup;     ///> up vector of the listener
        FMOD.VECTOR listenerat;     ///> forward vector of the listener

        public const int INTERFACE_UPDATETIME = 50;
        /// <summary>
        /// Passed as the distance factor to set3DSettings, which scales distances into units per
        /// meter.
        /// </summary>
        public const float DISTANCEFACTOR = 0.5f;       ///> for OPENAL compatibility

        private static float t = 0;
        private uint version;       ///> fmod version number
        private FMOD.RESULT result; ///> fmod result structure


        /// Constructor of the class.
        ///
        /// Create fmod system and inits the FMOD sound system
        public SoundSystem()
        {
            mSoundDic = new Dictionary<string, Sound>();  
            
            // Each step below reports failure only through ERRCHECK, which logs and lets execution
            // continue.
            result = FMOD.Factory.System_Create(ref system);
            ERRCHECK(result);

            result = system.getVersion(ref version);
            ERRCHECK(result);

            // Stops when the native library is older than the version the managed wrapper was
            // built against.
            if (version < FMOD.VERSION.number)
            {
                throw new Exception("You are using an old version of FMOD");
            }

            // Allows up to 100 channels. The right-handed flag matches the OpenGL coordinates the
            // camera uses.
            result = system.init(100, FMOD.INITFLAG._3D_RIGHTHANDED, IntPtr.Zero);
            ERRCHECK(result);

            // Doppler scale 5, distance factor 0.5 and rolloff scale 5.
            result = system.set3DSettings(5.0f, DISTANCEFACTOR, 5.0f);
            ERRCHECK(result);
        }
     
        /// Loads sound into dictionary
        /// @param m_fileName file to load
        /// @param m_3d true if 3d sound, false for music
        /// @return true if loading was successful
        public bool loadSound(string m_fileName,bool m_3d)
        {
            try
            {
                // Keyed by file name. Loading the same file a second time returns false before
                // another FMOD sound is made.
                if (mSoundDic.ContainsKey(m_fileName))
                {
                    return false;
                }
                Sound sound = new Sound(m_fileName,system,m_3d);
                mSoundDic.Add(m_fileName, sound);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// Returns a clone of a sound.
        /// @param m_fileName file name of the preloaded sound
        /// @param looping true if sound loops
        /// @return the sound
        public Sound playSound(string m_fileName, bool looping)
        {
            // An empty name is treated the same as a sound that was never loaded, and both return
            // null.
            if (m_fileName == "")
            {
                return null;
            }

            Sound sound_clone;
            Sound sound;

            if (!mSoundDic.TryGetValue(m_fileName, out sound))
            {
                return null;
            }
            // The clone loads a fresh FMOD sound from the file, so each playback has its own
            // looping mode and channel.
            sound_clone = (Sound)sound.Clone();          

            sound_clone.play(looping);
            return sound_clone;
        }


        /// Returns a clone of a sound with position.
        /// @param m_fileName file name of the preloaded sound
        /// @param looping true if sound loops
        /// @param soundpos position of the sound
        /// @return the sound
        public Sound playSound(string m_fileName, bool looping,Vector3 soundpos)
        {
            if (m_fileName == "")
            {
                return null;
            }

            Sound sound_clone;
            Sound sound;

            if (!mSoundDic.TryGetValue(m_fileName, out sound))
            {
                return null;
            }
            sound_clone = (Sound)sound.Clone();

            sound_clone.play(looping,soundpos);
            return sound_clone;
        }

        /// Updates the sound system with the new listener position
        public void step()
        {
            FMOD.RESULT result;
            FMOD.VECTOR forward = listenerat; 
            FMOD.VECTOR up = listenerup; 
            FMOD.VECTOR vel;
            vel = new FMOD.VECTOR();
            // The elapsed microseconds get +1 so that dt is never zero and the velocity division
            // below stays finite.
            float elapsedtime = Singleton<EngineCore>.Instance.mTimerContent.getElapsedTime()+1;
            
            float dt=elapsedtime/10000.0f;

            // Listener velocity is taken as the change in position between steps. For example,
            // 16000 microseconds gives dt 1.6001, so the scale is about 625.
            vel.x = (listenerpos.x - lastpos.x) * (1000 / dt);
            vel.y = (listenerpos.y - lastpos.y) * (1000 / dt);
            vel.z = (listenerpos.z - lastpos.z) * (1000 / dt);

            // Must be stored after the velocity is computed so the next step measures movement
            // since this one.
            lastpos = listenerpos;

            // Arguments in order are position, velocity, forward and up, so the at vector goes to
            // the forward slot and the up vector to the last slot.
            result = system.set3DListenerAttributes(0, ref listenerpos, ref vel, ref forward, ref up);
            ERRCHECK(result);


            t += 0.6f;

            if (system != null)
            {
                // update() has to run every frame for the 3D settings to reach playing channels.
                system.update();
            }
         }

        public FMOD.VECTOR listenerPosContent
        {
            get{
                return listenerpos;
            }
            set{
                listenerpos=value;
            }
        }

        public FMOD.VECTOR listeneratContent
        {
            get {
                return listenerat;
            }
            set {
                listenerat = value;
            }
        }

        public FMOD.VECTOR listenerupContent
        {
            get {
                return listenerup;
            }
            set {
                listenerup = value;
            }
        }

        public FMOD.VECTOR lastPosContent
        {
            get {
                return lastpos;
            }
            set {
                lastpos = value;
            }
        }

        /// <summary>
        /// Only writes failures to the console; the caller goes on after an error.
        /// </summary>
        public static void ERRCHECK(FMOD.RESULT result)
        {
            if (result != FMOD.RESULT.OK)
            {
                Console.WriteLine("FMOD error! " + result + " - " + FMOD.Error.String(result)); 
            }
        }
    }
}
