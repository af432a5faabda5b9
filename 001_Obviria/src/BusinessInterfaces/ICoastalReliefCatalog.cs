using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Coastal relief soundings; implemented by the back-end.
    /// </summary>
    public interface ICoastalReliefCatalog
    {
        /// <summary>
        /// Writes the bottom altitude of each cell of matrix, in place.
        /// </summary>
        void FillDataMatrixWithCoastalRelief(DataMatrix matrix, BoundingBox boundingBox);
    }
}
