using Obviria.BusinessObjects;

namespace Obviria.DAL
{
    /// <summary>
    /// Accès en mémoire (et DB pour le présents du spot default pour simplifier) aux spot et ses caractéristiques
    /// </summary>
    public interface ISwellPolarDAL
    {

        /// <summary>
        /// Charge tout de la DB dans le cache ou en mémoire pour les spots ajoutés (ou modifiés et pas encore updated).
        /// </summary>
        void Load();

        /// <summary>
        /// Count in DB
        /// </summary>
        /// <returns></returns>
        public int CountTotalDebugOnly();

        /// <summary>
        /// Supprime en DB et Efface toutes les entrées dans le cache
        /// </summary>
        /// <param name="surfSpot"></param>
        /// <returns></returns>

        public bool DeleteForSpot(SurfSpot surfSpot);

        /// <summary>
        /// Lance l'appel DB. Met à jour le cache au cas où le polar serait nouveau, pour le limiter juste dans la subgrid.
        /// </summary>
        /// <param name="surfSpot"></param>
        /// <param name="dataModelFID"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        SwellPolar GetSwellPolar(SurfSpot surfSpot, int dataModelFID, bool useCache = true);

        /// <summary>
        /// Lance l'appel DB. Met à jour le cache au cas où le polar serait nouveau, pour le limiter juste dans la subgrid.
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="dataModelFID"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        SwellPolar GetSwellPolar(int surfSpotFID, int dataModelFID, bool useCache = true);

        /// <summary>
        /// En un seul appel serveur récupère les 8km et 32km polar. 
        /// Si le 8 est nul il échoue dans son ensemble.
        /// Utilisé pour voir si le point est line up en 32
        /// </summary>
        /// <param name="spot"></param>
        /// <param name="polar8km"></param>
        /// <param name="polar32km"></param>
        void GetSwellPolars(SurfSpot spot, out SwellPolar polar8km, out SwellPolar polar32km);



        /// <summary>
        /// Met à jour le cache.
        /// L'utilisateur peut renseigner le FID ou les clés alternatives fiostId, mais il faut une clé alternative !
        /// </summary>
        /// <param name="surfSpotPolar"></param>
        /// <returns></returns>
        bool InsertOrUpdate(SwellPolar surfSpotPolar);



        /// <summary>
        /// Bulk Insert or update avec swellPolar.dataModelFID en clé alternative
        /// </summary>
        /// <param name="surfSpotPolars"></param>
        /// <returns></returns>
        bool InsertOrUpdate(List<SwellPolar> surfSpotPolars);
    }
}
