/*
 * Holds two dates and a model FID as plain settable properties.
 */
using System;

namespace Obviria.BusinessObjects
{
    public class EcheanceRecord
    {
        public DateTime EcheanceDate { get; set; }
        public DateTime RunDate { get; set; }
        public int ModelFID { get; set; }
    }
}
