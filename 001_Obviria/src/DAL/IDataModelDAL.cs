using Obviria.BusinessObjects;

namespace Obviria.DAL
{
    /// <summary>
    /// Appels à la DB GribPP.DataModel
    /// </summary>
    public interface IDataModelDAL
    {

        /// <summary>
        /// returns null if not found
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        public DataModel? Get(int dataModelFID);



        /// <summary>
        /// returns null if not found
        /// </summary>
        /// <param name="dataModelName"></param>
        /// <returns></returns>
        public DataModel? Get(string dataModelName);



        /// <summary>
        /// Utilisé pour bypasser un cache et aller directement le chercher en DB (ex pour Poseidon)
        /// </summary>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        public bool SetLastUpdoadDate(int dataModelFID, DateTime date);
        /// <summary>
        /// Lists the models whose producer matches the given name; the match rule and the result on
        /// an unknown producer are left to the implementation.
        /// </summary>
        public List<DataModel> GetDataModelsFromProducer(string modelProducer);

        /// <summary>
        /// Reloads production dates from the DB, so cached models reflect uploads made elsewhere.
        /// </summary>
        public void UpdateProductionDatesFromDb();
        public List<DataModel> All { get; }
    }
}
