/*
 * Groups the height, direction and period grids of one swell field. The set can be read together
 * at a point, checked for matching dates, pulled out of a DataMatrixList by data type, and flipped
 * vertically as a whole. Missing period values can be filled from a fallback period grid when the
 * set is built.
 */
using System.Collections.Generic;

namespace Obviria.Core
{
    public class SwellMatrix
    {
        public DataMatrix Height;
        public DataMatrix Direction;
        public DataMatrix Period;

        public SwellMatrix()
        {

        }

        /// <summary>
        /// When a fallback is given, Period must be non-null, and FillNoData is called on it with
        /// the fallback before the set is used.
        /// </summary>
        public SwellMatrix(DataMatrix height, DataMatrix direction, DataMatrix period, DataMatrix periodFallback = null)
        {
            Height = height;
            Direction = direction;
            Period = period;
            if (periodFallback != null)
            {
                Period.FillNoData(periodFallback);
            }
        }

        /// <summary>
        /// Rejects a set with any grid missing or with dates that differ between the grids.
        /// </summary>
        public void ThrowIfNotConsistent()
        {
            if (Height == null || Direction == null || Period == null)
            {
                throw new System.Exception("SwellMatrix not consistent");
            }

            if (Height.Date != Period.Date || Direction.Date != Height.Date)
            {
                throw new System.Exception("SwellMatrix not consistent");
            }
        }

        /// <summary>
        /// Each output starts at NoData, so a missing grid yields NoData for that value while the
        /// other grids are still read.
        /// </summary>
        public void GetValues(Point2D pt, out float h, out float p, out float d)
        {
            h = DataMatrix.NoData;
            p = DataMatrix.NoData;
            d = DataMatrix.NoData;

            if (Height != null)
            {
                h = Height.GetValue(pt);
            }
            if (Period != null)
            {
                p = Period.GetValue(pt);
            }
            if (Direction != null)
            {
                d = Direction.GetValue(pt);
            }
        }

        public List<DataMatrix> GetMatrices(bool reaffectDataTypeAssumingTotalSwell)
        {
            var res = new List<DataMatrix>();

            // The flag rewrites Type on the stored grids themselves, so the change persists after
            // the call; the list order is height, direction, period.
            if (reaffectDataTypeAssumingTotalSwell)
            {
                Height.Type = DataTypeAlternatives.GlobalWaveHeight;
                Direction.Type = DataTypeAlternatives.GlobalWaveDirection;
                Period.Type = DataTypeAlternatives.GlobalWavePeriod;
            }

            res.Add(Height);
            res.Add(Direction);
            res.Add(Period);
            return res;
        }

        /// <summary>
        /// Parameters come in height, period, direction order, while the constructor takes height,
        /// direction, period; the result is checked before it is returned.
        /// </summary>
        public static SwellMatrix FromMatrices(DataMatrixList dml, DataTypeAlternatives SigHeightDta, DataTypeAlternatives SigPerDta, DataTypeAlternatives SigDirDta, DataTypeAlternatives tpRollBackDta = null)
        {
            var dmHeight = dml.GetMatrix(SigHeightDta);
            var dmPer = dml.GetMatrix(SigPerDta);
            var dmDir = dml.GetMatrix(SigDirDta);

            DataMatrix dmPeriodRollBack = null;
            if (tpRollBackDta != null)
            {
                dmPeriodRollBack = dml.GetMatrix(tpRollBackDta);
            }

            var res = new SwellMatrix(dmHeight, dmDir, dmPer, dmPeriodRollBack);
            res.ThrowIfNotConsistent();
            return res;
        }

        public SwellMatrix FlipVertical()
        {
            var dml = new DataMatrixList();
            foreach (var d in GetMatrices(false))
            {
                // Flips clones so the stored grids stay as they are, then rebuilds the set from
                // the grids' own types; no period fallback is applied this time.
                var dmCloned = d.Clone();
                dmCloned.FlipVertical();
                dml.Add(dmCloned);
            }

            return SwellMatrix.FromMatrices(dml, Height.Type, Period.Type, Direction.Type);
        }
    }
}
