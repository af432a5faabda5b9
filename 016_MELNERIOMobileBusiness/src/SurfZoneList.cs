/*
 * A plain List of SurfZone, adding no members of its own.
 */
using System.Collections.Generic;

namespace MELNERIO.Mobile.Business
{
    public class SurfZoneList : List<SurfZone>
    {
    }
}
