using System;
using System.Diagnostics;

namespace Obviria.Core
{
    /// <summary>
    /// A regular lat/lon grid: origin plus a signed step per axis, with GridSize cells along each
    /// axis.
    /// </summary>
    [DebuggerDisplay("GridSize={GridSize}, DeltaLat={DeltaLatitudeDegree}, DeltaLon={DeltaLongitudeDegree}")]
    public class GridDefinition
    {
        public double DeltaLatitudeDegree { get; private set; }
        public double DeltaLongitudeDegree { get; private set; }

        // this is the grid origin
        // origin here is the position where starts the whole grid
        // NOT where starts the end user data
        public LatLon Origin { get; private set; }

        /// <summary>
        /// Froma an affine projection
        /// </summary>
        public static GridDefinition FromAffineProjection(AffineProjection projection, Size2D gridSize)
        {
            // Coefficients are read as GDAL-style geotransform order: [0] origin lon, [1] lon
            // step, [3] origin lat, [5] lat step; rotation terms [2] and [4] are ignored.
            var coef = projection.Coefficients;
            var gd = new GridDefinition()
            {
                Origin = new LatLon(coef[3], coef[0]),
                DeltaLongitudeDegree = coef[1],
                DeltaLatitudeDegree = coef[5],
                GridSize = gridSize
            };
            return gd;
        }

        /// <summary>
        /// Directly from numbers : latitude of the first data
        /// </summary>
        public static GridDefinition FromNumbers(LatLon origin, double deltaLatitudeDegree, double deltaLongitudeDegree, Size2D gridSize)
        {
            var gd = new GridDefinition()
            {
                Origin = origin,
                DeltaLatitudeDegree = deltaLatitudeDegree,
                DeltaLongitudeDegree = deltaLongitudeDegree,
                GridSize = gridSize
            };
            return gd;
        }

        /// <summary>
        /// Builds a new grid from an approximated bounding box and for a given grid resolution
        /// </summary>
        public static GridDefinition FromApproximateBoundingBoxAndResolution(BoundingBox bb, double deltaLatitudeDegree, double deltaLongitudeDegree)
        {
            // The cell count is rounded, so the grid only approximates the box, e.g. 10.2 deg /
            // 0.5 = 20.4 gives 20 columns.
            int gridWidth = (int)Math.Round(bb.SizeLongitude / deltaLongitudeDegree);
            int gridHeight = (int)Math.Round(bb.SizeLatitude / deltaLatitudeDegree);

            LatLon origin;
            // The origin is the box corner snapped to a multiple of the step by subtracting its
            // remainder; for negative coordinates C# % keeps the sign of the dividend.
            var originLon = bb.TopLeft.Longitude - bb.TopLeft.Longitude % deltaLongitudeDegree;
            if ( deltaLatitudeDegree < 0 ) // the data start on top left
            {
                // A negative latitude step means rows run downward from the top edge, so the top
                // latitude is used.
                var originLat = bb.TopLeft.Latitude - bb.TopLeft.Latitude % deltaLatitudeDegree;
                origin = new LatLon(originLat, originLon);
            }
            else
            {
                // With a positive step the origin is moved up by gridHeight-1 steps from the
                // snapped bottom corner.
                var originLat = bb.BottomLeft.Latitude - bb.BottomLeft.Latitude % deltaLatitudeDegree + (gridHeight - 1) * deltaLatitudeDegree;
                origin = new LatLon(originLat, originLon);
            }
            return new GridDefinition()
            {
                DeltaLatitudeDegree = deltaLatitudeDegree,
                DeltaLongitudeDegree = deltaLongitudeDegree,
                GridSize = new Size2D(gridWidth, gridHeight), Origin = origin
            };
        }

        /// <summary>
        /// Width counts longitude points and Height counts latitude points.
        /// </summary>
        public Size2D GridSize { get; private set; }

        public BoundingBox BoundingBox
        {
            get
            {
                BoundingBox bb;
                // The bounds span the first to the last point, hence Height-1 and Width-1 steps,
                // not Height and Width.
                if (DeltaLatitudeDegree < 0)
                {
                    var TL = Origin;
                    var BR = LatLon.FromLatLonDegree(TL.Latitude + (GridSize.Height-1) * DeltaLatitudeDegree, TL.Longitude + (GridSize.Width-1) * DeltaLongitudeDegree);
                    bb = BoundingBox.CreateFromPositionsAndCheck(TL, BR);
                }
                else
                {
                    // On this branch the latitude is advanced from the origin by a positive step,
                    // yet the result is named bottom-left and the origin top-right.
                    var BL = new LatLon(Origin.Latitude + (GridSize.Height - 1) * DeltaLatitudeDegree, Origin.Longitude);
                    var TR = new LatLon(Origin.Latitude, BL.Longitude + (GridSize.Width - 1) * DeltaLongitudeDegree);
                    bb = BoundingBox.CreateFromPositionsAndCheck(BL, TR);
                }
                return bb;
            }
        }

        /// <summary>
        /// Returns true if this grid is included in biggerGrid, and if this grid is matching the resolution of biggerGrid.
        /// </summary>
        public bool CheckMatchingGrid2(GridDefinition biggerGrid)
        {
            // Every point of biggerGrid inside this grid's box must coincide, within IsNear
            // tolerance, with some point of this grid; points outside the box are skipped.
            var smBB = this.BoundingBox;

            // test for longitudes
            for (int j = 0; j < biggerGrid.GridSize.Width; j++)
            {
                var pos = biggerGrid.Origin.Longitude + j * biggerGrid.DeltaLongitudeDegree;

                // worst matching first check
                if (pos < smBB.TopLeft.Longitude || pos > smBB.TopRight.Longitude)
                {
                    continue;
                }

                bool match = false;

                // search for worst case : loop over all the points (1d)
                for (int i = 0; i < GridSize.Width; i++)
                {
                    // Linear scan over this grid's columns, so the cost is the product of both
                    // widths.
                    if (MELNERIOMath.IsNear(Origin.Longitude + i * DeltaLongitudeDegree, pos))
                    {
                        match = true;
                        break; // found
                    }
                }

                if (!match)
                {
                    return false;
                }
            }

            // test for latitudes

            for (int j = 0; j < biggerGrid.GridSize.Height; j++)
            {
                var pos = biggerGrid.Origin.Latitude + j * biggerGrid.DeltaLatitudeDegree;

                // worst matching first check
                if (pos > smBB.TopLeft.Latitude || pos < smBB.BottomRight.Latitude)
                {
                    continue;
                }

                bool match = false;

                // search for worst case : loop over all the points (1d)
                for (int i = 0; i < GridSize.Height; i++)
                {
                    if (MELNERIOMath.IsNear(Origin.Latitude + i * DeltaLatitudeDegree, pos))
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the coefficients in the same order FromAffineProjection reads, with zero rotation
        /// terms.
        /// </summary>
        public AffineProjection GetAffineProjection()
        {
            return new AffineProjection(new double[] {
                Origin.Longitude, DeltaLongitudeDegree, 0,
                Origin.Latitude,0, DeltaLatitudeDegree
            });
        }
    }
}
