using System;
using System.Runtime.InteropServices;

namespace FMOD
{
	/*
		[ENUM]
		[
			[DESCRIPTION]
			List of capability specifications to be used in the Capabilities structure.
			   
			[REMARKS]
			The ability to specify different levels of capability for cards that are selectable
			with System::setDriver is not supported. The speaker mode set here is a user
			specified role, it doesn't determine what the actual speaker mode is set to
			by the operating system or chosen output method.
			
			[PLATFORMS]
			Win32, Win64, Linux, Linux64, Macintosh, Xbox, Xbox360, PlayStation2, PlayStationPortable, GameCube, Wii
		]
	*/
    public enum CAPS : int
    {
        /// <summary>
        /// Flags combine by bitwise OR; NONE is the empty set.
        /// </summary>
        NONE                    = 0x00000000,  /* Device does not support or does not require the capability. */
        HARDWARE                = 0x00000001,  /* Device supports hardware mixing. */
        HARDWARE_EMULATED       = 0x00000002,  /* User has requested for driver capabilities to be emulated in software. */
        OUTPUT_MULTICHANNEL     = 0x00000004,  /* Device supports multichannel output. Use System.setSpeakerMode to specify number of speakers */
        OUTPUT_FORMAT_PCM8      = 0x00000008,  /* Device supports 8bit integer PCM output. */
        OUTPUT_FORMAT_PCM16     = 0x00000010,  /* Device supports 16bit integer PCM output. */
        OUTPUT_FORMAT_PCM24     = 0x00000020,  /* Device supports 24bit integer PCM output. */
        OUTPUT_FORMAT_PCM32     = 0x00000040,  /* Device supports 32bit integer PCM output. */
        OUTPUT_FORMAT_PCMFLOAT  = 0x00000080,  /* Device supports floating point PCM output. */
        REVERB_EAX2             = 0x00000100,  /* Device provides support for EAX2 reverb. Use System.setReverbAmbientProperties to adjust settings. */
        REVERB_EAX3             = 0x00000200,  /* Device provides support for EAX3 reverb. Use System.setReverbAmbientProperties to adjust settings. */
        REVERB_EAX4             = 0x00000400,  /* Device provides support for EAX4 reverb. Use System.setReverbAmbientProperties to adjust settings. */
        REVERB_I3DL2            = 0x00000800,  /* Device provides support for I3DL2 reverb. Use System.setReverbAmbientProperties to adjust settings. */
        REVERB_LIMITED          = 0x00001000,  /* Device provides support for some I3DL2 reverb properties. Use System.setReverbAmbientProperties to adjust settings. */
    }


