/*
 * Data record for one logged event with its id, timestamp, text and type.
 */
using System;

namespace Obviria.BusinessObjects
{
    public class Log2
    {
        public int FID { get; set; }
        public DateTime Date { get; set; }
        public String Event { get; set; }
        public String Type { get; set; }
    }
}
