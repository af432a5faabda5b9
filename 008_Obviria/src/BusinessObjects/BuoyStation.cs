/*
 * Describes a buoy station by position, name and number, each exposed through a getter only.
 */
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    [DebuggerDisplay("{Name}")]
    public class BuoyStation
    {
        /// <summary>
        /// Readonly fields: they can be assigned only in a constructor or field initializer of this
        /// class.
        /// </summary>
        readonly LatLon _Position;
        readonly string _Name;
        readonly string _Number;

        public LatLon Position
        {
            get
            {
                return _Position;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public string Number
        {
            get
            {
                return _Number;
            }
        }

    }
}