	/*
		[STRUCTURE] 
		[
			[DESCRIPTION]	
			Structure defining a CD Table Of Contents.
			   	
			[REMARKS]			
			This structure is filled by the FMOD.Sound.getTag function, if the option
			FMOD.INITFLAGS.CDDA_FORCEASYNCREAD is not set at creation time.
			
			[SEE_ALSO]         
			Sound.getTag
		]
	*/
	/// <summary>Structure defining a CD Table Of Contents.</summary>
	/// <remarks>This structure is filled by the Sound.getTag function, if the option FMOD.INITFLAGS.CDDA_FORCEASYNCREAD is not set at creation time.</remarks>
	[StructLayout(LayoutKind.Sequential)]
    public struct CDTOC
    {
		/// <summary>
		/// Only the first numtracks entries of the fixed arrays hold tracks.
		/// </summary>
		public int         numtracks;
		/// <summary>
		/// SizeConst 100 must match the native layout, so these arrays always marshal as exactly
		/// 100 ints.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=100)] 
		public int []      min;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=100)] 
		public int []      sec;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=100)] 
		public int []      frame;
    }


	/*
		[ENUM]
		[
			[DESCRIPTION]
			Values that control how FMOD.Channel.play acquires the channel it uses.
			
			[REMARKS]
			Default behaviour is to pick a free channel or steal one based on the priority given
			to FMOD.Channel.play.
			To pick the next free channel regardless if a sound is playing or not, use FMOD_CHANNEL_FREE (default).
			To reuse the last channel played and to also cut off the sound already playing on that channel, use FMOD_CHANNEL_REUSE.
												
			[PLATFORMS]
			Win32, Win64, Linux, Linux64, Macintosh, Xbox, Xbox360, PlayStation2, PlayStationPortable, GameCube, Wii

			[SEE_ALSO]
			Channel.play
		]
	*/
    public enum CHANNELINDEX : int
    {
        /// <summary>
        /// Negative values stand in for a channel index; real channel indices are zero or more.
        /// </summary>
        FREE    = -1,       /* For a platform it will attempt to pick a passive channel for 3d/2d mixing to play the sound on, or one that is currently unused. */
        REUSE   = -2,       /* For playing a sound on a channel that is already playing a sound, but stop the sound that is playing and replace it with the new sound. */
    }

	/* 
		[DEFINE]
		[
			[NAME] 
			FMOD_CHANNEL_CALLBACK

			[DESCRIPTION]
			Prototype for channel callbacks.  

			[PARAMETERS] 
			'channelraw'    Channel instance that causes a callback to be called.
			'type'          The type of callback that has been called.
			'command'       Command that was sent to the channel that was processed.
			'commanddata1'  Command specific data 1.
			'commanddata2'  Command specific data 2.

			[SEE_ALSO]
			FMOD_Channel_SetCallback
			]
	*/
    public delegate RESULT CHANNEL_CALLBACK (IntPtr channelraw, CHANNEL_CALLBACKTYPE type, int command, uint commanddata1, uint commanddata2);


	/*
		[ENUM]
		[
			[DESCRIPTION]
			List of callback types used in CHANNEL_CALLBACK.
			   
			[REMARKS]
			A callback can be set on the harware voice or the parent virtual voice.
			With FMOD.Channel.setCallback, FMOD will call the CHANNEL_CALLBACK parameter with the type of callback and the user data associated with the channel.
	
			Returning ERR_ERROR in the callback will stop FMOD.System.update from processing.

			[PLATFORMS]
			Win32, Win64, Linux, Linux64, Macintosh, Xbox, Xbox360, PlayStation2, PlayStation3, PlayStationPortable, GameCube, Wii

			[SEE_ALSO]
			Channel.setCallback
			CHANNEL_CALLBACK
		]
	*/
    public enum CHANNEL_CALLBACKTYPE : int
    {
        /// <summary>
        /// Native values are 0, 1, 2 in this order; inserting a member shifts the later ones.
        /// </summary>
        END = 0,                /* Called when a sound ends. */
        VIRTUALVOICE,           /* Called when a voice is swapped out or swapped in. */
        SYNCPOINT,              /* Called when a syncpoint is encountered. Can be from wav file markers. */
        /// <summary>
        /// MAX counts the types and is not a callback type.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// Members are parameter indices starting at 0, so their order must stay as it is.
    /// </summary>
    public enum DSP_CHORUS : int
    {
        /// <summary>Percentage of output signal to output. </summary>
        DRYMIX = 0,
        /// <summary>Percentage of output signal to output. </summary>
        WETMIX1,
        /// <summary>Percentage of output signal to output. </summary>
        WETMIX2,
        /// <summary>Percentage of output signal to output. </summary>
        WETMIX3,
        /// <summary>Chorus delay in ms. </summary>
        DELAY,
        /// <summary>Chorus modulation rate in hz. </summary>
        RATE,
        /// <summary>Chorus modulation depth in percent. </summary>
        DEPTH,
        /// <summary>Feedback level in percent. </summary>
        FEEDBACK,
    }

    /// <summary>
    /// Parameter indices starting at 0; units given per member.
    /// </summary>
    public enum DSP_COMPRESSOR : int
    {
        /// <summary>db. </summary>
        THRESHOLD = 0,
        /// <summary>ms. </summary>
        ATTACK,
        /// <summary>ms. </summary>
        RELEASE,
        /// <summary>db. </summary>
        GAINMAKEUP,
    }

    /// <summary>
    /// Native code passes the state by reference, so the delegate must stay referenced while native
    /// code can still call it.
    /// </summary>
    public delegate RESULT DSP_CREATECALLBACK (ref DSP_STATE dsp_state);
}
