using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.DAL
{
    /// <summary>
    /// Persistence of wave forecast items per spot, date and data model. Get overloads without a
    /// dataModelFID span all models, and the batch overload groups items by an int key. Deletes act
    /// on the DB.
    /// </summary>
    public interface IWaveItemDAL
    {

        /// <summary>
        /// Supprime les items  de waves en DB
        /// </summary>
        /// <returns></returns>
        bool Delete(List<WaveItem> waves);

        /// <summary>
        /// Ca DELETE!! 
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        int DeleteAllBefore(DateTime date);

        /// <summary>
        /// Drops all stored wave items, so run it only where losing every forecast is acceptable.
        /// </summary>
        void DeleteTable();

        /// <summary>
        /// raccourci
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        List<WaveItem> Get(DateTime date);

        /// <summary>
        /// On utilise directement le modèle au lieu de prendre le max (via un join ou le subgrid)
        /// </summary>
        /// <param name="date"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        List<WaveItem> Get(DateTime date, int dataModelFID);

        /// <summary>
        /// Version batch
        /// Unioned version , int dataModelFID
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        Dictionary<int, List<WaveItem>> Get(int surfSpotFID, DateMinMax period, bool descending = false);

        /// <summary>
        /// For specific model (or history)
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="period"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        List<WaveItem> Get(int surfSpotFID, DateMinMax period, int dataModelFID, bool descending = false);

        /// <summary>
        /// Ordered by descending date (=most recent first)
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        List<WaveItem> Get(int surfSpotFID, int dataModelFID);

        /// <summary>
        /// Batch insert or update of wave items; returns false when the write fails. The list may
        /// hold items from several spots and models.
        /// </summary>
        bool InsertOrUpdate(List<WaveItem> waves);

        /// <summary>
        /// Remove relatively to constructor key --> faster !
        /// </summary>
        /// <returns></returns>
        public int RemoveDoublesInDb();
    }

}
