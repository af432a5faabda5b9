using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.DAL
{
    //  Delegates the DataModel to the grid
    public interface IWeatherItemDAL
    {

        /// <summary>
        /// Supprime les items de wind en DB
        /// </summary>
        /// <returns></returns>
        bool Delete(List<WeatherItem> bos);

        /// <summary>
        /// Ca DELETE!! 
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        int DeleteAllBefore(DateTime date);

        /// <summary>
        /// Supprime la table
        /// </summary>
        void DeleteTable();

        /// <summary>
        /// Ordered by dateTime(FID)
        /// For "one" specific date only, alène.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        WeatherItemFlow Get(DateTime date, int dataModelFID);

        /// <summary>
        /// For specific model or history
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="period"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        WeatherItemFlow Get(int surfSpotFID, DateMinMax period, int dataModelFID);




        /// <summary>
        /// Gets all flows of wind and rain in the period from all models --> switch with SS.DataModelFID, high overhead.
        /// On ne met pas en cache on des trop grandes quantités de données
        /// Ordered by MinDate(FID)
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        MultiWeatherItemFlow GetMulti(int surfSpotFID, DateMinMax period, bool descending = false);


        /// <summary>
        /// Charger tout pour un Model depuis le date, passer date min pour tout avoir.
        /// Ordered by descending date (=most recent first)
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="dataModelFID"></param>
        /// <returns></returns>
        WeatherItemFlow Get(int surfSpotFID, int dataModelFID);


        /// <summary>
        /// Batch insert or update of weather items; returns false when the write fails. Unlike
        /// MultiWeatherItemFlow reads, this touches a single table whatever the models involved,
        /// and nothing here says a cache is refreshed.
        /// </summary>
        bool InsertOrUpdate(List<WeatherItem> bos);
    }

}
