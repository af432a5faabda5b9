/*
 * Declares read-only metadata of a data matrix: its date, type, bounding box and MinMax.
 */
using System;

namespace Obviria.Core
{
    public interface IDataMatrix
    {
        DateTime Date { get; }
        DataTypeAlternatives Type { get; }
        BoundingBox BoundingBox { get; }
        MinMax MinMax { get; }
    }
}
