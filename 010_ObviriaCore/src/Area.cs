/*
 * Holds polygons as lists of latitude/longitude points, optionally with an altitude. It converts
 * them to a flat kilometre plane around an origin, and Bounds2DF accumulates the extent of that
 * plane. BathyTile pairs a data matrix with its tile key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obviria.Core
{
    public class Area : List<LatLon>
    {
        public Area()
        {
        }
    }

    [DebuggerDisplay("Area3D : Altitude={Altitude}m #pts={this.Count}")]
    public class Area3D : Area
    {
        public float Altitude { get; set; }
        public Area3D()
        {
        }
    }
    
    public class Bounds2DF
    {
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;

        public Bounds2DF() { }

        /// <summary>
        /// The arguments come in the order minX, maxY, maxX, minY, which differs from the order the
        /// fields are declared in.
        /// </summary>
        public Bounds2DF(float minX, float maxY, float maxX, float minY)
        {
            MinX = minX;
            MaxY = maxY;
            MaxX = maxX;
            MinY = minY;
        }

        /// <summary>
        /// Set by the first Extend call. It keeps a box that has collapsed onto (0,0) from being
        /// taken as empty and reset when the next point arrives.
        /// </summary>
        private bool _extended;

        /// <summary>
        /// Zero on all four sides counts as empty until a point has been added through Extend.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !_extended && MinX == 0 && MinY == 0 && MaxX == 0 && MaxY == 0;
            }
        }

        public void Extend(Point2DF pt)
        {
            if (IsEmpty)
            {
                MinX = pt.X;
                MaxX = pt.X;
                MinY = pt.Y;
                MaxY = pt.Y;
                _extended = true;
            }
            else
            {
                if (pt.X < MinX)
                    MinX = pt.X;
                if (pt.X > MaxX)
                    MaxX = pt.X;
                if (pt.Y < MinY)
                    MinY = pt.Y;
                if (pt.Y > MaxY)
                    MaxY = pt.Y;
            }
        }
    }

    public class AreaKm3D : List<Point2DF>
    {
        public static AreaKm3D ConvertFrom(Area area, LatLon origin)
        {
            AreaKm3D l = new AreaKm3D();
            // Altitude is copied only from an Area3D; a plain Area leaves it at zero.
            if (area is Area3D)
                l.Altitude = (area as Area3D).Altitude;
            foreach (LatLon ll in area)
            {
                const float nm = 1.852f;
                // A degree counts as 60 nautical miles of 1.852 km. The east offset is scaled by
                // the cosine of the point's own latitude, so a point one degree due north of the
                // origin lands at x = 0, y = 111.12 km.
                double r = (ll.Latitude - origin.Latitude) * 60 * nm;
                double c = (ll.Longitude - origin.Longitude) * 60 * nm;
                c *= Math.Cos(ll.Latitude * Math.PI / 180.0);
                Point2DF p = new Point2DF((float)c, (float)r);
                l.Add(p);
            }
            return l;
        }

        public float Altitude { get; set; }
        public Bounds2DF Bounds
        {
            // Recomputed on every read. An empty list yields an empty box with all four sides at
            // zero.
            get
            {
                Bounds2DF b = new Bounds2DF();
                foreach (Point2DF pt in this)
                {
                    b.Extend(pt);
                }
                return b;
            }
        }
    }
    public class BathyTile
    {
        public DataMatrix DataMatrix;
        public VirtualEarthTileKey TileKey;
    }
}
