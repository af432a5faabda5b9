/*
 * Prints PERF lines to the console, stamped with the seconds elapsed on one shared stopwatch since
 * the class was first used.
 */
using System;
using System.Diagnostics;

namespace Obviria.Core.Data
{
    public static class MiniLogger
    {
        static Stopwatch _SW = Stopwatch.StartNew();

        public static void Perf(string text)
        {
            Console.WriteLine($"[{_SW.ElapsedMilliseconds / 1000.0:00.000}] PERF {text}");
        }
    }
}
