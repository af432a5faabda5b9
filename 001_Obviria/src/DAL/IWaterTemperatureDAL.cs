using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.DAL
{
    /// <summary>
    /// Persistence
    /// </summary>
    public interface IWaterTemperatureDAL
    {
        /// <summary>
        /// Delete all temperatures before date
        /// </summary>
        /// <param name="date"></param>
        void DeleteAllBefore(DateTime date);


        /// <summary>
        /// Null if not found
        /// </summary>
        /// <param name="date"></param>
        /// <param name="spotFID"></param>
        /// <returns></returns>
        WaterTemperature? GetFromDb(DateTime date, int spotFID);


        /// <summary>
        /// null if prog not updated, 404 if not in DB (max 5 days from now)
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="aboutDate"></param>
        /// <returns></returns>
        Temperature GetWaterTemperature(int surfSpotFID, DateTime aboutDate);

        /// <summary>
        /// Pas forcément in the future
        /// </summary>
        /// <param name="surfSpotFID"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        List<Tuple<DateTime, Temperature>> GetWaterTemperatures(int surfSpotFID, DateMinMax period);


        /// <summary>
        /// Du futur pour la plupart
        /// </summary>
        /// <param name="waterTemps"></param>
        /// <returns></returns>
        bool InsertOrUpdate(List<WaterTemperature> waterTemps);
    }
}
