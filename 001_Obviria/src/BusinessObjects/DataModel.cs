/*
 * Describes one forecast model: its FID, names, upload dates, in-use flag, priority and a
 * projection text. Parse turns that text into six affine coefficients plus grid width and height
 * each time AffineProjection, ModelMatrixSize, BoundingBox, ResolutionDegree or IsWorldModel is
 * read. Nothing is cached, so editing Projection changes all of them at once.
 * ContainsWithExcludeZones and Color branch on FID against the public constants.
 * PosToPointWorld360Fix shifts longitudes by 360 degrees for grids that wrap the globe.
 */
using Ninject;
using System;
using System.Globalization;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.BusinessObjects
{
    [System.Diagnostics.DebuggerDisplay("{FID} {ModelName} {ModelProducer} InUse={InUse}")]
    public class DataModel
    {
        public DataModel()
        {

        }

        public const int MIX = -1;


        public const int GFS = 1;
        public const int SST = 2;
        public const int WW3 = 3;
        public const int PREVIMER_GLOBAL = 4;
        public const int PREVIMER_NORGAS_2MIN = 5;
        public const int PREVIMER_MED_6MIN = 6;
        public const int WC = 10;
        public const int FNMOC_MED = 11;
        public const int GWES = 13;
        public const int COP_MEDSEA = 18;
        public const int COP_NWSHELF = 20;
        public const int COP_WAVE_NWSHELF = 22;
        public const int COP_WAVE_MEDSEA = 24;

        public const int AROME = 30;
        public const int AROME_HR = 31;
        public const int ARPEGE = 32;
        public const int AROME_PI = 33;

        public const int WW3_16 = 40;



        public static int[] WEATHER_MODELS = new int[] { AROME, ARPEGE, GFS };

        public int FID { get; set; }


        public string ModelName { get; set; }
        public string ModelProducer { get; set; }
        public string SampleFile { get; set; }
        public DateTime LastProductionDateUploaded { get; set; }
        public DateTime SuccessfulUploadDate { get; set; }

        public bool InUse { get; set; }

        /// <summary>
        /// Empty or null means no grid: AffineProjection is then null, ModelMatrixSize is 0 by 0
        /// and BoundingBox is empty. ResolutionDegree and PosToPointWorld360Fix need it set.
        /// </summary>
        public string Projection { get; set; }
        public bool IsWave { get; set; }
        public int Priority { get; set; }

        public AffineProjection AffineProjection { get { int unused1, unused2; return GetAffineProjection(out unused1, out unused2); } }



        /// <summary>
        /// Expects at least eight ';'-separated fields: six invariant-culture doubles for the
        /// projection, then integer width and height. Text ending in ';1440;721' yields
        /// Size2D(1440, 721). Extra fields are ignored. Fewer fields or malformed numbers throw
        /// from the indexer or from double.Parse/int.Parse, and nothing here catches it.
        /// </summary>
        public static (double[] projection, Size2D matrixSize) Parse(string str)
        {
            var parts = str.Split(';');
            var projectionData = new double[6];
            for (int i = 0; i < 6; i++)
            {
                projectionData[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            var width = int.Parse(parts[6], CultureInfo.InvariantCulture);
            var height = int.Parse(parts[7], CultureInfo.InvariantCulture);
            return (projectionData, new Size2D(width, height));
        }

        /// <summary>
        /// Both out sizes are set on every path, to 0 when Projection is empty. ModelMatrixSize and
        /// the AffineProjection property rely on that.
        /// </summary>
        public AffineProjection GetAffineProjection(out int width, out int height)
        {
            AffineProjection prj;

            if (!string.IsNullOrEmpty(Projection))
            {
                var parsed = Parse(Projection);
                width = parsed.matrixSize.Width;
                height = parsed.matrixSize.Height;
                prj = new AffineProjection(parsed.projection);
            }
            else
            {
                width = 0;
                height = 0;
                prj = null;
            }
            return prj;
        }

        /// <summary>
        /// Passes the last column and row index rather than the counts, so a 1440 by 721 grid gives
        /// CreateFromProjection Size2D(1439, 720).
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                var bbox = BoundingBox.Empty;

                if (!string.IsNullOrEmpty(Projection))
                {
                    var parsed = Parse(Projection);
                    var width = parsed.matrixSize.Width;
                    var height = parsed.matrixSize.Height;
                    var prj = new AffineProjection(parsed.projection);
                    bbox = BoundingBox.CreateFromProjection(prj, new Size2D(width - 1, height - 1));
                }
                return bbox;
            }
        }


        public Size2D ModelMatrixSize { get { GetAffineProjection(out int width, out int height); return new Size2D(width, height); } }

        /// <summary>
        /// Mean of the absolute steps: XStep 0.25 and YStep -0.25 give 0.25. Each AffineProjection
        /// read re-parses Projection.
        /// </summary>
        public double ResolutionDegree { get { return (Math.Abs(AffineProjection.XStep) + Math.Abs(AffineProjection.YStep)) / 2; } }


        /// <summary>
        /// Checks the bounding box first, then rejects positions inside a fixed rectangle for four
        /// models. COP_WAVE_NWSHELF excludes east of 0° and south of 44°, and COP_NWSHELF east of
        /// 0° and south of 47°. COP_MEDSEA excludes west of 0° outside latitudes 33 to 42, and
        /// PREVIMER_MED_6MIN west of 0° and north of 43°. Bounds are strict, so a point exactly on
        /// 0° longitude is never excluded. Example: COP_NWSHELF at latitude 45, longitude 2 returns
        /// false.
        /// </summary>
        public bool ContainsWithExcludeZones(LatLon position)
        {
            if (BoundingBox.Contains(position) == false)
            {
                return false;
            }
            bool isInExcludeZone = false;
            switch (this.FID)
            {
                case COP_WAVE_NWSHELF:
                {
                    if (position.Longitude > 0 && position.Latitude < 44)
                    {
                        isInExcludeZone = true;
                    }
                    break;
                }
                case COP_MEDSEA:
                {
                    if (position.Longitude < 0)
                    {
                        if (position.Latitude > 42 || position.Latitude < 33)
                        {
                            isInExcludeZone = true;
                        }
                    }
                    break;
                }
                case COP_NWSHELF:
                {
                    if (position.Longitude > 0 && position.Latitude < 47)
                    {
                        isInExcludeZone = true;
                    }
                    break;
                }
                case PREVIMER_MED_6MIN:
                {
                    if (position.Longitude < 0 && position.Latitude > 43)
                    {
                        isInExcludeZone = true;
                    }
                    break;
                }
            }
            if (isInExcludeZone)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Listed FIDs get a fixed colour: the two PREVIMER FIDs share red and the two COP_WAVE
        /// FIDs share orange. Any other FID falls back to Lavender.
        /// </summary>
        public global::GenDrawing.GenColor Color
        {
            get
            {
                switch (this.FID)
                {
                    case WW3:
                        return global::GenDrawing.GenColor.LightBlue;
                    case FNMOC_MED:
                        return global::GenDrawing.GenColor.Violet;
                    case GWES:
                        return global::GenDrawing.GenColor.Green;
                    case PREVIMER_MED_6MIN:
                    case PREVIMER_NORGAS_2MIN:
                        return global::GenDrawing.GenColor.Red;
                    case COP_WAVE_MEDSEA:
                    case COP_WAVE_NWSHELF:
                        return global::GenDrawing.GenColor.Orange;
                    default:
                        return global::GenDrawing.GenColor.Lavender;
                }
            }
        }



        /// <summary>
        /// True when the box's longitude span plus one column step is within XStep/100 of 360°. For
        /// example, XStep 0.25 with a span of 359.75 sums to exactly 360, inside the 0.0025
        /// tolerance.
        /// </summary>
        public bool IsWorldModel
        {
            get
            {
                if (AffineProjection == null)
                    return false;
                if (Math.Abs((BoundingBox.SizeLongitude + AffineProjection.XStep) - 360) < AffineProjection.XStep / 100)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// For world grids, a column below 0 is retried with longitude +360 and one beyond the
        /// width with longitude -360. A grid stored from 0° to 360° thus answers -10° by looking up
        /// 350°. Only one shift is tried, and non-world grids return the first result unchanged.
        /// </summary>
        public Point2D PosToPointWorld360Fix(LatLon pos)
        {
            var point = AffineProjection.PosToPoint(pos);
            if (!IsWorldModel)
            {
                return point;
            }
            if (point.X < 0)  //Travaille la nuit -180...180
            {
                return AffineProjection.PosToPoint(new LatLon(pos.Latitude, pos.Longitude + 360));
            }
            if (point.X > ModelMatrixSize.Width) //Travaille la jour 360..540
            {
                return AffineProjection.PosToPoint(new LatLon(pos.Latitude, pos.Longitude - 360));
            }
            return point;
        }
    }
}
