using Obviria.BusinessObjects;

namespace Obviria.DAL
{
    /// <summary>
    /// Accès en mémoire (et DB pour le présents du spot default pour simplifier) aux spot et ses caractéristiques
    /// </summary>
    public interface ISurfSpotDAL
    {
        /// <summary>
        /// Retourne la liste des spots en mémoire, les charge s'ils ne sont pas encore chargés. Similaire à GetAll()
        /// </summary>
        List<SurfSpot> All { get; }

        /// <summary>
        /// Le repository n'a pas de notion d'utilisateur connecté.
        /// Le DAl n'a pas ce droit, il ne peut pas aller chercher le spot favoris, c'est à l'utilisateur de passer le spot adapté en paramètre.
        /// Par contre il sait quel est le spot par défaut en DB !! C'est la seule exception dans le DAL.
        /// </summary>
        SurfSpot DefaultSurfSpot { get; }

        /// <summary>
        /// Dossier où sont rangés les fichiers des spots ; vide s'il n'y en a pas.
        /// </summary>
        string SpotDirectoryName { get; }

        /// <summary>
        /// Raised when the spot set changes; subscribers should re-read All rather than keep their
        /// own copy, and must unsubscribe or they stay referenced by the DAL.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// 404 si non trouvé.
        /// </summary>
        /// <param name="FID"></param>
        /// <returns></returns>
        SurfSpot Get(int FID);

        /// <summary>
        /// 404 si non trouvé
        /// </summary>
        /// <param name="shortZoneName"></param>
        /// <returns></returns>
        SurfSpot Get(string shortZoneName);
        
        /// <summary>
        /// Casse sensitive
        /// </summary>
        /// <param name="shortZoneName"></param>
        /// <returns></returns>
        SurfSpot GetUppered(string shortZoneName);



        /// <summary>
        /// Charge tout de la DB dans le cache ou en mémoire pour les spots ajoutés (ou modifiés et pas encore updated).
        /// </summary>
        void Load();
    }
}
