using Obviria.BusinessObjects;

namespace Obviria.DAL
{


    /// <summary>
    /// Accès en mémoire (et DB pour le présents du spot default pour simplifier) aux spot et ses caractéristiques
    /// </summary>
    public interface ISurfSpotDbDAL : ISurfSpotDAL
    {
        /// <summary>
        /// Insert depuis la DB seulement (pas le cache)
        /// </summary>
        /// <param name="surfSpot"></param>
        /// <returns></returns>
        bool Insert(SurfSpot surfSpot);

        /// <summary>
        /// Pour insert ou update
        /// </summary>
        /// <param name="surfSpot"></param>
        /// <returns></returns>
        bool InsertOrUpdate(SurfSpot surfSpot);

        /// <summary>
        /// Supprimme en DB puis refresh cache.
        /// </summary>
        /// <param name="spot"></param>
        /// <returns></returns>
        bool Delete(SurfSpot spot);


        /// <summary>
        /// Updates all other columns except c and InternalKey
        /// L'utilisateur a passé un spotInRepo pour donner la clé primaire, on travaille donc qu'avec le spotArgs
        /// </summary>
        /// <param name="surfSpot"></param>
        /// <returns></returns>
        bool Update(SurfSpot surfSpot);
    }
}
