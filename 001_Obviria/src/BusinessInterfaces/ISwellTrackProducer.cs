/*
 * Declares producing a serialized stream for a start date and data model FID.
 */
using System;
using System.IO;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISwellTrackProducer
    {
        Stream DoAndSerialize(DateTime startDate, int dataModelFID, bool customFormat);
    }
}
