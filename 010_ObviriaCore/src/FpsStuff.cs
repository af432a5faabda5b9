/*
 * Counts frames and, once the stopwatch passes one second, sets FPS from the count (61 frames in
 * 1016 ms gives about 60.04) and restarts the window.
 */
using System.Diagnostics;

namespace Obviria.Core
{
    public class FpsStuff
    {
        Stopwatch SW = Stopwatch.StartNew();
        int NumberOfFrames;
        public double FPS;

        public void OnFrame()
        {
            NumberOfFrames++;
            if (SW.ElapsedMilliseconds > 1000)
            {
                FPS = 1000f * NumberOfFrames / SW.ElapsedMilliseconds;
                SW = Stopwatch.StartNew();
                NumberOfFrames = 0;
            }
        }
    }
}
