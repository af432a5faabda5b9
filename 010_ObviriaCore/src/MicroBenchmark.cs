/*
 * Scores CPU speed by counting Math.Cos calls in about 100 ms: 1,234,567 iterations rounds to 123,
 * which gives 12.3.
 */
using System;
using System.Diagnostics;

namespace Obviria.Core
{
    public static class MicroBenchmark
    {
        public static double GetNote()
        {
            Stopwatch.StartNew();
            int iterations = 0;
            double res = 0.12345;
            int start = Environment.TickCount;
            while (Environment.TickCount - start < 100)
            {
                iterations++;
                res = Math.Cos(res);
            }

            return (int)Math.Round(iterations/10000.0)/10.0;
        }
    }
}
