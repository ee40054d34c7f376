using System;
using ZenriRel.Base;

using ZenriRel.Math;

namespace ZenriRel.Audio
{
    /**
    * \class Sound
    * 
    * \brief Class of a sound.
    * 
    * Every game object can have a sound.
    * Soundtypes: 3dsound, music...
    * 
    */
    public class Sound:System.ICloneable
    {

        private FMOD.System system;
        private FMOD.Sound sound;

        private FMOD.VECTOR soundPos;
        private FMOD.VECTOR soundVel;

        private FMOD.RESULT result;
        private FMOD.Channel channel;

        private bool m3d;
        private string filename;


        /// Constructor. Loads a new 3d sound or music.
        /// @param m_fileName the file you want to load
        /// @param m_system pointer to the soundsystem
        /// @param m_3d true if you want a 3dsound
        public Sound(string m_fileName,FMOD.System m_system,bool m_3d)
        {
            filename = m_fileName;
            system = m_system;

            // Sounds start at the origin at rest until play or setNewSoundPos sets them.
            soundPos.x = soundPos.y = soundPos.z = 0.0f;
            soundVel.x = soundVel.y = soundVel.z = 0.0f;

            m3d = m_3d;
            channel = null;
            
            if (m_3d)
            {
                // Hardware-mixed; a 2D sound is not placed by the listener.
                result = system.createSound(m_fileName, FMOD.MODE.HARDWARE | FMOD.MODE._3D, ref sound);
            }
            else
            { 
                result = system.createSound(m_fileName, FMOD.MODE.HARDWARE | FMOD.MODE._2D, ref sound);
            }
            SoundSystem.ERRCHECK(result);

            // Called on both 3D and 2D sounds, and the result only goes through ERRCHECK.
            result = sound.set3DMinMaxDistance(1.0f, 5000.0f);
            SoundSystem.ERRCHECK(result);
        }

        /// Returns a new object to avoid null pointer exception.
        /// @return Sound class
        public object Clone()
        {
            // Reloads the file instead of sharing the FMOD sound handle, so each clone owns its
            // own sound and channel.
            return new Sound(filename, system, m3d);
        }

      
        /// position of the sound in 3d space
        public FMOD.VECTOR soundPosContent
        {
            get { return soundPos; }
            set { soundPos = value; }
        }

        public FMOD.VECTOR soundVelContent
        {
            get { return soundVel; }
            set { soundVel = value; }
        }

        public string filenameContent
        {
            get {
                return filename;
            }
        }

      
        /// turns off looping and sets the position if it is a 3d sound
        public void play(bool looping)
        {
            if(!looping)
            {
                result = sound.setMode(FMOD.MODE.LOOP_OFF);
                SoundSystem.ERRCHECK(result);
            }
            else
            {
                result = sound.setMode(FMOD.MODE.LOOP_NORMAL);
                SoundSystem.ERRCHECK(result);
            }
            // Started paused so the looping mode and 3D position are in place before any audio is
            // heard.
            result = system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
            SoundSystem.ERRCHECK(result);

            result = channel.set3DAttributes(ref soundPos, ref soundVel);
            SoundSystem.ERRCHECK(result);

            result = channel.setPaused(false); ///< play after settings have been done
            SoundSystem.ERRCHECK(result);
        }

        /// plays the sound at a specified position
        public void play(bool looping, Vector3 m_soundpos)
        {
            if (!looping)
            {
                result = sound.setMode(FMOD.MODE.LOOP_OFF);
                SoundSystem.ERRCHECK(result);
            }
            else
            {
                result = sound.setMode(FMOD.MODE.LOOP_NORMAL);
                SoundSystem.ERRCHECK(result);
            }

            // The given position replaces any earlier soundPos and stays for later setNewSoundPos
            // calls.
            soundPos = m_soundpos.toFmodVector();

            result = system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
            SoundSystem.ERRCHECK(result);

            result = channel.set3DAttributes(ref soundPos, ref soundVel);
            SoundSystem.ERRCHECK(result);

            result = channel.setPaused(false); ///< play after settings have been done
            SoundSystem.ERRCHECK(result);
        }

        /// Sets the new sound position
        /// @param mNewSoundPos the new sound position of the sound
        public void setNewSoundPos(FMOD.VECTOR mNewSoundPos)
        {
            soundPos = mNewSoundPos;
            // Needs a channel from play first; before that channel is null.
            channel.set3DAttributes(ref soundPos, ref soundVel);
        }

        /// Stops the sound completly, used if the sound end is reached.
        /// The FMOD sound is released with it, so a stopped sound is not played again.
        public void stopSound()
        {
            // Muting before stop makes playback go silent at once.
            channel.setMute(true);
            channel.stop();
            sound.release();
        }
    }
}
