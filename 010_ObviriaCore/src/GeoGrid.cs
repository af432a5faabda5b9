/*
 * Describes a raster laid over a geographic area by its bounding box, its pixel size and a
 * projection that converts positions to pixel coordinates. Each constructor derives the missing
 * parts: it builds an affine projection from the box, computes the box from a projection, or
 * copies both from a DataMatrix.
 */
using System;

namespace Obviria.Core
{
    /// <summary>
    /// Une grille géographique
    /// </summary>
    public struct GeoGrid : IEquatable<GeoGrid>
    {
        readonly BoundingBox _BoundingBox;
        readonly Size2D _Size;
        IMatrixProjection _Projection;

        public BoundingBox BoundingBox { get { return _BoundingBox; } }

        public Size2D Size { get { return _Size; } }

        public GeoGrid(BoundingBox bb, Size2D size)
        {
            _BoundingBox = bb;
            _Size = size;

            _Projection = AffineProjection.FromBoundingBox(bb, size, false);
        }

        public GeoGrid(DataMatrix matrix)
        {
            _BoundingBox = matrix.BoundingBox;
            _Size = matrix.Size;

            _Projection = matrix.Projection;
        }

        public GeoGrid(IMatrixProjection proj, Size2D size)
        {
            this._Projection = proj;

            this._BoundingBox = BoundingBox.CreateFromProjection(proj, size);
            this._Size = size;
        }

        /// <summary>
        /// Retourne le pixel scale de cette grille en degrés
        /// </summary>
        public PixelScale PixelScale
        {
            get
            {
                // Latitude degrees per row are scaled by the cosine of the centre latitude: 10°
                // over 1000 rows at 60° gives 0.01 × 0.5 = 0.005°.
                var dLat = this.BoundingBox.SizeLatitude / this.Size.Height;
                var cos = Math.Cos(this.BoundingBox.Center.Latitude * Math.PI / 180.0);

                return PixelScale.FromDegree(dLat * cos);
            }
        }

        /// <summary>
        /// Cela retourne la position en PointF qui correspond à une position géographique
        /// </summary>
        public Point2DF PosToPointF(LatLon pos)
        {
            return this._Projection.PosToPointF(pos);
        }

        /// <summary>
        /// Cela retourne le Point en entier à partir d'une position géographique
        /// </summary>
        public Point2D PosToPoint(LatLon position)
        {
            return PosToPointF(position).ToPoint2DRound();
        }

        public override bool Equals(object obj)
        {
            // A null argument or one that is not a GeoGrid gives false.
            return (obj is GeoGrid) ? Equals((GeoGrid)obj) : false;
        }

        public bool Equals(GeoGrid p)
        {
            // Only size and bounding box are compared, so grids that differ only in projection are
            // equal, and GetHashCode combines the same two fields.
            return this.Size == p.Size && this.BoundingBox == p.BoundingBox;
        }

        public override int GetHashCode()
        {
            return Size.GetHashCode() ^ BoundingBox.GetHashCode();
        }

        public static bool operator ==(GeoGrid lhs, GeoGrid rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(GeoGrid lhs, GeoGrid rhs)
        {
            return !(lhs == rhs);
        }
    }
}
