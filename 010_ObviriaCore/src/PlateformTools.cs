/*
 * Reports a PC when OSVersion.VersionString contains "Microsoft".
 */
using System;

namespace Obviria.Core
{
    public static class PlateformTools
    {
        public static bool IsPC()
        {
            return System.Environment.OSVersion.VersionString.Contains("Microsoft");
        }
    }
}
