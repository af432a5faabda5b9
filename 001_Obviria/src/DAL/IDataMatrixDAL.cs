using Obviria.Core;

namespace Obviria.DAL
{
    /// <summary>
    /// Appel à la DB GribPP pour récupérer les datamatrix (float[1024, 1024]) zippés
    /// </summary>
    public interface IDataMatrixDAL
    {
        /// <summary>
        /// Remove a dataMatrix given its ID
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <param name="date"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public bool Delete(int dataModelFID, DateTime date, DataTypeAlternatives dataType);


        /// <summary>
        /// Remove all uploaded matrices of all models and all types.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public int DeleteAllBefore(DateTime date);


        /// <summary>
        /// Returns null if not found
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <param name="date"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public DataMatrix? Get(int dataModelFID, DateTime date, DataTypeAlternatives dataType);

        /// <summary>
        /// An item is a tuple dataModelFID, DateTime (UTC), DataType
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, DateTime, DataTypeAlternatives>> GetExistingItems();

        /// <summary>
        /// Update ou Insert a data brut
        /// </summary>
        /// <param name="dataMatrix"></param>
        /// <returns></returns>
        public bool InsertOrUpdate(DataMatrix dataMatrix, int dataModelFID);
    }
}
