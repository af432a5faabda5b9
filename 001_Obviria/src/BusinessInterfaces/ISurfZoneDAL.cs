/*
 * Declares a SurfZone store with a Load step, lookup by FID and the All list.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISurfZoneDAL
    {
        List<SurfZone> All { get; }
        SurfZone GetSurfZone(int surfZoneFID);
        void Load();
    }
}
