using Obviria.BusinessObjects;

namespace Obviria.DAL
{
    /// <summary>
    /// Interface pour l'accès au DAL des campagnes de pub
    /// </summary>
    public interface IAdCampaignDAL
    {
        /// <summary>
        /// Toutes les campagnes (en mémoire)
        /// </summary>
        List<AdCampaign> All { get; }

        /// <summary>
        /// Renvoi la liste des campagnes en cours (regarde si les dates sont bonnes) mais ne prend pas de décision d'insertion.
        /// </summary>
        /// <param name="noAdWeight">si blessure on met le passe-plat dans la liste des campagnes en cours directement, ceci permet de calculer le pourcentage prévu pour l propre website -- >NoAdWeight<NoAdWeight</param>
        /// <param name="nowCampaigns">Pubs ordonnées par le fonctionnement du WebsiteBound (ordre des campagnes). ATTENTION les clones sont pleins !</param>
        /// <param name="dateForTest">Pour les tests seulement !</param>
        public void GetCurrentCampaigns(out float noAdWeight, out List<AdCampaign> nowCampaigns, DateTime? dateForTest = null);

        /// <summary>
        /// A l'affichage d'un serveur, on increase les impressions de la campagne
        /// </summary>
        public void IncreasePrints();

        /// <summary>
        /// Supprime une campagne SANS remettre à jour le cache !
        /// </summary>
        /// <param name="FID"></param>
        public void Delete(int FID);

        /// <summary>
        /// Retourne la campagne en mémoire (zone de la website sauf si null)
        /// </summary>
        /// <param name="campaignName"></param>
        /// <returns></returns>
        public AdCampaign Get(string campaignName);


        /// <summary>
        /// Retourne la campagne en mémoire
        /// </summary>
        /// <param name="FID"></param>
        /// <returns></returns>
        public AdCampaign Get(int FID);


        /// <summary>
        /// Insert ou update la campagne si elle remplit certains critères sinon ne la met pas en DB ne la met pas en cache
        /// </summary>
        /// <param name="adCampaign"></param>
        public bool InsertOrUpdate(AdCampaign adCampaign);


        /// <summary>
        /// Load (db puis memory) if not done
        /// </summary>
        void Load();

        /// <summary>
        /// En config online, l'ads upload les bitmaps. Ils sont stockés en mémoire (DataModel). Si la donnée est changée ils sont à recharger.
        /// </summary>
        /// <param name="adCampaign"></param>
        public void LoadImages(AdCampaign adCampaign);
    }
}
