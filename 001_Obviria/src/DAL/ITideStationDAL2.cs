using Obviria.BusinessObjects;

namespace Obviria.DAL
{


    /// <summary>
    /// Accès en mémoire et DB aux stations. 
    /// Délègue la persistence à ITideStationDAL (DB, attention)
    /// !! Change un state to TideTide à la reprise des données si un changement est requis comme celà n'est pas visible au GETT
    /// </summary>
    public interface ITideStationDAL2
    {
        /// <summary>
        /// Retourne la liste des spots en mémoire, les charge s'ils ne sont pas encore chargés. Similaire à GetAll()
        /// </summary>
        List<TideStation> AllStations { get; }


        /// <summary>
        /// Insert et update Cache
        /// </summary>
        /// <param name="tideStation"></param>
        /// <returns></returns>
        bool Create(TideStation tideStation);

        /// <summary>
        /// 404 si non trouvé.
        /// </summary>
        /// <param name="stationID"></param>
        /// <returns></returns>
        TideStation GetStation(string stationID);


        /// <summary>
        /// Charge tout de la DB dans le cache. L'ordre de state dan sla liste est important, ils seront adapatés au contexte du SS par un WindowBound.
        /// </summary>
        void Load();


        /// <summary>
        /// Réinitialise pour les tests unitaires.
        /// </summary>
        void ReInitializeForTest();

        /// <summary>
        /// Sauf datatype, key for updates
        /// </summary>
        /// <param name="tideStation"></param>
        /// <returns></returns>
        bool Update(TideStation tideStation);
    }
}
