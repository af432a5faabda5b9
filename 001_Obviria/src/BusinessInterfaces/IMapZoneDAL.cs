/*
 * Declares a MapZone store with an explicit Load step, single and per-data-model lookups, and an
 * insert-or-update that returns a bool.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IMapZoneDAL
    {
        void Load();
        MapZone GetMapZone(int mapZoneFID);
        /// <summary>
        /// One data model FID can yield several zones, hence the list.
        /// </summary>
        List<MapZone> GetMapZoneFromDataModel(int dataModelFID);
        bool InsertOrUpdate(MapZone zone);
        List<MapZone> All { get; }

    }
}
