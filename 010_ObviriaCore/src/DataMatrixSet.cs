/*
 * A named list of DataMatrix objects that can only be built through FromDataMatrices, with a
 * lookup that returns the first matrix of a given type.
 */
using System.Collections.Generic;
using Obviria.Core.Data;
namespace Obviria.Core
{

    class DataMatrixSet : List<DataMatrix>
    {
        public string Name { get; set; }
        /// <summary>
        /// The private constructor makes FromDataMatrices the only way to create a set, so Name is
        /// set at creation.
        /// </summary>
        private DataMatrixSet() { }

        public static DataMatrixSet FromDataMatrices(string name, List<DataMatrix> list)
        {
            DataMatrixSet matrixList = new DataMatrixSet();
            matrixList.Name = name;
            foreach (DataMatrix matrix in list)
            {
                matrixList.Add(matrix);
            }
            return matrixList;
        }

        /// <summary>
        /// Returns the first matrix of the type in list order, or null.
        /// </summary>
        public DataMatrix GetMatrix(DataTypeAlternatives type)
        {
            DataMatrix res = null;
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Type == type)
                {
                    res = matrix;
                    break;
                }
            }
            return res;
        }

    }
}
