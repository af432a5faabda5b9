/*
 * Holds one buoy reading: its date, the H3 and Th3 values and the peak direction, each read
 * through a getter over a private field with no setter.
 */
using System;
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// The debugger display labels H3 in metres, Th3 in seconds and DirPeak in degrees.
    /// </summary>
    [DebuggerDisplay("{Date} - H3={H3}m HMax={HMax}m Th3={Th3}s DirPeak={DirPeak}° EtalPeak={EtalPeak}d° Temperature={Temperature}°C")]
    public class BuoyDataItem
    {
        DateTime _Date;
        float _H3;
        float _Th3;
        float _DirPeak;
        public DateTime Date
        {
            get
            {
                return _Date;
            }
        }
        public float H3
        {
            get
            {
                return _H3;
            }
        }
        public float Th3
        {
            get
            {
                return _Th3;
            }
        }
        public float DirPeak
        {
            get
            {
                return _DirPeak;
            }
        }
    }
}
