/*
 * Holds a rectangular grid of float values stored row by row in one array, together with a
 * projection that maps grid cells to latitude and longitude, a timestamp, a data type and string
 * metadata. Factory methods build NoData-filled or synthetic grids over a bounding box with an
 * affine projection. Position methods convert coordinates to cells and retry with a 360 degree
 * shift when a longitude falls outside the columns. Value access, neighbourhood statistics,
 * smoothing, hole filling, clipping, flipping, reprojection and blob encoding all read or write
 * Data directly and treat the NoData sentinel as a missing cell. Gradient methods feed the front
 * finders, which trace connected high-slope cells into polylines. Some operations change Data or
 * Projection in place and others return new matrices; clones and reprojections share the
 * projection and metadata objects with their source.
 */
namespace Obviria.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using Obviria.Core.Data;

    /// <summary>
    /// The debugger text comes from ToDebugString, which scans the whole grid twice (MinMax and
    /// MediumValue) each time it is shown.
    /// </summary>
    [DebuggerDisplay("{ToDebugString()}")]
    public class DataMatrix : IEquatable<DataMatrix>, IDataMatrix
    {
        /// <summary>
        /// Sentinel stored in cells that have no value. IsNoData accepts values within 0.001 of it,
        /// while Smooth, FillHoles, MediumValue, GetNeighboors and CalculateGradient compare with
        /// exact equality.
        /// </summary>
        public static readonly float NoData = 9999f;

        /// <summary>
        /// Predicate used by ComputeNearestValidPointInMatrix to decide whether a cell value is
        /// acceptable; when it is null, any non-NoData value is accepted.
        /// </summary>
        public delegate bool IsDataMatrixInterestingValue(float value);

        /// <summary>
        /// Mapping applied to every cell by ModifyValues; its result replaces the cell in place.
        /// </summary>
        public delegate float ModifyValuesDelegate(float value);

        public Size2D Size { get; set; }

        /// <summary>
        /// Row-major storage: cell (x, y) is at index x + y * Width, and most loops assume the
        /// length is Width * Height.
        /// </summary>
        public float[] Data { get; set; }

        public DateTime Date { get; set; }

        public DataTypeAlternatives Type { get; set; }

        public IMatrixProjection Projection { get; set; }

        /// <summary>
        /// Only the constructor and Reproject assign this. The dictionary passed in is kept by
        /// reference, not copied.
        /// </summary>
        public Dictionary<string, string> Metadata { get; private set; }

        /// <summary>
        /// Computed once in the constructor from the projection and size as they are at that
        /// moment; assigning Projection or Size later does not update it.
        /// </summary>
        public bool IsFullWorldInLongitude { get; private set; }

        public DataMatrix(IMatrixProjection projection, float[] data, Size2D gridSize, DateTime date,
                          DataTypeAlternatives type, Dictionary<string, string> metaData = null)
        {
            this.Data = data;
            this.Size = gridSize;
            this.Type = type;
            this.Date = date;
            this.Projection = projection;

            if (metaData != null)
                this.Metadata = metaData;
            else
                this.Metadata = new Dictionary<string, string>();

            // A null array is rejected before the projection is used. The exception carries no
            // message.
            if (this.Data == null) throw new Exception();

            if (this.Projection != null)
            {
                // Converts column 0 and column Width (one past the last column) of row 0 to
                // positions. If normalisation maps both to the same longitude, the columns close
                // around the globe. For example, a 1 degree grid of width 360 starting at -180
                // reaches 180 at column 360, which is the same meridian. GetNeighboors,
                // IsSameDataAndProjection and Clip2 rely on this flag to wrap columns.
                LatLon pos00 = Projection.PointToPos(new Point2DF(0, 0));
                LatLon posMaxMax = Projection.PointToPos(new Point2DF(Size.Width, 0));
                IsFullWorldInLongitude = (pos00.Normalized.Longitude == posMaxMax.Normalized.Longitude);
            }
        }

        public static DataMatrix CreateFakeBottomMatrix(BoundingBox boundingBox, Size2D size, float northBottomAltitude, float southBottomAltitude)
        {
            // Fills the grid with a north-south ramp of the given type, using DateTime.MinValue as
            // the date.
            return CreateFakeMatrix(boundingBox, size, northBottomAltitude, southBottomAltitude, DataTypeAlternatives.BottomAltitude);
        }

        public static DataMatrix CreateFakeMatrix(BoundingBox boundingBox, Size2D size, float northBottomAltitude, float southBottomAltitude, DataTypeAlternatives dataType)
        {
            return CreateFakeMatrix(boundingBox, size, northBottomAltitude, southBottomAltitude, dataType, DateTime.MinValue);
        }

        public static DataMatrix CreateFakeGfsLikeMatrix(double deltaDeg = 1)
        {
            // With deltaDeg 1 the box runs from latitude 80 to -80 and from longitude -180 to 179.
            // The size is 360 columns by 161 rows, so CreateEmptyFromSizeAndBoundingBox derives a
            // 1 degree step in both directions (359/359 and 160/160).
            BoundingBox boundingBox = BoundingBox.CreateFromPositionsAndCheck(new LatLon(80, -180), new LatLon(-80, 180 - deltaDeg));
            Size2D size = new Size2D((int)(360f / deltaDeg), (int)(160f / deltaDeg) + 1);

            // Uses the pattern overload with holes enabled and no random bias, so the values are
            // the repeatable (x + y) % 255 pattern with some cells set to NoData.
            DataMatrix dm = CreateFakeMatrix(boundingBox,
                                             size,
                                             new MinMax(0, 20), 0,
                                             true,
                                             DataTypeAlternatives.WindSpeed,
                                             new DateTime(1970, 1, 3));
            return dm;
        }


        public static DataMatrix CreateFakeMatrix(BoundingBox boundingBox, Size2D size, float northBottomAltitude, float southBottomAltitude, DataTypeAlternatives dataType, DateTime date)
        {
            DataMatrix dm = DataMatrix.CreateEmptyFromSizeAndBoundingBox(boundingBox, size, dataType, date);
            float[] data = dm.Data;
            int height = dm.Size.Height;
            int width = dm.Size.Width;

            for (int y = 0; y < height; y++)
            {
                // Row 0 gets coef 0 and therefore southBottomAltitude; the last row gets coef 1
                // and therefore northBottomAltitude. With height 3, south 0 and north 10, the rows
                // get 0, 5 and 10. A height of 1 makes this 0/0, which is NaN in float arithmetic.
                float coef = ((float)y / (height - 1));
                float valVal = southBottomAltitude + coef * (northBottomAltitude - southBottomAltitude);
                int offset = y * width;
                for (int x = 0; x < width; x++)
                {
                    data[offset++] = valVal;
                }
            }
            return dm;
        }

        public static DataMatrix CreateFakeMatrix(BoundingBox boundingBox, Size2D size, MinMax minMaxValues, float randomBias, bool emptyDataz, DataTypeAlternatives dataType, DateTime date)
        {
            DataMatrix dm = DataMatrix.CreateEmptyFromSizeAndBoundingBox(boundingBox, size, dataType, date);
            float[] data = dm.Data;
            Random random = new Random(0);

            int height = dm.Size.Height;
            int width = dm.Size.Width;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // The value rises by one per step along x or y and wraps at 255. For example,
                    // cell (3, 4) gets 7.
                    float valVal = (x + y) % 255;

                    if (emptyDataz)
                    {
                        // With holes enabled, every cell on a diagonal where x + y is a multiple
                        // of 29 becomes NoData, for example (10, 19).
                        if ((x + y) % 29 == 0)
                        {
                            valVal = DataMatrix.NoData;
                        }
                    }


                    // The bias is added only to NoData cells, scaled by a generator seeded with 0,
                    // so repeated calls give identical grids.
                    if (DataMatrix.IsNoData(valVal))
                    {
                        valVal += (float)(randomBias * random.NextDouble());
                    }


                    dm.Data[x + (y * dm.Size.Width)] = valVal;
                }
            }
            return dm;
        }

        public static DataMatrix CreateTestSmallWaveMatrix(BoundingBox boundingBox, Size2D size)
        {

            // A fixed seed makes the noise repeatable across calls.
            Random random = new Random(0);
            float minVal = 1f;
            float maxVal = 3f;
            DataMatrix dm = DataMatrix.CreateEmptyFromSizeAndBoundingBox(boundingBox, size, DataTypeAlternatives.GlobalWaveHeight, DateTime.MinValue);

            float[] data = dm.Data;
            int height = dm.Size.Height;
            int width = dm.Size.Width;
            for (int y = 0; y < height; y++)
            {
                float coef = ((float)y / (height - 1));
                // The value falls linearly from 3 at row 0 to 1 at the last row. Row 3 is then
                // forced back to the maximum, and each cell gets noise in [0, 0.2) added.
                float valVal = maxVal + (coef) * (minVal - maxVal);
                if (y == 3) valVal = maxVal;

                int offset = y * width;
                for (int x = 0; x < width; x++)
                {
                    data[offset++] = valVal + (float)(random.NextDouble() / 5f);
                }
            }
            return dm;
        }

        /// <summary>
        /// Builds a matrix with every cell set to NoData and an affine projection whose cell
        /// centres sit exactly on the box corners. For a box from longitude 0 to 10 and latitude 50
        /// to 40 with size 11x11, the step is 1 degree each way: row 0 is latitude 50 and row 10 is
        /// latitude 40. A width or height of 1 divides by zero here.
        /// </summary>
        public static DataMatrix CreateEmptyFromSizeAndBoundingBox(BoundingBox boundingBox, Size2D size,
                                                                   DataTypeAlternatives dta, DateTime date)
        {
            double longMin = boundingBox.TopLeft.Longitude;
            double longMax = boundingBox.BottomRight.Longitude;
            double latTop = boundingBox.TopLeft.Latitude;
            double latBottom = boundingBox.BottomRight.Latitude;

            float[] data = new float[size.Width * size.Height];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = DataMatrix.NoData;
            }

            double deltaLon = (longMax - longMin) / (size.Width - 1);
            double deltaLat = (latTop - latBottom) / (size.Height - 1);

            // The latitude step is negated so that rows go southward from latTop, which makes
            // IsMatrixOrientedTopDown true for these grids.
            AffineProjection projection =
                new AffineProjection(latTop, longMin, -deltaLat, deltaLon);

            DataMatrix dm = new DataMatrix(projection, data, size, date, dta);

            return dm;
        }


        public DataMatrix(IMatrixProjection projection, float[] data, int width, int height, DateTime date,
                          DataTypeAlternatives type) : this(projection, data, new Size2D(width, height), date, type)
        {
        }



        public int Width { get { return Size.Width; } }
        public int Height { get { return Size.Height; } }


        public string ToDebugString()
        {
            // Prints the date as yyyyMMdd plus the hour, then the type name, size, min/max of
            // valid cells and their mean. The statistics are recomputed on every call.
            return string.Format("{0:0000}{1:00}{2:00}+{3}h [{4}] Size:({5},{6}) MinMax:[{7:0.0},{8:0.0}] Med:{9:0.0}",
                                 Date.Year, Date.Month, Date.Day, Date.Hour, Type.Name, Size.Width, Size.Height,
                                 this.MinMax.Min, this.MinMax.Max, MediumValue);

        }



        public long TotalNumberOfCells
        {
            // Width * Height is multiplied as int before being widened to long.
            get { return Size.Width * Size.Height; }
        }

        /// <summary>
        /// Matches when the optional date check, the size, type and metadata (through
        /// IsSameMetadata) and every cell value compared at the same geographic position all agree.
        /// A zero accuracy means the fixed tolerance 0.0002.
        /// </summary>
        public bool IsSame(DataMatrix other, bool compareAlsoDates, float accuracy = 0)
        {
            if (other == null) return false;

            if (compareAlsoDates && Date != other.Date) return false;

            // Both checks are evaluated even when the first fails. The metadata check also
            // compares size and type, which IsSameDataAndProjection does not do itself.
            bool isSameMetadata = IsSameMetadata(other);
            bool isSameData = IsSameDataAndProjection(other, accuracy);

            return isSameMetadata && isSameData;
        }

        /// <summary>
        /// Returns a new matrix in which each cell is the mean of the (2*maskSize+1)^2 window
        /// around it, clipped at the grid edges and ignoring cells exactly equal to NoData. A
        /// window with no valid cell stays NoData. At corner (0, 0) with maskSize 1, only 4 cells
        /// are averaged. Because values are read from this.Data and written to newData, smoothed
        /// values never feed each other. The result shares the projection but gets a new empty
        /// metadata dictionary.
        /// </summary>
        public DataMatrix Smooth(int maskSize)
        {
            float[] newData = new float[this.Data.Length];

            int width = this.Size.Width;
            int height = this.Size.Height;
            for (int y = 0; y < this.Size.Height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int n = 0;
                    float sum = 0;

                    for (int j = -maskSize; j <= maskSize; j++)
                    {
                        for (int i = -maskSize; i <= maskSize; i++)
                        {
                            int tx = x + i;
                            int ty = y + j;

                            if (tx >= 0 && tx < width && ty >= 0 && ty < height)
                            {
                                float val = this.Data[tx + ty * width];
                                if (val != DataMatrix.NoData)
                                {
                                    n++;
                                    sum += val;
                                }
                            }
                        }
                    }

                    if (n == 0)
                        newData[x + y * width] = DataMatrix.NoData;
                    else
                        newData[x + y * width] = sum / n;

                }
            }
            DataMatrix res = new DataMatrix(Projection, newData, Size, Date, Type);
            return res;
        }

        /// <summary>
        /// Walks every cell of this grid, converts it to a position and looks up the cell at that
        /// position in the other grid. The loop does not stop at the first mismatch. Positions
        /// outside the other grid read NoData through GetValue, so they only match cells that are
        /// NoData here.
        /// </summary>
        private bool IsSameDataAndProjection(DataMatrix other, float accuracy)
        {
            bool ok = true;
            for (int y = 0; y < Size.Height; y++)
            {
                for (int x = 0; x < Size.Width; x++)
                {
                    Point2D pt = new Point2D(x, y);
                    double val1 = this.GetValue(pt);

                    LatLon pos = this.PointToPos(pt);

                    Point2D pt2 = other.PosToPoint(pos);

                    // For a grid that wraps the globe, a column one width too far is brought back
                    // into range. Only this single wrap on the right side is applied.
                    if (other.IsFullWorldInLongitude)
                    {
                        if (pt2.X >= other.Size.Width)
                            pt2.X -= other.Size.Width;
                    }


                    double val2 = other.GetValue(pt2);


                    bool val;
                    if (accuracy == 0)
                    {
                        val = Math.Abs(val2 - val1) < 0.0002;
                    }
                    else
                    {
                        val = Math.Abs(val2 - val1) < accuracy;
                    }
                    ok = ok && val;
                }
            }
            return ok;
        }


        /// <summary>
        /// Converts a position to a cell and keeps the column inside the grid when possible. First,
        /// a longitude below -180 or above 360 gets one 360 degree shift. Then, if the resulting
        /// column is still outside, the conversion is retried with a further -360 or +360 shift.
        /// For a 1 degree grid starting at longitude 0 with width 360, longitude -10 first gives x
        /// = -10, then the retry at 350 gives x = 350. The row is never checked.
        /// </summary>
        public Point2D PosToPoint_360Check(LatLon position)
        {
            double longi = position.Longitude;
            bool needTranslation = false;
            if (longi < -180)
            {
                longi += 360;
                needTranslation = true;
            }
            if (longi > 360)
            {
                needTranslation = true;
                longi -= 360;
            }
            if (needTranslation)
            {
                position = new LatLon(position.Latitude, longi);
            }

            Point2D pt2 = PosToPoint(position);
            // A non-short-circuit & is used, so both comparisons are always evaluated. The result
            // is the same as with &&.
            if (pt2.X < this.Size.Width & pt2.X >= 0)
            {
                return pt2;
            }
            else
            {
                if (pt2.X >= this.Size.Width)
                {
                    LatLon pos2 = new LatLon(position.Latitude, position.Longitude - 360);
                    pt2 = PosToPoint(pos2);
                }
                // This runs after the right-side retry, so a point moved too far left by the first
                // retry gets shifted back by +360 from the original position.
                if (pt2.X < 0)
                {
                    LatLon pos2 = new LatLon(position.Latitude, position.Longitude + 360);
                    pt2 = PosToPoint(pos2);
                }
            }
            return pt2;
        }

        /// <summary>
        /// Same two-step 360 degree adjustment as PosToPoint_360Check, but keeps the fractional
        /// cell coordinates from PosToPointF.
        /// </summary>
        public Point2DF PosToPointF_360Check(LatLon position)
        {
            double longi = position.Longitude;
            bool needTranslation = false;
            if (longi < -180)
            {
                longi += 360;
                needTranslation = true;
            }
            if (longi > 360)
            {
                needTranslation = true;
                longi -= 360;
            }
            if (needTranslation)
            {
                position = new LatLon(position.Latitude, longi);
            }

            Point2DF pt2 = PosToPointF(position);
            if (pt2.X < this.Size.Width & pt2.X >= 0)
            {
                return pt2;
            }
            else
            {
                if (pt2.X >= this.Size.Width)
                {
                    LatLon pos2 = new LatLon(position.Latitude, position.Longitude - 360);
                    pt2 = PosToPointF(pos2);
                }
                if (pt2.X < 0)
                {
                    LatLon pos2 = new LatLon(position.Latitude, position.Longitude + 360);
                    pt2 = PosToPointF(pos2);
                }
            }
            return pt2;
        }


        /// <summary>
        /// Also requires equal Size and Type. The metadata must have the same count and the same
        /// value for every key; with equal counts, checking the keys of this side covers both
        /// sides.
        /// </summary>
        private bool IsSameMetadata(DataMatrix other)
        {
            if (this.Size != other.Size) return false;

            if (this.Type != other.Type) return false;

            if (this.Metadata.Count != other.Metadata.Count) return false;
            foreach (var key in this.Metadata.Keys)
            {
                string thisVal = this.Metadata[key];
                string otherVal;
                if (!other.Metadata.TryGetValue(key, out otherVal)) return false;
                if (otherVal != thisVal) return false;
            }
            return true;
        }

        public string GetMetadataAsString(string key)
        {
            string val;
            // TryGetValue already leaves val null on a miss, so a missing key returns null.
            if (!this.Metadata.TryGetValue(key, out val)) val = null;
            return val;
        }

        /// <summary>
        /// Returns null when the key is missing or its text does not parse as a float in the
        /// invariant culture.
        /// </summary>
        public float? GetMetadataAsFloat(string key)
        {
            float? res = null;
            string val;
            float valFloat;
            if (this.Metadata.TryGetValue(key, out val))
            {
                if (float.TryParse(val, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out valFloat))
                {
                    res = valFloat;
                }
            }
            return res;
        }
        public void SetMetadata(string key, string value)
        {
            this.Metadata[key] = value;
        }
        public void SetMetadata(string key, float value)
        {
            // Written in the invariant culture so that GetMetadataAsFloat reads it back the same
            // way under any current culture.
            this.Metadata[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }


        public static bool IsNoData(float value)
        {
            // Tolerance of 0.001 on each side: 9999.0005 counts as NoData, while 9999.01 does not.
            float diff = (value - NoData);
            return diff < 0.001f && diff > -0.001f;

        }

        public static bool IsNoDataExact(float value)
        {
            return value == NoData;
        }


        public bool HasSomeNoData
        {
            get
            {
                // Stops at the first NoData cell, so only a grid with no missing cells is scanned
                // in full.
                for (int i = 0; i < this.Data.Length; i++)
                {
                    if (IsNoData(this.Data[i])) return true;
                }
                return false;
            }
        }

        public float NoDataPercentage
        {
            get
            {
                long cnt = 0;
                for (int i = 0; i < this.Data.Length; i++)
                {
                    if (IsNoData(this.Data[i])) cnt++;
                }
                // Counts over the whole array, so the result runs from 0 to 100. An empty array
                // divides 0 by 0 and gives NaN.
                return (100f * ((float)cnt / this.Data.Length));
            }
        }

        public bool HasNonEmptyData
        {
            get
            {
                int cnt = 0;
                for (int i = 0; i < this.Data.Length; i++)
                {
                    if (!IsNoData(this.Data[i])) cnt++;
                }
                return cnt > 0;
            }
        }

        /// <summary>
        /// Replaces values in place with exact float equality and returns how many cells changed.
        /// Passing NaN as valueToReplace never matches, because NaN is not equal to anything.
        /// </summary>
        public int ReplaceValues(float valueToReplace, float newValue)
        {
            int cnt = 0;
            int length = this.Data.Length;
            for (int i = 0; i < length; i++)
            {
                if (this.Data[i] == valueToReplace)
                {
                    this.Data[i] = newValue;
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Copies the value array but passes the same Projection and Metadata objects. SetMetadata
        /// on the clone therefore also changes the original's metadata. IsFullWorldInLongitude is
        /// recomputed by the constructor.
        /// </summary>
        public DataMatrix Clone()
        {
            float[] newData = this.Data.Clone() as float[];
            return new DataMatrix(this.Projection, newData, this.Size, this.Date, this.Type, this.Metadata);
        }

        public void ModifyValues(ModifyValuesDelegate modif)
        {
            // Walks Width * Height cells and overwrites each one with the delegate's result.
            for (int i = 0; i < Size.Width * Size.Height; i++)
            {
                Data[i] = modif(Data[i]);
            }
        }

        public LatLon PointToPos(Point2D pt)
        {
            // Converts integer cell coordinates to a position by going through the fractional
            // projection call.
            return this.Projection.PointToPos(new Point2DF(pt.X, pt.Y));
        }

        public Point2D PosToPoint(LatLon position)
        {
            return this.Projection.PosToPoint(position);
        }

        public Point2D PosToPointChecked(LatLon position)
        {
            // Throwing variant of the overload below: it returns the cell or throws a message-less
            // exception when the position falls outside the grid.
            if (PosToPointChecked(position, out Point2D pt)) return pt;
            throw new Exception();
        }

        public bool PosToPointChecked(LatLon position, out Point2D pt)
        {
            int w = this.Size.Width;
            int h = this.Size.Height;

            Point2DF myPt2F = this.Projection.PosToPointF(position);
            // Rounds to the nearest cell with Math.Round, which rounds halves to even by default:
            // 2.5 becomes 2 and 3.5 becomes 4.
            pt = new Point2D((int)Math.Round(myPt2F.X), (int)Math.Round(myPt2F.Y));

            // Rows are rejected before any longitude retry, because a 360 degree shift cannot
            // bring a row back into range.
            if (pt.Y < 0)
            {
                return false;
            }
            else if (pt.Y >= h)
            {
                return false;
            }
            if (pt.X > w)
            {
                LatLon pos2 = new LatLon(position.Latitude, position.Longitude - 360);
                myPt2F = this.Projection.PosToPointF(pos2);
                pt = new Point2D((int)Math.Round(myPt2F.X), (int)Math.Round(myPt2F.Y));
            }
            // A column left of the grid is retried with the longitude moved 360 degrees east. For
            // a 1 degree grid starting at 0 with width 360, longitude -1 gives x = -1 and the
            // retry gives x = 359.
            if (pt.X < 0)
            {
                LatLon pos2 = new LatLon(position.Latitude, position.Longitude + 360);
                myPt2F = this.Projection.PosToPointF(pos2);
                pt = new Point2D((int)Math.Round(myPt2F.X), (int)Math.Round(myPt2F.Y));
            }

            // The final range check decides the result; pt still holds the rounded cell even when
            // false is returned.
            if (pt.X < 0)
            {
                return false;
            }
            else if (pt.X >= w)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Fractional version of PosToPointChecked that does not round. It applies the same
        /// one-step 360 degree retries. With throwIfOutsideMatrix false, an out-of-range point is
        /// returned unchanged instead of raising an exception.
        /// </summary>
        public Point2DF PosToPointFChecked(LatLon position, bool throwIfOutsideMatrix = true)
        {
            int w = this.Size.Width;
            int h = this.Size.Height;

            Point2DF myPt2F = this.Projection.PosToPointF(position);
            if (myPt2F.X > w)
            {
                LatLon pos2 = new LatLon(position.Latitude, position.Longitude - 360);
                myPt2F = this.Projection.PosToPointF(pos2);
            }
            if (myPt2F.X < 0)
            {
                LatLon pos2 = new LatLon(position.Latitude, position.Longitude + 360);
                myPt2F = this.Projection.PosToPointF(pos2);
            }

            if (throwIfOutsideMatrix)
            {
                if (myPt2F.X < 0)
                {
                    throw new Exception("position ou of matrix");
                }
                else if (myPt2F.X >= w)
                {
                    throw new Exception("position ou of matrix");
                }
                if (myPt2F.Y < 0)
                {
                    throw new Exception("position ou of matrix");
                }
                else if (myPt2F.Y >= h)
                {
                    throw new Exception("position ou of matrix");
                }
            }
            return myPt2F;
        }

        public Point2DF PosToPointF(LatLon position)
        {
            return this.Projection.PosToPointF(position);
        }

        /// <summary>
        /// Converts both box corners to fractional cells and orders the two y values so the height
        /// is never negative, whether rows run north to south or south to north. The x values keep
        /// their order, so a box crossing the grid's longitude seam can give a negative width.
        /// </summary>
        public Rectangle2DF BoundingBoxToRectangle2D(BoundingBox boundingBox)
        {
            Point2DF ptTopLeft = PosToPointF(boundingBox.TopLeft);
            Point2DF ptBottomRight = PosToPointF(boundingBox.BottomRight);

            float x1 = ptTopLeft.X;
            float x2 = ptBottomRight.X;
            float y1;
            float y2;

            if (ptTopLeft.Y > ptBottomRight.Y)
            {
                y1 = ptBottomRight.Y;
                y2 = ptTopLeft.Y;
            }
            else
            {
                y1 = ptTopLeft.Y;
                y2 = ptBottomRight.Y;
            }
            return new Rectangle2DF(x1, y1, (x2 - x1), (y2 - y1));
        }


        public float GetValue(Point2D pt)
        {
            return GetValue(pt.X, pt.Y);
        }

        /// <summary>
        /// Bounds-checked read: any cell outside the grid returns NoData rather than throwing.
        /// GetValueInterpolated, Clip and the gradient methods depend on this to treat the outside
        /// as missing.
        /// </summary>
        public float GetValue(int x, int y)
        {
            if (!IsInside(x, y))
            {
                return DataMatrix.NoData;
            }
            int idx = (x) + (Size.Width * y);
            return Data[idx];
        }


        /// <summary>
        /// Bilinear interpolation between the cell at the truncated coordinates and its right,
        /// lower and lower-right neighbours. For (2.25, 3.5): the base cell is (2, 3), pctx is 0.25
        /// and pcty is 0.5. Each of the two rows blends 0.75 of the left cell with 0.25 of the
        /// right cell, and the rows are averaged equally. NoData neighbours are not excluded, so
        /// their 9999 enters the blend with its weight.
        /// </summary>
        public float GetValueInterpolated(Point2DF pt)
        {
            Point2D ptInt = new Point2D((int)(pt.X), (int)(pt.Y));
            if (!IsInside(ptInt))
            {
                return DataMatrix.NoData;
            }
            Point2D ptPlus = new Point2D(ptInt.X + 1, ptInt.Y + 1);
            // On the last column or row the neighbour is clamped to the same cell, so the weights
            // still add up to 1 and no read goes past the edge.
            if (ptPlus.X >= this.Size.Width) ptPlus.X--;
            if (ptPlus.Y >= this.Size.Height) ptPlus.Y--;

            float pctx = pt.X % 1;
            float pcty = pt.Y % 1;

            float val1 = (this.GetValueUnsafe(ptInt.X, ptInt.Y) * (1f - pctx)) + (this.GetValueUnsafe(ptPlus.X, ptInt.Y) * pctx);
            float val2 = (this.GetValueUnsafe(ptInt.X, ptPlus.Y) * (1f - pctx)) + (this.GetValueUnsafe(ptPlus.X, ptPlus.Y) * pctx);

            return (val1 * (1f - pcty)) + (val2 * pcty);
        }


        /// <summary>
        /// No bounds check: a column equal to Width reads the first cell of the next row, and an
        /// index outside the array throws.
        /// </summary>
        public float GetValueUnsafe(Point2D pt)
        {
            int idx = (pt.X) + (Size.Width * pt.Y);
            return Data[idx];
        }

        public float GetValueUnsafe(int x, int y)
        {
            int idx = (x) + (Size.Width * y);
            return Data[idx];
        }


        /// <summary>
        /// Looks at the centre first, then the four direct neighbours, then the four diagonals, and
        /// returns the first value that is not NoData, setting pointUsed to the cell it came from.
        /// Only cells strictly inside the border are considered, so cells on the first or last row
        /// or column are skipped, even the centre. When nothing qualifies, the method returns
        /// NoData and Point2D.Empty.
        /// </summary>
        public float GetNonNullValueIncludingNeighboors(Point2D pt, out Point2D pointUsed)
        {
            Point2D[] offsets =
                    {
                        new Point2D(0,0),
                        new Point2D(1,0),
                        new Point2D(-1,0),
                        new Point2D(0,1),
                        new Point2D(0,-1),
                        new Point2D(-1,-1),
                        new Point2D(-1,1),
                        new Point2D(1,-1),
                        new Point2D(1,1)
                    };
            float res = DataMatrix.NoData;
            pointUsed = Point2D.Empty;

            for (int i = 0; i < offsets.Length; i++)
            {
                Point2D pt2 = offsets[i] + pt;
                int x = pt2.X;
                int y = pt2.Y;
                if (x > 0 && x < this.Size.Width - 1 && y > 0 && y < this.Size.Height - 1)
                {
                    float dat = this.Data[pt2.X + (pt2.Y * this.Size.Width)];
                    if (!DataMatrix.IsNoData(dat))
                    {
                        res = dat;
                        pointUsed = pt2;
                        break;
                    }
                }
            }
            return res;
        }

        public bool TryGetValue(Point2D pt, out float val)
        {
            // float.MaxValue marks a failed read. An inside cell holding NoData returns true with
            // 9999, while an inside cell holding float.MaxValue returns false.
            val = float.MaxValue;
            if (IsInside(pt))
            {
                val = GetValue(pt);
            }
            if (val == float.MaxValue)
            {
                return false;
            }
            return true;
        }

        public void SetValue(Point2D pt, float val)
        {
            // No bounds check, same indexing rule as GetValueUnsafe.
            int idx = (pt.X) + (Size.Width * pt.Y);
            Data[idx] = val;
        }

        /// <summary>
        /// Copies a rectangle into a new matrix whose affine projection is shifted by the
        /// rectangle's origin, so each copied cell keeps its geographic position. A non-affine
        /// projection throws, while a null projection gives a result without one. Source cells
        /// outside the grid come back as NoData through GetValue. Metadata is not carried over.
        /// </summary>
        public DataMatrix Clip(Rectangle2D rect)
        {
            float[] data = new float[rect.Width * rect.Height];
            AffineProjection projection = Projection == null
                                              ? null
                                              : Projection is IAffineProjection
                                                    ? AffineProjection.CreateShifted(Projection as IAffineProjection,
                                                                                     rect.Location.ToPoint2DF())
                                                    : throw new Exception(
                                                        "Clip is possible with Affine Projection");
            DataMatrix dm = new DataMatrix(projection, data, rect.Size, Date, Type);

            int idx = 0;
            for (int y = 0; y < rect.Height; y++)
            {
                for (int x = 0; x < rect.Width; x++)
                {
                    int mainX = x + rect.Left;
                    int mainY = y + rect.Top;
                    dm.Data[idx++] = GetValue(new Point2D(mainX, mainY));
                }
            }
            return dm;
        }


        /// <summary>
        /// Like Clip, but when the source spans the whole globe a rectangle running past the right
        /// edge wraps to column 0. With Width 360, Left 350 and Width 20, the copied columns are
        /// 350..359 and then 0..9.
        /// </summary>
        public DataMatrix Clip2(Rectangle2D rect)
        {
            float[] data = new float[rect.Width * rect.Height];

            bool shiftX = false;
            AffineProjection projection;
            if (Projection == null)
            {
                projection = null;
            }
            else
            {
                if (Projection is IAffineProjection)
                {
                    projection = AffineProjection.CreateShifted(Projection as IAffineProjection, rect.Location.ToPoint2DF());
                    // The longitude step times the column count equal to exactly 360 is taken to
                    // mean the columns cover the whole globe. This is an exact floating-point
                    // comparison.
                    shiftX = (Projection as IAffineProjection).Coefficients[1] * Width == 360;
                }
                else
                {
                    throw new Exception("Clip is possible with Affine Projection");
                }
            }
            DataMatrix dm = new DataMatrix(projection, data, rect.Size, Date, Type);

            int idx = 0;
            int h = rect.Height;
            int w = rect.Width;
            int t = rect.Top;
            int l = rect.Left;
            bool crossTheEnd = l + w > Width;

            for (int y = 0; y < h; y++)
            {
                int mainY = y + t;
                int mainX = l;
                // Rows below the grid are filled with NoData directly. Negative source rows go
                // through the other branches, where GetValue returns NoData for them.
                if (y < 0 || mainY >= Height)
                {
                    for (int x = 0; x < w; x++)
                    {
                        dm.Data[idx++] = NoData;
                    }
                }
                else if (crossTheEnd)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // When the grid does not wrap, columns past Width are left unchanged and
                        // GetValue returns NoData for them.
                        if (shiftX && mainX >= Width)
                        {
                            mainX -= Width;
                        }
                        dm.Data[idx++] = GetValue(mainX, mainY);
                        mainX++;
                    }
                }
                else
                {
                    for (int x = 0; x < w; x++)
                    {
                        dm.Data[idx++] = GetValue(mainX++, mainY);
                    }
                }
            }
            return dm;
        }

        /// <summary>
        /// Equal when size, date, type and every cell compared with exact float equality all match.
        /// Projection and metadata are not compared, and a NaN cell never equals anything.
        /// </summary>
        public bool Equals(DataMatrix other)
        {
            if (Size != other.Size) return false;
            if (Date != other.Date) return false;
            if (Type != other.Type) return false;

            for (int i = 0; i < Size.Width * Size.Height; i++)
            {
                if (Data[i] != other.Data[i]) return false;
            }
            return true;
        }


        public bool IsMatrixOrientedTopDown
        {
            get
            {
                // Compares the latitudes of the first two rows in column 0: a grid is top-down
                // when latitude decreases as the row index grows.
                double y1 = this.PointToPos(new Point2D(0, 0)).Latitude;
                double y2 = this.PointToPos(new Point2D(0, 1)).Latitude;
                return y1 > y2;
            }
        }




        public bool IsInside(Point2D pt)
        {
            return IsInside(pt.X, pt.Y);
        }

        public bool IsInside(int x, int y)
        {
            // True only for 0 <= x < Width and 0 <= y < Height.
            if (x >= 0 && x < Size.Width && y >= 0 && y < Size.Height)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Decodes a grid written by ToBlob. In the format without a marker, the first int is a
        /// positive width, followed by height, two origin ints, the item count, and then that many
        /// floats. In version 1, the first int is -1, followed by width, height, two origin ints,
        /// float min and float max, and then one byte per cell. Values are read through pointer
        /// casts, so the byte order is that of the running machine. The method returns null for a
        /// null, short or inconsistent blob, and for any exception.
        /// </summary>
        public static unsafe DataMatrix CreateFromBlob(IMatrixProjection projection, byte[] blobManaged,
                                                       DateTime date, DataTypeAlternatives type)
        {
            DataMatrix res = null;
            try
            {
                if (blobManaged != null && blobManaged.Length >= sizeof(int))
                {
                    Size2D size = new Size2D();
                    Point2D originPx = new Point2D();
                    int numberOfItems = 0;
                    float[] newData = null;

                    fixed (byte* blob = blobManaged)
                    {
                        int* blobInt = (int*)(blob);
                        int widthOrVersionMarker = *blobInt;
                        blobInt++;

                        int version;
                        // A positive first int is the width of the marker-free format; zero or a
                        // negative value is read as minus the version number.
                        if (widthOrVersionMarker > 0)
                        {
                            version = 0;
                        }
                        else
                        {
                            version = -widthOrVersionMarker;
                        }

                        if (version == 0 && blobManaged.Length >= 5 * sizeof(int))
                        {
                            size.Width = widthOrVersionMarker;
                            size.Height = *blobInt; blobInt++;
                            originPx.X = *blobInt; blobInt++;
                            originPx.Y = *blobInt; blobInt++;
                            numberOfItems = *blobInt; blobInt++;

                            // The count must equal width times height, computed in long so large
                            // sizes cannot overflow, and must fit after the 20-byte header. A 3x2
                            // grid needs 6 floats, that is 24 bytes, for a 44-byte blob.
                            if (numberOfItems >= 0
                                && (long)numberOfItems == (long)size.Width * size.Height
                                && (long)numberOfItems * sizeof(float) <= blobManaged.Length - 5 * sizeof(int))
                            {
                                newData = new float[numberOfItems];
                                for (int i = 0; i < numberOfItems; i++)
                                {
                                    newData[i] = *(float*)(blobInt); blobInt++;
                                }
                                res = new DataMatrix(projection, newData, size, date, type);
                            }
                        }
                        else if (version == 1 && blobManaged.Length >= 7 * sizeof(int))
                        {
                            size.Width = *blobInt; blobInt++;
                            size.Height = *blobInt; blobInt++;
                            originPx.X = *blobInt; blobInt++;
                            originPx.Y = *blobInt; blobInt++;
                            float min = *(float*)(blobInt); blobInt++;
                            float max = *(float*)(blobInt); blobInt++;
                            byte* blobBytes = (byte*)blobInt;

                            // Negative sizes, or fewer remaining bytes than cells after the
                            // 28-byte header, give null.
                            if (size.Width < 0 || size.Height < 0
                                || (long)size.Width * size.Height > blobManaged.Length - 7 * sizeof(int))
                            {
                                return null;
                            }


                            numberOfItems = size.Width * size.Height;
                            newData = new float[numberOfItems];
                            for (int i = 0; i < numberOfItems; i++)
                            {
                                byte blobByte = *blobBytes; blobBytes++;
                                float valFinal;
                                // Byte 255 marks NoData. Other bytes map linearly so that 0 is min
                                // and 254 is max. With min 10 and max 20, byte 127 decodes to 10 +
                                // 10 * 127/254 = 15.
                                if (blobByte == 255)
                                {
                                    valFinal = NoData;
                                }
                                else
                                {
                                    valFinal = min + ((max - min) * (blobByte / 254f));
                                }
                                newData[i] = valFinal; blobInt++;
                            }
                            res = new DataMatrix(projection, newData, size, date, type);
                        }
                    }
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Encodes the grid in one of the two layouts that CreateFromBlob reads. Any other version
        /// number, or any exception, returns null. Both layouts write zero for the two origin ints.
        /// </summary>
        public unsafe byte[] ToBlob(int version)
        {
            int len = Size.Width * Size.Height;
            float[] myData = this.Data;
            byte[] res = null;
            try
            {
                if (version == 0)
                {
                    // Five header ints plus one float per cell: 20 + 4 * len bytes.
                    byte[] blobManaged = new byte[(4 + 1 + len) * 4];
                    fixed (byte* blob = blobManaged)
                    {
                        int* blobInt = (int*)(blob);
                        *blobInt = Size.Width; blobInt++;
                        *blobInt = Size.Height; blobInt++;
                        *blobInt = 0; blobInt++;
                        *blobInt = 0; blobInt++;
                        *blobInt = len; blobInt++;
                        for (int i = 0; i < len; i++)
                        {
                            *(float*)(blobInt) = myData[i]; blobInt++;
                        }
                    }
                    res = blobManaged;
                }
                else if (version == 1)
                {
                    // Seven header ints plus one byte per cell: len + 28 bytes.
                    byte[] blobManaged = new byte[len + 7 * 4];
                    fixed (byte* blob = blobManaged)
                    {
                        int* blobInt = (int*)(blob);
                        *blobInt = -1; blobInt++; //version
                        *blobInt = Size.Width; blobInt++;
                        *blobInt = Size.Height; blobInt++;
                        *blobInt = 0; blobInt++;
                        *blobInt = 0; blobInt++;
                        // Quantises between the min and max of the valid cells, so the byte
                        // precision is (max - min) / 254 and the decoded values only approximate
                        // the originals.
                        MinMax mm = MinMax;
                        float min = mm.Min;
                        float max = mm.Max;
                        *(float*)(blobInt) = min; blobInt++;
                        *(float*)(blobInt) = max; blobInt++;
                        byte* blobBytes = (byte*)(blobInt);
                        for (int i = 0; i < len; i++)
                        {
                            byte blobByte;
                            float val = myData[i];
                            if (IsNoData(val))
                            {
                                blobByte = 255;
                            }
                            else
                            {
                                // The scaled value is truncated by the byte cast. With min 10 and
                                // max 20, value 15 gives 127, value 20 gives 254, and value 14.99
                                // gives 126. The value 255 is never produced for a valid cell,
                                // because the largest scaled value is 254.
                                blobByte = (byte)(((val - min) / (max - min)) * 254f);
                            }
                            *blobBytes = blobByte; blobBytes++;
                        }
                    }
                    res = blobManaged;
                }
            }
            catch
            {
                res = null;
            }
            return res;
        }

        /// <summary>
        /// Minimum and maximum over the cells that are not NoData, with MinMax.Empty when none are.
        /// min starts at NoData and max at -NoData, so the first valid value goes through the else
        /// branch. A grid whose every valid value is 9999 or more leaves min at NoData and also
        /// returns Empty.
        /// </summary>
        public MinMax MinMax
        {
            get
            {
                float min = DataMatrix.NoData;
                float max = -DataMatrix.NoData;
                float[] data = this.Data;
                for (int i = 0; i < Size.Width * Size.Height; i++)
                {
                    float val = data[i];
                    if (!DataMatrix.IsNoData(val))
                    {
                        if (min > DataMatrix.NoData)
                        {
                            min = val;
                            max = val;
                        }
                        else
                        {
                            if (val < min) min = val;
                            if (val > max) max = val;
                        }
                    }
                }
                if (min == DataMatrix.NoData)
                {
                    return MinMax.Empty;
                }
                else
                {
                    return new MinMax(min, max);
                }
            }
        }

        /// <summary>
        /// Built from the centres of the first and last cells, not from the outer cell edges. The
        /// latitudes are ordered using the grid orientation, while the longitudes are taken as they
        /// come, left from column 0 and right from the last column.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                double latTop;
                double latBottom;
                LatLon latLon1 = this.PointToPos(new Point2D(0, 0));
                LatLon latLon2 = this.PointToPos(new Point2D(Size.Width - 1, Size.Height - 1));

                if (this.IsMatrixOrientedTopDown)
                {
                    latTop = latLon1.Latitude;
                    latBottom = latLon2.Latitude;
                }
                else
                {
                    latTop = latLon2.Latitude;
                    latBottom = latLon1.Latitude;
                }

                double longLeft = latLon1.Longitude;
                double longRight = latLon2.Longitude;

                return BoundingBox.CreateFromPositionsAndCheck(new LatLon(latTop, longLeft), new LatLon(latBottom, longRight));
            }
        }

        /// <summary>
        /// One hole-filling pass on a copy. Every interior cell exactly equal to NoData becomes the
        /// mean of the non-NoData values in its 3x3 window. The window is read from the unmodified
        /// source, so cells filled in this pass do not feed their neighbours. For example, a hole
        /// with neighbours 2 and 4 and six NoData neighbours becomes 3. Afterwards the right
        /// column, the bottom row and the bottom-right corner copy a value inward from the already
        /// updated copy. The top row and the left column are left unchanged.
        /// </summary>
        public DataMatrix FillHoles()
        {
            DataMatrix res = this.Clone();

            int width = this.Size.Width;
            float noData = NoData;

            float[] dataOld = this.Data;
            float[] dataNew = res.Data;

            for (int j = 1; j < this.Size.Height - 1; j++)
            {
                // offset1, offset2 and offset3 point at the start of the three-cell window in the
                // rows above, on and below row j. Each one advances by one column per iteration of
                // i.
                int offset1 = (width * (j - 1));
                int offset2 = offset1 + width;
                int offset3 = offset2 + width;
                for (int i = 1; i < width - 1; i++)
                {
                    int off1 = offset1++;
                    int off2 = offset2++;
                    int off3 = offset3++;

                    // The centre cell is NoData at this point, so only its eight neighbours can
                    // add to nb.
                    if (dataNew[i + (j * width)] == noData)
                    {
                        float val = 0;
                        int nb = 0;

                        float dat = dataOld[off1++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off1++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off1++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off2++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off2++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off2++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off3++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off3++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        dat = dataOld[off3++];
                        if (dat != noData)
                        {
                            nb++;
                            val += dat;
                        }

                        if (nb == 0)
                        {
                            val = noData;
                        }
                        else
                        {
                            val /= nb;
                        }
                        dataNew[i + (j * width)] = val;
                    }
                }
            }

            // Starts at row 1 of the last column. Each hole there copies the cell on its left in
            // the same row, which the interior pass may already have filled.
            int off = (Size.Width - 1) + width;
            for (int j = 1; j < this.Size.Height - 1; j++)
            {
                if (dataNew[off] == noData)
                {
                    dataNew[off] = dataNew[off - 1];
                }
                off += width;
            }

            // Starts at column 1 of the last row. Each hole there copies the cell above it.
            off = (Size.Height - 1) * width + 1;
            for (int i = 1; i < this.Size.Width - 1; i++)
            {
                if (dataNew[off] == noData)
                {
                    dataNew[off] = dataNew[off - width];
                }
                off++;
            }

            // The bottom-right corner copies its up-left diagonal neighbour, which is an interior
            // cell already handled by the first pass.
            off = (Size.Height - 1) * width + width - 1;
            if (dataNew[off] == noData)
            {
                dataNew[off] = dataNew[off - width - 1];
            }

            return res;
        }

        /// <summary>
        /// Each pass can close holes one more cell inward. Zero passes return this same instance
        /// rather than a copy.
        /// </summary>
        public DataMatrix FillHoles(int numberOfPasses)
        {
            DataMatrix dm = this;
            for (int i = 0; i < numberOfPasses; i++)
            {
                dm = dm.FillHoles();
            }
            return dm;
        }

        /// <summary>
        /// Returns a copy in which every value below minValue or above maxValue becomes NoData. NaN
        /// fails both comparisons, so NaN cells are kept.
        /// </summary>
        public DataMatrix FillNoData(float minValue, float maxValue)
        {
            DataMatrix dm = this.Clone();
            float[] data = dm.Data;
            int width = this.Size.Width;

            for (int j = 0; j < this.Size.Height; j++)
            {
                int offset = width * j;
                for (int i = 0; i < width; i++)
                {
                    float f = data[offset];
                    if (f < minValue || f > maxValue)
                    {
                        data[offset] = NoData;
                    }
                    offset++;
                }
            }
            return dm;
        }


        /// <summary>
        /// Fills this grid in place: each cell within NoData tolerance takes the value of the same
        /// cell in the other grid. A size mismatch throws before anything is changed.
        /// </summary>
        public void FillNoData(DataMatrix other)
        {
            if (other.Size != this.Size) throw new Exception("Matrices don't have same size");

            float[] dataThis = this.Data;
            float[] dataOther = other.Data;

            int width = this.Size.Width;
            int height = this.Size.Height;

            for (int j = 0; j < height; j++)
            {
                int offset = width * j;
                for (int i = 0; i < width; i++)
                {
                    if (DataMatrix.IsNoData(dataThis[offset]))
                    {
                        dataThis[offset] = dataOther[offset];
                    }
                    offset++;
                }
            }

        }

        /// <summary>
        /// Collects the values of the (2*windowSize+1)^2 window around pt, excluding the centre and
        /// cells exactly equal to NoData. Rows outside the grid are skipped. On a globe-wrapping
        /// grid, columns wrap by one width; otherwise out-of-range columns are skipped. With
        /// windowSize 1 at x = 0 on a wrapping grid of width 360, column 359 is included.
        /// </summary>
        public List<float> GetNeighboors(Point2D pt, int windowSize)
        {
            List<float> res = new List<float>((windowSize + 1) * (windowSize + 1));

            int width = this.Size.Width;
            int height = this.Size.Height;
            float[] data = this.Data;
            float noData = DataMatrix.NoData;

            int startJ = pt.Y - windowSize;
            int endJ = pt.Y + windowSize;
            int startI = pt.X - windowSize;
            int endI = pt.X + windowSize;
            for (int j = startJ; j <= endJ; j++)
            {
                int offset = j * width;
                for (int i = startI; i <= endI; i++)
                {
                    if (i != pt.X || j != pt.Y)
                    {
                        int i2 = i;

                        if (!IsFullWorldInLongitude)
                        {
                            if (i2 < 0) continue;
                            if (i2 >= width) continue;
                        }
                        else
                        {
                            if (i2 < 0) i2 += width;
                            if (i2 >= width) i2 -= width;
                        }
                        if (j >= 0 && j < height)
                        {
                            float f = data[i2 + offset];
                            if (f != noData)
                            {
                                res.Add(f);
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Mean absolute difference between the cell and its valid 8-neighbourhood from
        /// GetNeighboors. For a centre of 10 with neighbours 8, 12 and 11, the result is (2 + 2 +
        /// 1) / 3 = 1.67. A NoData centre, or no valid neighbour, gives 0. An index outside Data
        /// throws inside the try, is logged, and also gives 0.
        /// </summary>
        public float GetGradient(Point2D pt)
        {
            float val = 0f;
            try
            {
                float ptval = this.Data[pt.X + (this.Size.Width * pt.Y)];
                if (!DataMatrix.IsNoData(ptval))
                {
                    List<float> neighs = this.GetNeighboors(pt, 1);
                    int cnt = 0;
                    foreach (float vneigh in neighs)
                    {
                        if (!DataMatrix.IsNoData(vneigh))
                        {
                            float diff = ptval - vneigh;
                            val += System.Math.Abs(diff);
                            cnt++;
                        }
                    }
                    if (cnt > 0)
                    {
                        val /= cnt;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                val = 0;
            }

            return val;
        }

        /// <summary>
        /// Largest absolute difference between the cell and its four direct neighbours. A NoData
        /// centre gives 0, and neighbours outside the grid read NoData and are skipped.
        /// </summary>
        public float GetGradientMax_ChatGPT(Point2D pt)
        {
            float val = GetValue(pt);
            if (IsNoData(val))
            {
                return 0;
            }

            var neighbors = new List<Point2D>
            {
                new Point2D(pt.X - 1, pt.Y),
                new Point2D(pt.X + 1, pt.Y),
                new Point2D(pt.X, pt.Y - 1),
                new Point2D(pt.X, pt.Y + 1)
            };

            float maxGradient = 0;
            foreach (var neighbor in neighbors)
            {
                float neighborVal = GetValue(neighbor);
                if (!IsNoData(neighborVal))
                {
                    float gradient = Math.Abs(val - neighborVal);
                    if (gradient > maxGradient)
                    {
                        maxGradient = gradient;
                    }
                }
            }

            return maxGradient;
        }


        /// <summary>
        /// Each gradient is read from this unchanged grid and written into the clone, so new values
        /// never affect the gradients computed after them.
        /// </summary>
        public DataMatrix CreateGradientMap()
        {
            DataMatrix dm = this.Clone();
            int w = Size.Width;
            int h = Size.Height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    float f = GetGradient(new Point2D(i, j));
                    dm.SetValue(new Point2D(i, j), f);
                }
            }
            return dm;
        }




        /// <summary>
        /// Backward difference in x against the left cell and forward difference in y against the
        /// cell below, each halved. For v = 10 with 6 on the left and 14 below, the result is (2,
        /// 2). Any component whose neighbour is NoData, or lies outside the grid, becomes 0, and a
        /// NoData centre gives (0, 0).
        /// </summary>
        public (float gradientX, float gradientY) CalculateGradient(Point2D pt)
        {
            int x = pt.X;
            int y = pt.Y;

            float v = GetValue(x, y);
            if (v == DataMatrix.NoData)
            {
                return (0, 0);
            }
            float vm1 = GetValue(x - 1, y);
            float vp1 = GetValue(x, y + 1);

            float gradientX = (v - vm1) / 2;
            if (vm1 == DataMatrix.NoData)
            {
                gradientX = 0;
            }

            float gradientY = (vp1 - v) / 2;
            if (vp1 == DataMatrix.NoData)
            {
                gradientY = 0;
            }

            return (gradientX, gradientY);
        }

        public float CalculateSlope(Point2D pt)
        {
            (float gradientX, float gradientY) = CalculateGradient(pt);
            // Length of the gradient vector: for (2, 2) this is sqrt(8), about 2.83.
            return (float)Math.Sqrt(Math.Pow(gradientX, 2) + Math.Pow(gradientY, 2));
        }





        /// <summary>
        /// Treats each cell value as a direction in degrees and steps one cell at a time from the
        /// seed along it, collecting the points. The cell's value is read at the rounded position.
        /// A value of 0 moves toward row 0 and 90 moves toward higher x. The walk stops after
        /// nbMaxPoints points, on leaving the region strictly inside the grid edges, or on a NoData
        /// cell; in that last case the point has already been added to the list.
        /// </summary>
        public List<Point2DF> FollowRay(Point2DF seed, int nbMaxPoints)
        {
            List<Point2DF> res = new List<Point2DF>();
            Point2DF curPt = seed;
            int cnt = 0;

            while ((curPt.X > 0 && curPt.X < Size.Width && curPt.Y > 0 && curPt.Y < Size.Height && cnt < nbMaxPoints))
            {
                res.Add(curPt);

                Point2D curPt_int = curPt.ToPoint2DRound();
                float val = GetValue(curPt_int);
                if (IsNoData(val))
                {
                    break;
                }

                double alphaDeg = 90.0 - val; // Convert to standard math angle
                double alphaRad = alphaDeg * Math.PI / 180.0; // Convert to radians



                double dx = Math.Cos(alphaRad);
                // dy is negated so that the angle's upward component moves toward smaller row
                // indices.
                double dy = -Math.Sin(alphaRad);

                curPt.X += (float)dx;
                curPt.Y += (float)dy;
            }

            return res;
        }

        public double PixelMeterSize
        {
            get
            {
                // Takes the latitude difference between the grid centre and the point one row
                // below, multiplied by 111120. The sign follows the orientation and is positive
                // for top-down grids.
                Point2DF mid = new Point2DF(Size.Width / 2f, Size.Height / 2f);
                LatLon pos1 = Projection.PointToPos(mid);
                LatLon pos2 = Projection.PointToPos(new Point2DF(mid.X, mid.Y + 1));
                double res = (pos1.Latitude - pos2.Latitude) * 111120;
                return res;
            }
        }

        public double PixelDegreeSize
        {
            get
            {
                // Averages the latitude and longitude steps measured from the centre to the point
                // one cell down and right. A top-down 0.25 degree grid gives (0.25 + 0.25) / 2 =
                // 0.25.
                Point2DF mid = new Point2DF(Size.Width / 2f, Size.Height / 2f);
                LatLon pos1 = Projection.PointToPos(mid);
                LatLon pos2 = Projection.PointToPos(new Point2DF(mid.X + 1, mid.Y + 1));
                double dLat = pos1.Latitude - pos2.Latitude;
                double dLon = pos2.Longitude - pos1.Longitude;
                return (dLat + dLon) / 2;
            }
        }

        /// <summary>
        /// Array indices of the window around pt, clipped to the grid and listed row by row, centre
        /// included and without column wrapping. With Width 10, pt (0, 0) and mask 1, the indices
        /// are 0, 1, 10 and 11. A row whose clipped range is empty adds nothing.
        /// </summary>
        public List<int> GetNeighboorIndices(Point2D pt, int maskSize)
        {
            List<int> res = new List<int>();
            for (int j = pt.Y - maskSize; j <= pt.Y + maskSize; j++)
            {
                if (j >= 0 && j < Size.Height)
                {
                    int i1 = Math.Max(0, pt.X - maskSize);
                    int i2 = Math.Min(Size.Width - 1, pt.X + maskSize);
                    int i3 = i2 - i1 + 1;
                    int idx = (Size.Width * j) + i1;
                    for (int i = 0; i < i3; i++)
                    {
                        res.Add(idx++);
                    }
                }
            }

            return res;
        }


        /// <summary>
        /// Mean of all cells not exactly equal to NoData, or NoData when there are none.
        /// </summary>
        public float MediumValue
        {
            get
            {
                float[] data = this.Data;
                float res = 0;
                int nb = 0;
                foreach (float val in data)
                {
                    if (val != DataMatrix.NoData)
                    {
                        res += val;
                        nb++;
                    }
                }
                if (nb == 0)
                {
                    res = DataMatrix.NoData;
                }
                else
                {
                    res = res / nb;
                }
                return res;
            }
        }



        public float GetMediumValue(Point2D pt, int maskSize)
        {
            float res;
            // A mask of 0 reads just the cell itself, which returns NoData outside the grid. A
            // larger mask averages the valid cells of the clipped window.
            if (maskSize == 0)
            {
                res = GetValue(pt);
            }
            else
            {
                List<int> neighs = GetNeighboorIndices(pt, maskSize);
                int nb = 0;
                float val = 0;
                foreach (int idx in neighs)
                {
                    float valTmp = Data[idx];
                    if (!DataMatrix.IsNoData(valTmp))
                    {
                        val += valTmp;
                        nb++;
                    }
                }
                if (nb > 0)
                {
                    res = val / nb;
                }
                else
                {
                    res = DataMatrix.NoData;
                }
            }
            return res;
        }

        /// <summary>
        /// Sorts the valid values of the window in ascending order and returns the one at position
        /// round((count - 1) * maxCoef). With 5 values and maxCoef 0.5, this is index 2, the
        /// median. Arguments outside 0..100 throw, and a window with no valid cell gives NoData.
        /// </summary>
        public float GetMediumMaxValue(Point2D pt, int maskSize, float maxCoef)
        {
            if (maxCoef < 0 || maxCoef > 100) throw new Exception();

            float res = DataMatrix.NoData;
            List<int> neighs = GetNeighboorIndices(pt, maskSize);
            float val = DataMatrix.NoData;
            List<float> vals = new List<float>();
            foreach (int idx in neighs)
            {
                float valTmp = Data[idx];
                if (!DataMatrix.IsNoData(valTmp))
                {
                    vals.Add(valTmp);
                }
            }

            if (vals.Count > 0)
            {
                vals = vals.OrderBy((x) => (x)).ToList();
                int idx = (int)(Math.Round((vals.Count - 1) * maxCoef));
                res = vals[idx];
            }
            else
            {
                res = DataMatrix.NoData;
            }

            return res;
        }




        /// <summary>
        /// Averages angles in degrees by moving each later value by 360 so that it lies within 180
        /// of the first valid value. For 350 and 10, 10 becomes 370 and the mean is 360, so the
        /// result is not brought back into 0..360. No valid cell gives NoData.
        /// </summary>
        public float GetMediumValueDirection(Point2D pt, int maskSize)
        {
            float res = DataMatrix.NoData;
            List<int> neighs = GetNeighboorIndices(pt, maskSize);
            {
                int nb = 0;
                float val = 0;
                float firstNoNull = 0;
                foreach (int idx in neighs)
                {
                    float valTmp = Data[idx];
                    if (!DataMatrix.IsNoData(valTmp))
                    {
                        if (nb == 0)
                        {
                            firstNoNull = valTmp;
                        }
                        else
                        {
                            if (valTmp - firstNoNull > 180)
                            {
                                valTmp -= 360;
                            }
                            if (valTmp - firstNoNull < -180)
                            {
                                valTmp += 360;
                            }
                        }

                        val += valTmp;
                        nb++;
                    }
                }
                if (nb > 0)
                {
                    res = val / nb;
                }
            }
            return res;
        }



        /// <summary>
        /// Reverses the row order into a new array and replaces Data with it. The projection is
        /// left unchanged, so the cell positions no longer match their values until the caller
        /// adjusts it, as ReverseY does.
        /// </summary>
        public void MakeDataUpsideDown()
        {
            float[] newData = new float[this.Data.Length];
            for (int j1 = 0; j1 < this.Size.Height; j1++)
            {
                int j2 = (this.Size.Height - 1) - j1;
                int off1 = j1 * this.Size.Width;
                int off2 = j2 * this.Size.Width;
                for (int i = 0; i < this.Size.Width; i++)
                {
                    newData[off1++] = this.Data[off2++];
                }
            }
            this.Data = newData;
        }

        /// <summary>
        /// Returns a copy with the rows reversed and a projection that keeps each value at its
        /// original latitude. The new origin latitude is the old last row's latitude, and
        /// coefficient 5 is negated. The copy shares metadata with this matrix.
        /// </summary>
        public DataMatrix ReverseY()
        {
            DataMatrix dm = this.Clone();
            dm.MakeDataUpsideDown();

            double lat = PointToPos(new Point2D(0, Height - 1)).Latitude;

            // Requires the projection to expose at least six coefficients. The new projection
            // copies the others unchanged.
            double[] oldCoeffs = Projection.Coefficients;

            AffineProjection newProjection = new AffineProjection(new double[] { oldCoeffs[0], oldCoeffs[1], oldCoeffs[2], lat, oldCoeffs[4], -oldCoeffs[5] });
            dm.Projection = newProjection;

            return dm;
        }

        /// <summary>
        /// Turns a compass bearing in degrees into a unit step in grid coordinates. On a top-down
        /// grid, bearing 0 becomes (0, -1), pointing toward row 0. The y part is scaled by the
        /// cosine of the grid centre's latitude and the vector is normalised again. For bearing 45
        /// at latitude 60 on a top-down grid: (0.707, -0.354) normalises to about (0.894, -0.447).
        /// </summary>
        public Point2DF GeoToGridDirection(double geoDirectionDegree)
        {
            double alpha = geoDirectionDegree * Math.PI / 180.0;

            //from geo to geometric
            double alpha2 = 90 * Math.PI / 180.0 - alpha;

            float dx = (float)(Math.Cos(alpha2));
            float dy = (float)(Math.Sin(alpha2));

            if (IsMatrixOrientedTopDown)
            {
                dy = -dy;
            }

            //https://math.stackexchange.com/questions/3685635/approximating-the-correct-angle-on-latitude-longitude-grid-given-a-different-ang

            double lat = BoundingBox.Center.Latitude * Math.PI / 180f;
            dy *= (float)Math.Cos(lat);

            double n = Math.Sqrt(dx * dx + dy * dy);
            dx = dx / (float)n;
            dy = dy / (float)n;
            return new Point2DF(dx, dy);
        }


        public string GenerateUniqueFileName()
        {
            return Type.Name + "-" + Date.ToString("yyyyddMM-HHmm");
        }

        /// <summary>
        /// Counts each distinct exact value, NoData included, and lists them in ascending order as
        /// one value, tab, count line per value.
        /// </summary>
        public string PrintHistogram()
        {
            Dictionary<double, int> stats = new Dictionary<double, int>();

            int len = Data.Length;
            for (int i = 0; i < len; i++)
            {
                double val = Data[i];
                if (!stats.TryGetValue(val, out int nb))
                {
                    stats[val] = 1;
                }
                else
                {
                    stats[val] = stats[val] + 1;
                }
            }

            string res = "";
            foreach (double key in stats.Keys.OrderBy(v => v).ToList())
            {
                res += string.Format("{0:00.00}\t{1}\n", key, stats[key]);
            }
            return res;
        }

        /// <summary>
        /// Draws the grid as text with one character per cell and one line per row. NoData prints
        /// '#'. Other values print the digit floor(10 * (val - min) / (max - min)), '+' from max
        /// upward, and '-' below. The int cast truncates toward zero, so values up to one tenth of
        /// the range below min still print '0'. With min 0 and max 10, 3.7 prints '3' and 10 prints
        /// '+'.
        /// </summary>
        public string DebugTrace(float min, float max)
        {
            string res = "";
            Size2D size = this.Size;
            for (int y = 0; y < size.Height; y++)
            {
                for (int x = 0; x < size.Width; x++)
                {
                    char res2;
                    float val = this.GetValue(new Point2D(x, y));
                    if (IsNoData(val))
                    {
                        res2 = '#';
                    }
                    else
                    {
                        int variation = (int)(10 * (val - min) / (max - min));
                        if (variation < 0)
                        {
                            res2 = '-';
                        }
                        else if (variation > 9)
                        {
                            res2 = '+';
                        }
                        else
                        {
                            res2 = variation.ToString()[0];
                        }
                    }
                    res += res2;
                }
                res += Environment.NewLine;
            }
            return res;
        }


        /// <summary>
        /// Flips the grid in place: the rows are swapped pairwise and the projection is rebuilt so
        /// that each value keeps its latitude. With an odd height, the middle row stays where it
        /// is.
        /// </summary>
        public void FlipVertical()
        {
            AffineProjection p = new AffineProjection(Projection.Coefficients);


            // Read through the current projection, so it must be computed before the new
            // projection is assigned below.
            double lastRowLatitude = this.PointToPos(new Point2D(0, Height - 1)).Latitude;
            p.Coefficients[3] = lastRowLatitude;
            p.Coefficients[5] = -p.Coefficients[5];
            Projection = p;

            int w = Size.Width;
            int h = Size.Height;

            for (int yy = 0; yy < h / 2; yy++)
            {
                int yy2 = (h - 1) - yy;
                for (int i = 0; i < w; i++)
                {
                    float o1 = Data[i + (yy * w)];
                    Data[i + (yy * w)] = Data[i + (yy2 * w)];
                    Data[i + (yy2 * w)] = o1;
                }
            }
        }




        /// <summary>
        /// Resamples onto a new grid over destBB by converting each destination cell to a position
        /// and interpolating the source bilinearly at that position. Destination cells that fall
        /// outside the source get NoData. The result shares this matrix's metadata dictionary.
        /// </summary>
        public DataMatrix Reproject(BoundingBox destBB, Size2D destSize)
        {
            DataMatrix res = DataMatrix.CreateEmptyFromSizeAndBoundingBox(destBB, destSize, Type, Date);
            res.Metadata = Metadata;

            int destWidth = res.Size.Width;
            int destHeight = res.Size.Height;
            for (int y = 0; y < destHeight; y++)
            {
                for (int x = 0; x < destWidth; x++)
                {
                    LatLon pos = res.PointToPos(new Point2D(x, y));
                    Point2DF pt = this.PosToPointF(pos);
                    float val = this.GetValueInterpolated(pt);
                    res.SetValue(new Point2D(x, y), val);
                }
            }

            return res;
        }

        /// <summary>
        /// Adds shift in place to every value below threshold. NoData cells are shifted as well
        /// when the threshold is above 9999.
        /// </summary>
        public void ShiftValuesUnderValue(float threshold, float shift)
        {
            if (shift != 0)
            {
                var dat = Data;
                int len = dat.Length;
                for (int i = 0; i < len; i++)
                {
                    float val = dat[i];
                    if (val < threshold)
                    {
                        dat[i] = val + shift;
                    }
                }
            }
        }

        /// <summary>
        /// Converts raw values in place: cells that match the source's missing-value marker become
        /// NoData, and every other cell becomes value * scaleFactor + addOffset. With scale 0.1 and
        /// offset 273.15, a raw 100 becomes 283.15. Calling it twice scales the values twice.
        /// </summary>
        public void ApplyOffsetsAndNoData(float noDataValue, float addOffset, float scaleFactor)
        {
            int len = Data.Length;
            var data = Data;
            float noData = NoData;

            // A NaN marker needs its own test, because an equality comparison with NaN is always
            // false.
            if (double.IsNaN(noDataValue))
            {
                for (int i = 0; i < len; i++)
                {
                    if (double.IsNaN(data[i]))
                    {
                        data[i] = noData;
                    }
                    else
                    {
                        data[i] = (data[i] * scaleFactor) + addOffset;
                    }
                }
            }
            else
            {
                for (int i = 0; i < len; i++)
                {
                    if (data[i] == noDataValue)
                    {
                        data[i] = noData;
                    }
                    else
                    {
                        data[i] = (data[i] * scaleFactor) + addOffset;
                    }
                }
            }
        }


        /// <summary>
        /// Finds groups of connected high-gradient cells. A group starts at any unvisited cell
        /// whose GetGradient exceeds deltaValue, then grows breadth-first through its 8 neighbours
        /// that stay inside the grid and exceed 0.8 * deltaValue, a lower threshold for growing
        /// than for starting. The visited set is shared between groups, so each cell joins at most
        /// one group. Each group is then reordered into a path by repeatedly taking the nearest
        /// remaining point.
        /// </summary>
        public List<List<Point2DF>> FindFronts(float deltaValue)
        {

            List<List<Point2DF>> res = new List<List<Point2DF>>();
            HashSet<(int, int)> visited = new HashSet<(int, int)>();

            for (int y = 0; y < Size.Height; y++)
            {
                for (int x = 0; x < Size.Width; x++)
                {
                    Point2D curPt = new Point2D(x, y);
                    if (!visited.Contains((x, y)) && GetGradient(curPt) > deltaValue)
                    {
                        List<Point2DF> line = new List<Point2DF>();
                        Queue<Point2D> pile = new Queue<Point2D>();
                        pile.Enqueue(curPt);

                        while (pile.Count > 0)
                        {
                            Point2D curref = pile.Dequeue();
                            if (!visited.Contains((curref.X, curref.Y)))
                            {
                                // Marking happens when a cell is dequeued, so the same cell can be
                                // queued several times; the check above makes later copies no-ops.
                                visited.Add((curref.X, curref.Y));
                                line.Add(new Point2DF(curref.X, curref.Y));
                                List<Point2D> neighs = new List<Point2D>();
                                neighs.Add(new Point2D(curref.X - 1, curref.Y + 1));
                                neighs.Add(new Point2D(curref.X, curref.Y + 1));
                                neighs.Add(new Point2D(curref.X + 1, curref.Y + 1));
                                neighs.Add(new Point2D(curref.X + 1, curref.Y));
                                neighs.Add(new Point2D(curref.X + 1, curref.Y - 1));
                                neighs.Add(new Point2D(curref.X, curref.Y - 1));
                                neighs.Add(new Point2D(curref.X - 1, curref.Y - 1));
                                neighs.Add(new Point2D(curref.X - 1, curref.Y));
                                foreach (Point2D neigh in neighs)
                                {
                                    if (!visited.Contains((neigh.X, neigh.Y)) && new Rectangle2D(0, 0, Width, Height).Contains(neigh) && GetGradient(neigh) > deltaValue * 0.8f)
                                    {
                                        pile.Enqueue(neigh);
                                    }
                                }
                            }
                        }

                        line = OrderPointsForPolyline_ChartGPT(line);
                        res.Add(line);
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// Front finder based on slope. A cell with CalculateSlope above deltaValue starts a trace.
        /// The trace follows single-cell polylines whose cells exceed deltaValue * percentage, for
        /// example 0.8 * deltaValue, and branch points found along the way become further starting
        /// cells. The polylines from one start are joined by Polyline2D.Stitch, and those with at
        /// least two points are kept. The visited set is shared across starts and traces.
        /// </summary>
        public List<Polyline2D> FindFronts2(float deltaValue, float percentage)
        {
            List<Polyline2D> res = new List<Polyline2D>();
            Point2DSet visited = new Point2DSet();

            for (int y = 0; y < this.Size.Height; y++)
            {
                for (int x = 0; x < Size.Width; x++)
                {
                    Point2D curPt = new Point2D(x, y);
                    if (!visited.Contains(curPt))
                    {
                        float slope = this.CalculateSlope(curPt);
                        if (slope > deltaValue)
                        {
                            Point2DSet toFollow = new Point2DSet();
                            toFollow.Add(curPt);
                            List<Polyline2D> lines = new List<Polyline2D>();
                            while (toFollow.Count() > 0)
                            {
                                // Takes any remaining seed; the order depends on the set's Points
                                // collection.
                                Point2D pt = toFollow.Points.First();
                                toFollow.Points.Remove(pt);
                                if (!visited.Contains(pt))
                                {
                                    (var newline, var newtodo) = FollowSeedSinglePolyline(this, pt, visited, deltaValue * percentage);

                                    toFollow.Add(newtodo);

                                    lines.Add(newline);
                                }
                            }

                            foreach (var poly in Polyline2D.Stitch(lines))
                            {
                                if (poly.Count >= 2)
                                {
                                    res.Add(poly);
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Walks from seed one cell at a time, adding each cell to the line and to the shared
        /// visited set. The candidates are in-grid, unvisited 8-neighbours with slope above
        /// threshold. The walk ends when there is none; otherwise it moves to the first candidate
        /// in the list order: down, right, up, left, then the diagonals. When several candidates
        /// exist, the rest are kept as new seeds. The method returns the line plus the seeds that
        /// were still unvisited when it ended.
        /// </summary>
        static (Polyline2D, Point2DSet) FollowSeedSinglePolyline(DataMatrix matrix, Point2D seed, Point2DSet visited, float threshold)
        {
            System.Console.WriteLine("NEW");
            Polyline2D res = new Polyline2D();
            Point2DSet newSeeds = new Point2DSet();
            bool end = false;
            Point2D cur = seed;
            float currentPointGradient = matrix.CalculateSlope(cur);

            Rectangle2D matrixrect = new Rectangle2D(0, 0, matrix.Width, matrix.Height);
            while (!end)
            {
                System.Console.WriteLine(string.Format("({0},{1})", cur.X, cur.Y));

                res.Add(cur);
                visited.Add(cur);

                List<Point2D> neighs = new List<Point2D>() { new Point2D(cur.X, cur.Y + 1), new Point2D(cur.X + 1, cur.Y), new Point2D(cur.X, cur.Y - 1), new Point2D(cur.X - 1, cur.Y), new Point2D(cur.X - 1, cur.Y + 1), new Point2D(cur.X + 1, cur.Y + 1), new Point2D(cur.X + 1, cur.Y - 1), new Point2D(cur.X - 1, cur.Y - 1) }.Where(pt => matrixrect.Contains(pt)).ToList();

                List<Point2D> canBeNext = new List<Point2D>();
                foreach (Point2D pt in neighs)
                {
                    if (!visited.Contains(pt))
                    {
                        float ptGradient = matrix.CalculateSlope(pt);
                        if (ptGradient > threshold)
                        {
                            canBeNext.Add(pt);
                        }
                    }
                }

                if (canBeNext.Count() == 0)
                {
                    end = true;
                }
                else if (canBeNext.Count == 1)
                {
                    cur = canBeNext[0];
                    currentPointGradient = matrix.CalculateSlope(cur);
                }
                else
                {
                    cur = canBeNext[0];
                    currentPointGradient = matrix.CalculateSlope(cur);
                    // The sort only decides the order of the seeds. The chosen cell has a
                    // difference of 0 and OrderBy is stable, so it stays at index 0 and the loop
                    // from 1 adds every other candidate.
                    canBeNext = canBeNext.OrderBy((pt) => (Math.Abs(currentPointGradient - matrix.CalculateSlope(pt)))).ToList();
                    for (int i = 1; i < canBeNext.Count; i++)
                    {
                        newSeeds.Add(canBeNext[i]);
                    }
                }

            }

            Point2DSet newToDo = new Point2DSet();
            foreach (Point2D newSeed in newSeeds.Points)
            {
                if (!visited.Contains(newSeed))
                {
                    newToDo.Add(newSeed);
                }
            }
            return (res, newToDo);

        }

        /// <summary>
        /// Orders points into a path by starting at the first point and repeatedly moving to the
        /// nearest remaining one. It removes points from the list it is given, so the caller's list
        /// ends up empty. Each step sorts all remaining points, which is quadratic or worse in
        /// their number.
        /// </summary>
        private static List<Point2DF> OrderPointsForPolyline_ChartGPT(List<Point2DF> points)
        {
            if (points.Count <= 1)
                return points;

            List<Point2DF> orderedPoints = new List<Point2DF>();
            var currentPoint = points[0];
            orderedPoints.Add(currentPoint);
            points.RemoveAt(0);

            while (points.Count > 0)
            {
                var nextPoint = points.OrderBy(p => Distance_ChatGPT(currentPoint, p)).First();
                orderedPoints.Add(nextPoint);
                points.Remove(nextPoint);
                currentPoint = nextPoint;
            }

            return orderedPoints;
        }

        private static List<Point2DF> ReconstructPolyline(List<Point2DF> points)
        {
            Dictionary<Point2DF, List<Point2DF>> graph = new Dictionary<Point2DF, List<Point2DF>>();
            foreach (var point in points)
            {
                graph[point] = new List<Point2DF>();
                List<System.Drawing.Point> neighbors = new() { new System.Drawing.Point { X = 1, Y = 0 }, new System.Drawing.Point { X = -1, Y = 0 }, new System.Drawing.Point { X = 0, Y = 1 }, new System.Drawing.Point { X = 0, Y = -1 } };
                foreach (System.Drawing.Point direction in neighbors)
                {
                    Point2DF neighbor = new Point2DF(point.X + direction.X, point.Y + direction.Y);
                    if (points.Contains(neighbor))
                    {
                        graph[point].Add(neighbor);
                    }
                }
            }

            // Trouver un point avec un seul voisin (pour démarrer)
            Point2DF start = graph.First(kv => kv.Value.Count == 1).Key;

            List<Point2DF> orderedPoints = new List<Point2DF>();
            HashSet<Point2DF> visited = new HashSet<Point2DF>();
            Point2DF current = start;

            while (true)
            {
                orderedPoints.Add(current);
                visited.Add(current);

                Point2DF next = graph[current].FirstOrDefault(n => !visited.Contains(n));
                if (next == Point2D.Empty && !graph[current].Contains(Point2DF.Empty))
                {
                    break; // Fin de la polyline
                }
                current = next;
            }

            return orderedPoints;
        }

        /// <summary>
        /// Straight-line distance between two points in grid units.
        /// </summary>
        private static float Distance_ChatGPT(Point2DF p1, Point2DF p2) => (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));


        /// <summary>
        /// Downsamples by keeping the top-left cell of each n x n block, without averaging. The new
        /// size uses integer division, so 10x7 with n 3 becomes 3x2 and cell (1, 1) comes from
        /// source (3, 3). The result has no projection, so position methods cannot be used on it,
        /// and it shares this matrix's metadata dictionary. An n of 0 throws a division by zero.
        /// </summary>
        public DataMatrix Resample(int n)
        {

            int newWidth = this.Size.Width / n;
            int newHeight = this.Size.Height / n;
            float[] data = new float[newWidth * newHeight];
            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    data[x + y * newWidth] = this.Data[x * n + y * n * Size.Width];
                }
            }
            var newSize = new Size2D(newWidth, newHeight);
            var res = new DataMatrix(null, data, newSize, Date, Type, Metadata);
            return res;
        }



        public void DiagnosticStats(Action<string> output)
        {
            // Writes a summary and, when LatLon.LabenneOcean maps to a cell, samples the grid
            // column that contains it.
            output.Invoke(string.Format("  Matrice: {0} {1}", Type?.Name, Date));
            output.Invoke(string.Format("    {0}x{1}  NoDataPercent={2}  Min={3} Max={4}", Width, Height, NoDataPercentage, MinMax.Min, MinMax.Max));

            if (PosToPointChecked(LatLon.LabenneOcean, out Point2D ptLabenne))
            {
                int xl = ptLabenne.X;
                string errorlabennestring = "";
                int step = 20;
                if (Data != null)
                {
                    errorlabennestring = string.Format("[Values on Labenne column - step {2}, x={1}] ", Data[xl], xl, step);
                    // Prints up to 10 values from the column, every 20 rows, stopping before the
                    // row count is reached.
                    for (int i = 0; i < 10 && i * step < Size.Height; i++)
                    {
                        errorlabennestring += string.Format("{0:0.##} ", Data[xl + (i * step * Size.Width)]);
                    }
                }
                output.Invoke(errorlabennestring);

                string errorlabennestring2 = "[Values on Labenne column, step";
                if (Data != null)
                {
                    // Then samples the same column at a step of one tenth of the height, at least
                    // 1. A height of 161 gives step 16 and rows 0, 16, ..., 160.
                    step = Size.Height / 10;
                    if (step == 0) step = 1;
                    errorlabennestring2 = string.Format("[x+Values on Labenne column - step {2}, x={1}] ", Data[xl], xl, step);

                    for (int i = 0; i < Size.Height; i += step)
                    {
                        int n = i * Size.Width + xl;
                        errorlabennestring2 += string.Format("{0:0.##} ", Data[n]);
                    }
                }
                output.Invoke(errorlabennestring2);

                // PosToPointChecked already succeeded for this position above, so this throwing
                // overload returns the same cell. The second position goes through unchecked
                // PosToPoint, and GetValue returns NoData if it falls outside.
                Point2D ptLabenneUnchecked = PosToPointChecked(LatLon.LabenneOcean);
                float valLabenneUnchecked = GetValue(ptLabenneUnchecked);

                Point2D pt2LabenneUnchecked = PosToPoint(LatLon.LabenneOceanLarge);
                float val2LabenneUnchecked = GetValue(pt2LabenneUnchecked);

                output.Invoke(string.Format("  Labenne Large: x={0}, y={1} => {2}", ptLabenneUnchecked.X, ptLabenneUnchecked.Y, valLabenneUnchecked));
                output.Invoke(string.Format("  Labenne      : x={0}, y={1} => {2}", pt2LabenneUnchecked.X, pt2LabenneUnchecked.Y, val2LabenneUnchecked));
            }
        }

        /// <summary>
        /// Returns the largest absolute difference between matching cells of two grids that have
        /// the same projection coefficients (within 1e-6) and the same size. Cells that are NoData
        /// in both grids are ignored. float.MaxValue signals a structural mismatch. NoData signals
        /// a null other, or a cell that is missing in only one of the grids. For cell differences
        /// of 0.1 and 0.5, the result is 0.5.
        /// </summary>
        public float Compare(DataMatrix other)
        {
            if (other == null)
            {
                return DataMatrix.NoData;
            }
            if (this.Projection == null || other.Projection == null)
            {
                return float.MaxValue;
            }
            double[] k1 = other.Projection.Coefficients;
            double[] k2 = this.Projection.Coefficients;
            if (k1 == null || k2 == null)
            {
                return float.MaxValue;
            }
            // Both projections must expose at least six coefficients for this loop.
            for (int i = 0; i < 6; i++)
            {
                if (Math.Abs(k1[i] - k2[i]) > 0.000001)
                {
                    return float.MaxValue;
                }
            }
            if (Size != other.Size)
            {
                return float.MaxValue;
            }
            if (this.Data == null || other.Data == null)
            {
                return float.MaxValue;
            }
            int num = this.Data.Length;
            if (other.Data.Length != num)
            {
                return float.MaxValue;
            }
            float res = 0;
            for (int j = 0; j < num; j++)
            {
                float val1 = this.Data[j];
                float val2 = other.Data[j];
                bool noData1 = DataMatrix.IsNoData(val1);
                bool noData2 = DataMatrix.IsNoData(val2);
                if (noData1 && noData2)
                {
                }
                else if (noData1 ^ noData2)
                {
                    return DataMatrix.NoData;
                }
                else
                {
                    float tmp = Math.Abs(val1 - val2);
                    if (tmp > res)
                    {
                        res = tmp;
                    }
                }
            }

            return res;
        }


        /// <summary>
        /// Rotates every row by half the width, so column i moves to (i + half) % w, and adds 180
        /// to coefficient 0 so that positions follow the moved values. With w 360, the old column 0
        /// ends up at column 180, and the new column 0 holds the old column 180.
        /// </summary>
        public DataMatrix ShiftLongitude180()
        {
            int w = Size.Width;
            int h = Size.Height;
            int half = w / 2;
            float[] newData = new float[Data.Length];
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int newi = (i + half) % w;
                    newData[j * w + newi] = Data[j * w + i];
                }
            }
            double[] newCoeffs = (double[])Projection.Coefficients.Clone();
            newCoeffs[0] += 180;

            DataMatrix res = new DataMatrix(new AffineProjection(newCoeffs), newData, Size, Date, Type);
            return res;
        }


        /// <summary>
        /// Steps from initialPoint along a compass bearing at distances 0, 0.5, ..., 3.5 cells and
        /// returns the first cell whose value passes daFunc, or is not NoData when daFunc is null.
        /// Rounding can make consecutive distances land on the same cell. Cells outside the grid
        /// read NoData, so with a null daFunc they are never chosen. Point2D.Empty is returned when
        /// none of the eight tries succeeds.
        /// </summary>
        public Point2D ComputeNearestValidPointInMatrix(Point2DF initialPoint, double geographicDirectionToSearchDegree,
                                                        DataMatrix.IsDataMatrixInterestingValue daFunc)
        {
            Point2D res = Point2D.Empty;
            bool ok = true;
            Point2D shift = Point2D.Empty;
            for (int i = 0; i < 8; i++)
            {
                res = DataMatrix.ComputePointInDirection(initialPoint, geographicDirectionToSearchDegree,
                                                         IsMatrixOrientedTopDown, (i / 2d));

                float val = this.GetValue(res);
                if (daFunc == null)
                {
                    ok = !DataMatrix.IsNoData(val);
                }
                else
                {
                    ok = daFunc(val);
                }

                if (ok) break;
            }
            if (!ok)
            {
                res = Point2D.Empty;
            }
            return res;
        }



        private static Point2D ComputePointInDirection(Point2DF startPoint, double geographicDirectionToSearchDegree,
                                                       bool isMatrixOrientedTopDown, double distanceCoefficient)
        {
            // Bearing 0 gives a step of (0, 1), and on a top-down grid dy is negated so that
            // bearing 0 points toward row 0. Bearing 90 gives a step of (1, 0) in either
            // orientation.
            double alpha = 90F - geographicDirectionToSearchDegree; // Convert to standard math angle
            double alphaRad = alpha * Math.PI / 180.0; // Convert to radians

            double dx = Math.Cos(alphaRad);
            double dy = Math.Sin(alphaRad);

            if (isMatrixOrientedTopDown)
            {
                dy = -dy;
            }

            // The final coordinates are rounded with Math.Round, so halves go to the even integer:
            // 5.5 becomes 6 and 6.5 also becomes 6.
            var res = new Point2D(
                (int)Math.Round(startPoint.X + (dx * distanceCoefficient)),
                (int)Math.Round(startPoint.Y + (dy * distanceCoefficient)));

            return res;
        }
    }
}
