/*
 * Averages the frame rate over the last few frame times, kept in a ring buffer whose running sum
 * Update adjusts by one slot per call.
 */
namespace FensaLia
{
    public class FPS
    {
        private int currentFrame;
        private double[] storedFrametimes;
        private double currentFrametimes;
        public int CurrentFPS;

        public FPS(int framesStored = 3)
        {
            storedFrametimes = new double[framesStored];
        }

        public void Update(double dt)
        {
            currentFrame = (currentFrame + 1) % storedFrametimes.Length;
            currentFrametimes -= storedFrametimes[currentFrame];
            storedFrametimes[currentFrame] = dt;
            currentFrametimes += storedFrametimes[currentFrame];

            CurrentFPS = CalculateFPS();
        }

        private int CalculateFPS()
        {
            // Slot count divided by summed seconds: 0.016, 0.017 and 0.017 sum to 0.05, so 3/0.05
            // gives 60; unfilled zero slots inflate early readings.
            return (int)(storedFrametimes.Length / currentFrametimes);
        }
    }
}
