using Obviria.BusinessObjects;

namespace Obviria.DAL
{
    /// <summary>
    /// Crud table Stations.TideCoef in DB tidesdb
    /// </summary>
    public interface ITideCoefDAL
    {
        /// <summary>
        /// Insert or update without Cache update
        /// </summary>
        /// <param name="coefs"></param>
        /// <returns></returns>
        bool InsertOrUpdate(List<TideCoef> coefs);

        /// <summary>
        /// Insert or update without Cache update
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        bool InsertOrUpdate(TideCoef c);

        /// <summary>
        /// Load data from db
        /// </summary>
        void Load();

        /// <summary>
        /// Count stuff in db
        /// </summary>
        /// <returns></returns>
        long Count();

        /// <summary>
        /// Delete coefficients before date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        bool DeleteAllCoefficientsBefore(DateTime date);


        /// <summary>
        /// Remove all states and tides and coefs, recreate fresh tables
        /// </summary>
        void DeleteTable();


        /// <summary>
        /// Retourne null si non trouvé
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        TideCoef Get(DateTime date);


        /// <summary>
        /// Retourne une liste vide si non trouvé.
        /// Pas de reload. 
        /// c lazy
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        List<TideCoef> GetAfter(DateTime date);

        /// <summary>
        /// Cache
        /// </summary>
        List<TideCoef> CoefficientsMaree { get; }
    }
}
