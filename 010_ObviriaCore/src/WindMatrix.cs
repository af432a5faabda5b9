/*
 * Pairs the U and V components of the wind as two DataMatrix grids that must both exist and share
 * a Date. FromMatrices extracts them from a DataMatrixList and validates them before returning;
 * GetValues reads the same grid point from both.
 */
using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    public class WindMatrix
    {
        public DataMatrix WindU;
        public DataMatrix WindV;

        /// <summary>
        /// Leaves both components null, so ThrowIfNotConsistent fails until both are assigned.
        /// </summary>
        public WindMatrix()
        {
        }

        public WindMatrix(DataMatrix windU, DataMatrix windV)
        {
            this.WindU = windU;
            this.WindV = windV;
        }

        public void ThrowIfNotConsistent()
        {
            if (this.WindU == null || this.WindV == null)
            {
                throw new Exception("WindMatrix not consistent");
            }
            if (this.WindU.Date != this.WindV.Date)
            {
                throw new Exception("WindMatrix not consistent");
            }
        }

        /// <summary>
        /// Looks up the same point in each component.
        /// </summary>
        public void GetValues(Point2D pt, out float u, out float v)
        {
            u = this.WindU.GetValue(pt);
            v = this.WindV.GetValue(pt);
        }

        /// <summary>
        /// Returns U, then V, the same order GetMatricesForUpload uses.
        /// </summary>
        public List<DataMatrix> GetMatrices()
        {
            List<DataMatrix> list = new List<DataMatrix>();
            list.Add(this.WindU);
            list.Add(this.WindV);
            return list;
        }

        public static WindMatrix FromMatrices(DataMatrixList matrices)
        {
            DataMatrix windU = matrices.GetMatrix(DataTypeAlternatives.VentU);
            DataMatrix windV = matrices.GetMatrix(DataTypeAlternatives.VentV);
            WindMatrix wind = new WindMatrix(windU, windV);
            wind.ThrowIfNotConsistent();
            return wind;
        }

    }
}
