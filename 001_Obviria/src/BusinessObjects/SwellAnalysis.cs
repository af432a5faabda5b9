/*
 * Holds one spot's SWAN swell runs and, per zone level, the bottom matrices for a given data model
 * and production date, and answers questions about them. Instances are built through
 * CreateFromParameters, which fills the private setters and replaces a null run list with an empty
 * one. The queries then group the runs by period, zone level or direction. ComputePolar samples
 * the height and direction matrices of the lowest-valued zone level at one pixel to build a
 * SwellPolar. SwellAnalysisKeys turns the spot and model ids into padded partition and row
 * strings, plus a semicolon-joined key that parses back into the same pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReefExplorer;
using Obviria.Core;
using Obviria.Core.Data;


namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Equality covers name, date, model, spot, centre, runs, bottom matrices and direction
    /// increment. GetHashCode uses only a subset of these fields, so equal instances still hash
    /// alike.
    /// </summary>
    public class SwellAnalysis : IEquatable<SwellAnalysis>
    {
        public string Name { get; private set; }

        public DateTime DateOfProduction { get; private set; }

        public int DataModelFID { get; private set; }

        public long SpotFID { get; private set; }

        public LatLon Center { get; private set; }

        /// <summary>
        /// Angle.Empty marks a non-360 analysis. Is360Run, SuperName and ComputePolar all branch on
        /// this value, and unlike the other properties it has a public setter.
        /// </summary>
        public Angle DirectionIncrementFor360 { get; set; }

        /// <summary>
        /// CreateFromParameters never leaves this null, but SetSwanRuns can assign null. Only
        /// SuperName and Equals check for null; Periods, ZoneLevels and the lookups enumerate the
        /// list directly.
        /// </summary>
        public List<SwanRun> SwanRuns { get; private set; }

        /// <summary>
        /// May be null when CreateFromParameters receives null. Levels, BottomMinMax and
        /// OrderedBottomMatrices index it without checking.
        /// </summary>
        public Dictionary<SwanZoneLevel, DataMatrix> BottomMatrices { get; private set; }

        private SwellAnalysis()
        {
            // The empty list is overwritten by whatever CreateFromParameters passes, and then
            // restored there if that value was null.
            SwanRuns = new List<SwanRun>();
        }

        public override string ToString()
        {
            return "SuperName: " + SuperName;
        }

        public bool Is360Run
        {
            get { return !DirectionIncrementFor360.IsEmpty; }
        }

        /// <summary>
        /// Creates SwellAnalysis structure from its component
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dateOfProduction"></param>
        /// <param name="dataModelFID"></param>
        /// <param name="spotFID"></param>
        /// <param name="position"></param>
        /// <param name="swellDirectionIncrement">The SwellAnalysis can be a 360 run and parameter can be Angle.Empty</param>
        /// <param name="swanRuns">Can be an empty list</param>
        /// <param name="bottomMatrices">Bottom is the same for all swells</param>
        /// <returns></returns>
        public static SwellAnalysis CreateFromParameters(string name, DateTime dateOfProduction,
            int dataModelFID, long spotFID, LatLon position, Angle swellDirectionIncrement, List<SwanRun> swanRuns,
            Dictionary<SwanZoneLevel, DataMatrix> bottomMatrices)
        {
            // The run list and dictionary references are stored as given, so later changes the
            // caller makes to them show through this instance.
            var analysis = new SwellAnalysis
                             {Name = name, DateOfProduction = dateOfProduction,
                                 DataModelFID = dataModelFID,
                                 DirectionIncrementFor360 = swellDirectionIncrement,
                                 SpotFID = spotFID, Center = position,
                                 SwanRuns = swanRuns,
                                 BottomMatrices = bottomMatrices,
                             };

            if (analysis.SwanRuns == null)
            {
                analysis.SwanRuns = new List<SwanRun>();
            }

            return analysis;
        }

        /// <summary>
        /// Replaces the list reference with no null check, unlike CreateFromParameters.
        /// </summary>
        public static void SetSwanRuns(SwellAnalysis swellAnalysis, List<SwanRun> swanRuns)
        {
            swellAnalysis.SwanRuns = swanRuns;
        }

        public static void SetBottomMatrices(SwellAnalysis swellAnalysis, Dictionary<SwanZoneLevel, DataMatrix> bottomMatrices)
        {
            swellAnalysis.BottomMatrices = bottomMatrices;
        }

        /// <summary>
        /// Gets the paritionKey and rowsKey for table strucutre
        /// </summary>
        public SwellAnalysisKeys Key
        {
            // A new key object is built on each read. For example, SpotFID 42 with DataModelFID 3
            // gives partition "0042" and row "03".
            get { return new SwellAnalysisKeys(this.SpotFID, DataModelFID); }
        }

        public List<float> Periods
        {
            get
            {
                // GroupBy is used only to get distinct periods, which are then sorted ascending.
                // Runs with periods 12, 8 and 12 give [8, 12].
                var periods =
                    SwanRuns.GroupBy(sr => sr.Swell.Period).Select(@group => @group.Key).OrderBy(p => p);

                return periods.ToList();
            }
        }

        /// <summary>
        /// Returns the lowest enum value among the runs' zones, starting from Km1000. With no runs,
        /// or with runs only at values above Km1000, the result is Km1000 itself.
        /// </summary>
        public SwanZoneLevel GetMostAccurateLevel()
        {
            SwanZoneLevel ret = SwanZoneLevel.Km1000;

            foreach (SwanRun run in SwanRuns)
            {
                if (run.Zone < ret)
                {
                    ret = run.Zone;
                }
            }

            return ret;
        }

        public List<SwanZoneLevel> ZoneLevels
        {
            get
            {
                // Distinct zones sorted by their integer value, so callers walking this list visit
                // the lowest-valued level first.
                var set = new HashSet<SwanZoneLevel>();

                foreach (SwanRun run in SwanRuns)
                {
                    set.Add(run.Zone);
                }

                return set.ToList().OrderBy(level => (int)level).ToList<SwanZoneLevel>();
            }
        }

        /// <summary>
        /// Gets the most accurate level for spot. First one is returned if two exists for the same spot.
        /// </summary>
        /// <param name="latLon"></param>
        /// <returns></returns>
        public SwanZoneLevel GetMostAccurateLevel(LatLon latLon)
        {
            // Walks ZoneLevels from the lowest value up and returns the first level whose run grid
            // contains the point. It returns NotDefined when no grid contains it. Any exception is
            // logged and also yields NotDefined, because the level is only set right before the
            // break.
            var mostAccurateLevel = SwanZoneLevel.NotDefined;

            try
            {
                foreach (SwanZoneLevel level in this.ZoneLevels)
                {
                    // FirstOrDefault cannot be null here, since every level in ZoneLevels comes
                    // from a run. Only the first run at each level is consulted; the other runs at
                    // that level do not affect the result.
                    var matrix = this.SwanRuns.Where(sr => sr.Zone == level).FirstOrDefault().MatrixSwellHeight;

                    if (matrix != null)
                    {
                        if (matrix.BoundingBox.Contains(latLon))
                        {
                            mostAccurateLevel = level;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            return mostAccurateLevel;
        }

        public List<Angle> GetOrderedSwellDirections(SwanZoneLevel level)
        {
            // Collects the directions of runs at the given level, removes duplicates by Angle
            // equality, then sorts by the 0–360 degree value.
            var directions = new List<Angle>();

            foreach (SwanRun run in SwanRuns)
            {
                if (run.Zone == level)
                {
                    directions.Add(run.Swell.Direction);
                }
            }

            // Sorts by ascending angle
            directions =
                directions.Distinct().OrderBy(x => x.Degree360).ToList();
            return directions;
        }


        /// <summary>
        /// /!\ On statistical criteria
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public List<SwanRun> GetClosestSwanRuns(Angle angle)
        {
            // initialize
            var retval = new List<SwanRun>();

            // The search starts at 180° and uses <=, so any run within that distance qualifies and
            // ties go to the later run in the list. For example, runs at 10° and 30° queried at
            // 18° have distances 8 and 12, so 10° wins.
            var minDist = Angle.FromDeg(180);
            var closestEntry = Angle.Empty;
            foreach (SwanRun run in SwanRuns)
            {
                Angle dir = run.Swell.Direction;
                Angle dist = dir.GetDistance(angle).Abs();
                if (dist <= minDist)
                {
                    minDist = dist;
                    closestEntry = dir;
                }
            }

            // Empty only if no run matched. Otherwise every run sharing the winning direction's
            // Degree360 is returned, across all zone levels.
            if (!closestEntry.IsEmpty)
            {
                foreach (SwanRun run in SwanRuns)
                {
                    if (run.Swell.Direction.Degree360 == closestEntry.Degree360)
                    {
                        retval.Add(run);
                    }
                }
            }

            // MOST ACCURATE FIRST
            if (retval != null && retval.Count > 0)
            {
                // Sorted by descending zone value: the coarsest grid first and the finest last, the
                // order in which the nested swell layer draws them and its cursor looks them up.
                retval = retval.OrderBy(swanRun => -(int)swanRun.Zone).ToList();
            }

            return retval;
        }

        /// <summary>
        /// Returns "{input swell rose}" - "computed from swan runs".
        /// </summary>
        /// <returns>Swell rose as read on SWAN</returns>
        public SwellPolar ComputePolar(LatLon surfSpotPosition, int surfSpotFID, int maskPixelSize, DataModel dataModel, float mediumMaxCoef = -1)
        {
            // Returns null for non-360 analyses and on any exception; the exception is logged.
            // With an empty run list, indexing SwanRuns[0] below throws, which also ends in null.
            SwellPolar swellPolar = null;

            try
            {
                // Only runs at the single lowest-valued zone are sampled; other levels are
                // ignored.
                SwanZoneLevel mostAccurateLevel = GetMostAccurateLevel();

                Angle directionIncrement = this.DirectionIncrementFor360;

                var polarItems = new List<SwellPolarItem>();

                // Once set, the reference pixel is reused for later runs, so every run at this
                // level is sampled at the pixel computed from the first run's height grid.
                Point2D refMatrixPointLocalised = Point2D.Empty;

                var runs = SwanRuns.Where(sr => sr.Zone == mostAccurateLevel).ToList();

                foreach (var run in runs)
                {
                    DataMatrix matrixSwellHeight = run.MatrixSwellHeight;

                    if (matrixSwellHeight == null)
                        continue;

                    DataMatrix matrixSwellDir = run.MatrixSwellDirection;

                    // When no spot position is given, each run is sampled at the centre pixel of
                    // its direction matrix instead.
                    if (surfSpotPosition.IsEmpty)
                    {
                        refMatrixPointLocalised = new Point2D(matrixSwellDir.Width / 2, matrixSwellDir.Height / 2);
                    }

                    if (refMatrixPointLocalised.IsEmpty)
                    {
                        refMatrixPointLocalised = matrixSwellHeight.PosToPoint(surfSpotPosition);
                    }

                    // A coefficient of -1 selects the plain mean over the mask. Any other value is
                    // passed to GetMediumMaxValue.
                    var hsMax = mediumMaxCoef == -1 ? matrixSwellHeight.GetMediumValue(refMatrixPointLocalised, maskPixelSize) : matrixSwellHeight.GetMediumMaxValue(refMatrixPointLocalised, maskPixelSize, mediumMaxCoef);

                    // This fixed value becomes the item's direction when a run has no direction
                    // matrix.
                    float dirValue = 666F;
                    if (matrixSwellDir != null) dirValue = matrixSwellDir.GetMediumValueDirection(refMatrixPointLocalised, maskPixelSize);

                    // Runs whose sampled height is NoData produce no polar item.
                    if (hsMax != DataMatrix.NoData)
                    {
                        SwellPolarItem item = new SwellPolarItem
                        {
                            OutsideSwellDirection = run.Swell.Direction,
                            OutsideSwellHeight = run.Swell.Height,
                            SwellPeriod = run.Swell.Period,

                            SwellDirection = Angle.FromDeg(dirValue),
                            SwellHeightPercentage = hsMax
                        };

                        polarItems.Add(item);
                    }
                }

                // -1 stands for the model id when no DataModel is supplied.
                int modelFID = -1;
                if (dataModel != null) modelFID = dataModel.FID;

                if (!directionIncrement.IsEmpty)
                {
                    // The polar gets LatLon.Empty as its position and the first run's input
                    // height, rather than the sampled spot position.
                    swellPolar = new SwellPolar(surfSpotFID, modelFID, LatLon.Empty, this.SwanRuns[0].Swell.Height, this.DirectionIncrementFor360, polarItems);
                }
                else
                {
                    swellPolar = null;
                }

            }
            catch (Exception ex)
            {
                Logger.Error("SwellAnalysis.ComputePolar", ex);
                swellPolar = null;
            }

            return swellPolar;
        }

        /// <summary>
        /// Gets Medium values for all DataMatrices (hs, dir, tp, ...) in one operation
        /// </summary>
        /// <param name="hsMatrix"></param>
        /// <param name="position"></param>
        /// <param name="maskPixelSize"></param>
        /// <param name="hs"></param>
        /// <param name="dir"></param>
        /// <returns>True if successful</returns>
        private static bool HelperGetMatricesValues(DataMatrix hsMatrix, DataMatrix dirMatrix, LatLon position, int maskPixelSize, out double hs, out Angle dir)
        {
            // The pixel is located on the height grid and reused for the direction grid, so both
            // matrices must share a grid. The method returns false only on an exception, in which
            // case hs may already hold a value. A missing direction matrix still succeeds, with
            // dir left Empty.
            bool retval = false;
            hs = DataMatrix.NoData;
            dir = Angle.Empty;

            try
            {
                Point2D refInPixel = hsMatrix.PosToPoint(position);

                hs = hsMatrix.GetMediumValue(refInPixel, maskPixelSize);

                if (dirMatrix != null)
                {
                    float dirVal = dirMatrix.GetMediumValueDirection(refInPixel, maskPixelSize);
                    dir = Angle.FromDeg(dirVal);
                }

                retval = true;
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            return retval;
        }

        /// <summary>
        /// Builds evenly spaced test directions shifted by a fixed offset. Two runs give roughly
        /// -5° and 175°. Every analysis this method creates is a 360 run with a 5° increment.
        /// </summary>
        public static SwellAnalysis CreateTestSwellAnalysis(int numberOfSwanRuns = 2, int matrixSize = 128, int dataModelFID = 3)
        {
            var date = new DateTime(2014, 1, 1);

            List<SwanRun> swanRunList = new List<SwanRun>();

            for (int i = 0; i < numberOfSwanRuns; ++i)
            {
                // i * 360 / n spaces the runs evenly around the circle before the offset is
                // applied.
                var deg = i * (360d / numberOfSwanRuns);
                deg -= 5.000000953674316;
                if (deg < -180)
                {
                    deg += 360;
                }
                var run = SwanRun.CreateTestSwanrun((float)deg, matrixSize);

                swanRunList.Add(run);
            }

            var bottomMatrices = new Dictionary<SwanZoneLevel, DataMatrix>();

            // Fills every level from Km001 to Km130 through the enum's integer order, so those
            // levels must be contiguous in the enum.
            for (SwanZoneLevel level = SwanZoneLevel.Km001; level <= SwanZoneLevel.Km130; ++level)
            {
                bottomMatrices.Add(level, DataMatrix.CreateFakeBottomMatrix(BoundingBox.CapbretonToSaintJean, new Size2D(matrixSize, matrixSize), 1, 10));
            }

            var spotFID = 5;
            var position = LatLon.LabenneOcean;

            return CreateFromParameters("TEST", date, dataModelFID, spotFID, position, Angle.FromDeg(5), swanRunList, bottomMatrices);
        }

        public List<SwanZoneLevel> Levels
        {
            // Bottom-matrix levels in descending integer order. Levels[0] is therefore the
            // highest-valued level present, and an empty dictionary makes BottomMinMax throw.
            get { return BottomMatrices.Keys.OrderBy(level => -(int)level).ToList<SwanZoneLevel>(); }
        }

        public MinMax BottomMinMax
        {
            // The min/max comes from the highest-valued level only, not from all matrices.
            get { return BottomMatrices[Levels[0]].MinMax; }
        }

        public DataMatrixList OrderedBottomMatrices
        {
            get
            {
                // Same descending order as Levels, so position i in the list matches Levels[i].
                var retval = new DataMatrixList();

                foreach (var level in Levels)
                    retval.Add(BottomMatrices[level]);

                return retval;
            }
        }

        #region Equals Hash Operator

        /// <summary>
        /// Name, date, spot, latitude and the whole degrees of the increment are all checked by
        /// Equals, which keeps equal objects hashing equal. A null Name throws here. The sum relies
        /// on C#'s default unchecked int overflow, and the % 11234 keeps the long spot id within
        /// int range before the cast.
        /// </summary>
        public override int GetHashCode()
        {
            return (12 + (Name.GetHashCode() * 23) +
                    (DateOfProduction.GetHashCode() * 23) +
                    (int)(this.SpotFID % 11234) * 23) +
                   (int)(Center.Latitude % 11234) * 23 +
                   (int)DirectionIncrementFor360.Degree;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SwellAnalysis);
        }

        /// <summary>
        /// Runs are matched by equal Swell, taking the first match in the other list, and the
        /// matched pair must then be equal. Bottom matrices are compared with zero tolerance, but
        /// only when this instance has them.
        /// </summary>
        public bool Equals(SwellAnalysis other)
        {
            if (other == null)
                return false;

            if (Object.ReferenceEquals(this, other))
                return true;

            if (Name != other.Name)
                return false;

            if (DateOfProduction != other.DateOfProduction)
                return false;

            if (DataModelFID != other.DataModelFID)
                return false;

            if (this.SpotFID != other.SpotFID)
                return false;

            if (Center != other.Center)
                return false;

            if ((SwanRuns == null) != (other.SwanRuns == null))
                return false;

            if (SwanRuns != null)
            {
                if (SwanRuns.Count != other.SwanRuns.Count)
                    return false;

                foreach (SwanRun swanRun in SwanRuns)
                {
                    SwanRun found = other.SwanRuns.Find(sr => sr.Swell == swanRun.Swell);

                    if (found == null)
                        return false;

                    if (found != swanRun)
                        return false;
                }
            }


            if (this.BottomMatrices != null)
            {
                if (other.BottomMatrices == null || BottomMatrices.Count != other.BottomMatrices.Count)
                    return false;

                foreach (SwanZoneLevel level in BottomMatrices.Keys)
                {
                    DataMatrix matrix = BottomMatrices[level];

                    DataMatrix foundMatrix;

                    if (!other.BottomMatrices.TryGetValue(level, out foundMatrix))
                        return false;

                    if (!matrix.IsSame(foundMatrix, true, 0.0f))
                        return false;
                }
            }

            if (this.DirectionIncrementFor360.Degree != other.DirectionIncrementFor360.Degree)
                return false;

            return true;
        }

        /// <summary>
        /// Reference equality handles two nulls. A null left side returns false, and
        /// Equals(SwellAnalysis) handles a null right side.
        /// </summary>
        public static bool operator ==(SwellAnalysis left, SwellAnalysis right)
        {
            if (Object.ReferenceEquals(left, right))
                return true;

            if ((object)left == null)
                return false;

            return left.Equals(right);
        }

        /// <summary>
        /// Mirrors ==, including the null cases.
        /// </summary>
        public static bool operator !=(SwellAnalysis left, SwellAnalysis right)
        {
            if (Object.ReferenceEquals(left, right))
                return false;

            if ((object)left == null)
                return true;

            return !left.Equals(right);
        }
        #endregion

        #region Private stuff

        /// <summary>
        /// Gets SwellDirection, (SwellPeriod) and SwellHeight as formated string (converted as KM1000 or M300).
        /// IsEmpty when there is no SwanRun (default case).
        /// </summary>
        private string SuperName
        {
            get
            {
                // Zone names are concatenated with no separator, sorted by enum name rather than
                // by value. For example, Km010 and Km001 give "Km001Km010".
                string zoneNames = "";

                if (SwanRuns != null)
                {
                    var set = new HashSet<SwanZoneLevel>();

                    foreach (SwanRun run in SwanRuns)
                    {
                        set.Add(run.Zone);
                    }

                    foreach (SwanZoneLevel level in set.ToList().OrderBy(e => e.ToString()))
                        zoneNames += level.ToString();
                }

                string ret = this.Name;

                // A 360 run shows only " 360". Otherwise the first run's swell values are shown,
                // or a no-run marker.
                if (!this.DirectionIncrementFor360.IsEmpty)
                {
                    ret += " 360";
                }
                else if (SwanRuns != null && SwanRuns.Count > 0)
                {
                    var swell = this.SwanRuns[0].Swell;
                    ret += String.Format(" Swell(hs={0}, per={1}, dir={2}, sprd={3}", swell.Height, swell.Period, swell.Direction.Degree360, swell.Spreading);
                }
                else
                {
                    ret += " NO SWAN RUN";
                }

                if (zoneNames.Length > 0)
                {
                    ret = ret + " " + zoneNames;
                }

                // The date is printed as a four-digit year followed by two-digit month and day.
                ret += string.Format(" {0:0000} {1:00} {2:00})",
                                        DateOfProduction.Year,
                                        DateOfProduction.Month,
                                        DateOfProduction.Day);

                return ret;
            }
        }

        /// <summary>
        /// A changed model id is reflected in Key and Equals but not in GetHashCode, which does not
        /// use it.
        /// </summary>
        public void SetDataModelFID(int dataModelFID)
        {
            DataModelFID = dataModelFID;
        }
        #endregion
    }

    [System.Diagnostics.DebuggerDisplay("Spot={PartitionKey} model={RowKey}")]
    public class SwellAnalysisKeys
    {
        public SwellAnalysisKeys(long spotFID, int dataModelFID)
        {
            // The long spot id is cast to int before formatting and padded to four digits, so 7
            // becomes "0007". Ids with more digits are printed in full. The model id is padded to
            // two digits.
            string partKey = string.Format("{0:0000}", (int)spotFID);
            string rowKey = string.Format("{0:00}", dataModelFID);

            PartitionKey = partKey;
            RowKey = rowKey;
        }

        public string PartitionKey { get; private set; }
        public string RowKey { get; private set; }

        public string MastoKey
        {
            get
            {
                // For spot 7 and model 3, this gives "0007;03". That string is the input
                // CreateFromMastoKey expects.
                return this.PartitionKey + ";" + this.RowKey;
            }
        }

        /// <summary>
        /// Parses the first two semicolon-separated parts with the invariant culture and ignores
        /// any further parts. A null string, a missing part or a non-numeric part returns null
        /// instead of throwing. Re-formatting makes "7;3" come back as "0007;03".
        /// </summary>
        public static SwellAnalysisKeys CreateFromMastoKey(string str)
        {
            SwellAnalysisKeys ret;

            try
            {
                var strArr = str.Split(';');
                int spotFID;
                int dataModelFID;

                spotFID = int.Parse(strArr[0], System.Globalization.CultureInfo.InvariantCulture);
                dataModelFID = int.Parse(strArr[1], System.Globalization.CultureInfo.InvariantCulture);

                ret = new SwellAnalysisKeys(spotFID, dataModelFID);
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        public long SpotFID
        {
            get
            {
                long value;
                // Leading zeros from the padding parse normally, and -1 is returned when
                // PartitionKey is not an integer.
                if (!Int64.TryParse(PartitionKey, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
                    value = -1;

                return value;
            }
        }

        public int DataModelFID
        {
            // Unlike SpotFID, this throws if RowKey is not an integer.
            get { return int.Parse(RowKey, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
