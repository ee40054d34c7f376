using System.Runtime.InteropServices;


namespace ZenriRel.Base
{
    /**
     * \class Timer
     * 
     * \brief Timer class.
     * 
     * Timer class used by engine core on every Egnine step.
     * This class should be called only by the engine core!
     * Timer class gives high precission information of the time.
     *
     * Usage:
     * 
     * \code
     * Timer timerSingleton=Singleton<Timer>.Instance;  
     * timerSingleton.init();
     * getElapsedTime();
     * ...
     * \endcode
     * 
     * 
     */
    public class Timer
    {
        [DllImport ("Kernel32.dll")] 
        private static extern bool QueryPerformanceCounter( out long lpPerformanceCount); 

        [DllImport ("Kernel32.dll")] 
        private static extern bool QueryPerformanceFrequency( out long lpFrequency);


        private long maxFrameTime;
        private long startTime; 
        private long lastTime; 
        private long currentTime;
        private long frequ;

     
        /// Base constructor. The engine has to call the Init function.
        public Timer()
        {
            // Default cap of 200000 microseconds, which is 0.2 seconds, for one frame.
            maxFrameTime = 200000;
        }

        /// Constructor, but not used from Singleton.
        /// You can create your own timer.
        /// Maxframetime new max framtetime with one game objekt.
        /// @param m_maxFrameTime the new maximum framestime.
        public Timer(long m_maxFrameTime)
        {
            maxFrameTime = m_maxFrameTime;
        }

        /// Inits the timer. Gets the current time.
        /// Precission 1000000 micro seconds.
        public void init()
        {         
            // Must run before step: frequ starts at zero, so dividing by it would throw.
            QueryPerformanceFrequency(out frequ);
            QueryPerformanceCounter(out startTime);

            // Counter ticks are turned into microseconds, in floating point so that a frequency
            // that is no whole number of MHz (such as 3.579545 MHz) does not stretch the times.
            startTime = (long)(startTime * 1000000.0 / frequ);
            currentTime = startTime;
            lastTime = startTime;
        }

        /// Updates the times. Latstime and currentime.
        /// Time compensation with Maxframtetime.
        /// If game object makes a big frame,
        /// then the other game objects will be frozen until the biggest finishes is frame.
        public void step()
        {
            lastTime = currentTime;
            QueryPerformanceCounter(out currentTime);
            currentTime = (long)(currentTime * 1000000.0 / frequ);

            // Frames longer than the cap are cut to maxFrameTime. Moving both lastTime and
            // startTime forward keeps the total time from counting the excess. For example, with a
            // 350000 microsecond gap, diffTime is 150000 and the elapsed time reads 200000.
            if (currentTime - lastTime > maxFrameTime) 
            {
                long diffTime = currentTime - lastTime - maxFrameTime;
                startTime += diffTime;
                lastTime += diffTime;
            }
        }

        /// Gets the elapsedtime since last update.
        /// @return returns the current elapsed timebetween two updateframes in microseconds.
        public long getElapsedTime() 
        {
            // Never more than maxFrameTime after step, but zero before the first step.
            return currentTime - lastTime;
        }

        /// Gets the total time since startup of the engine in microseconds.
        /// @return total time in microseconds.
        public long getTotalTime()
        { 
            return currentTime - startTime;
        }
    }
}
