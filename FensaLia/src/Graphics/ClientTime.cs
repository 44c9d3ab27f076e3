namespace FensaLia.Graphics
{
    public class ClientTime
    {
        /// <summary>
        /// Holds the most recently constructed instance; each construction replaces it, so shared
        /// readers see whichever clock was created last.
        /// </summary>
        public static ClientTime Time;

        /// <summary>
        /// Time elapsed since last draw cycle in milliseconds.
        /// </summary>
        public float Elapsed;

        /// <summary>
        /// Time elapsed since last draw cycle in floating point seconds.
        /// </summary>
        public float ElapsedSec;

        /// <summary>
        /// Frame data provided by XNA.
        /// </summary>
        public FrameData FrameData;

        /// <summary>
        /// Total time elapsed since the program has started in millisecods.
        /// </summary>
        public float Total;

        /// <summary>
        /// Running total of game-tick time, kept apart from Total so logic timing can differ from
        /// draw timing.
        /// </summary>
        public float LogicTotal;

        /// <summary>
        /// Time elapsed since last game tick in floating point time (delta * gamespeed).
        /// </summary>
        public float LogicElapsedSec;

        /// <summary>
        /// Total frames since the program has opened.
        /// </summary>
        public long TotalFrames;

        public ClientTime()
        {
            // Publishes this instance as the shared clock.
            Time = this;
        }
    }
}
