/*
 * Holds two LatLon endpoints as a struct and gives points along the segment, taking the shorter
 * way across the ±180 longitude line.
 */
namespace Obviria.Core
{
    public struct LatLonSegment
    {
        LatLon _Position1, _Position2;

        public LatLonSegment(LatLon position1, LatLon position2)
        {
            _Position1 = position1;
            _Position2 = position2;
        }

        public LatLon Position1
        {
            get
            {
                return _Position1;
            }
        }

        public LatLon Position2
        {
            get
            {
                return _Position2;
            }
        }

        public LatLonSegment Normalized
        {
            get
            {
                LatLon p1 = _Position1;
                LatLon p2 = _Position2;
                // Swaps the endpoints so Position1 has the smaller longitude; equal longitudes
                // keep their order.
                if (p1.Longitude > p2.Longitude)
                    return new LatLonSegment(p2, p1);
                return new LatLonSegment(p1, p2);
            }
        }

        public LatLon GetPointOnSegment(float coef01)
        {
            double lat = Position1.Latitude * (1 - coef01) + Position2.Latitude * coef01;
            double lon1 = Position1.Longitude;
            double lon2 = Position2.Longitude;
            // From 170 to -170, the gap of -340 makes lon2 190, so coef 0.5 gives 180 rather than
            // 0. The result is not normalised and coef01 is not clamped.
            if (lon2 - lon1 > 180)
                lon2 -= 360;
            if (lon2 - lon1 < -180)
                lon2 += 360;
            double lon = lon1 * (1 - coef01) + lon2 * coef01;

            return LatLon.FromLatLonDegree(lat, lon);
        }
    }
}
