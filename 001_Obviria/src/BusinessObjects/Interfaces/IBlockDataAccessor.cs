using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReefExplorer;
using Obviria.BusinessInterfaces;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.BusinessObjects;

namespace Obviria.BusinessObjects.Interfaces
{
    /// <summary>
    /// BlockId times block size gives InitialPt; for example BlockId (0, 1) with block size 40
    /// gives (0, 40).
    /// </summary>
    public struct BlockInfo
    {
        /// <summary>
        /// Used to easyly identify a block
        /// Initial point is the content of this field multiplied by the block size (public and verbose version of the cache key)
        /// </summary>
        public Point2D BlockId;

        /// <summary>
        /// Position of the block in the model grid.
        /// For instance (0, 40) is the top left corner of the block.
        /// </summary>
        public Point2D InitialPt;

        public double ApproximatePixelSizeMeters;
    }

    /// <summary>
    /// Used for computation of forecasts at a given location
    /// </summary>
    public interface IBlockDataAccessor
    {
        /// <summary>
        /// Get one day block from a model
        /// Load it from the azure file system if it's not already in the cache
        /// </summary>
        /// <param name="modelFID"></param>
        /// <param name="position"></param>
        /// <param name="date"></param>
        /// <param name="modelWidth"></param>
        /// <param name="initialPoint"></param>
        /// <returns></returns>
        DataMatrixList GetDayBlock(int modelFID, LatLon position, DateTime date, IMatrixProjection projection, int modelWidth, out BlockInfo blockInfo);
        /// <summary>
        /// Async form of GetDayBlock; block info comes back in the tuple as async methods can't
        /// have out parameters.
        /// </summary>
        Task<(DataMatrixList, BlockInfo)> GetDayBlockAsync(int modelFID, LatLon position, DateTime date,
            IMatrixProjection projection, int modelMatrixWidth);

        /// <summary>
        /// Get the weather at a given position
        /// Automatically load the required blocks if they are not already in the local cache
        /// </summary>
        /// <param name="position"></param>
        /// <param name="period"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        MultiWeatherItemFlow GetWeather(LatLon position, DateMinMax period, List<DataModel> models, bool descending = false);

        Task<MultiWeatherItemFlow> GetWeatherAsync(LatLon position, DateMinMax period, List<DataModel> models,
            bool descending = false);

        /// <summary>
        /// infos is filled with the interpolation details used for each model.
        /// </summary>
        SwellList GetSwell(LatLon position, DateMinMax period, List<DataModel> models, Angle? coastHeading,
            out Dictionary<DataModel, InterpolationInfo> infos);

        /// <summary>
        /// Async form that fills the given dictionary, which the caller must create.
        /// </summary>
        Task<SwellList> GetSwellAsync(LatLon position, DateMinMax period, List<DataModel> models,
            Angle? coastHeading, Dictionary<DataModel, InterpolationInfo> infosToFill);

        /// <summary>
        /// To call when a model is updated manually. 
        /// This will trigger the removal of all the local cache block of the given model
        /// </summary>
        /// <param name="model"></param>
        void OnModelUpdated(DataModel model);

        /// <summary>
        /// Remove all block cache blocks
        /// </summary>
        void ClearCache();

        /// <summary>
        /// For logging
        /// </summary>
        long NumberOfFailedBlockGets { get; }

        /// <summary>
        /// For logging
        /// </summary>
        long NumberOfSuccessfullBlockGets { get; }

        /// <summary>
        /// Detailled information about used cache (for debugging)
        /// </summary>
        /// <returns></returns>
        Dictionary<int, (int blockCount, long memoryByteCount)> ComputeMruMemoryUsage();

        (double averageDurationMs, int numberOfBlockCreated, double speedMbPerSec) GetPerfStatsAndReset();
    }
}
