/*
 * Converts between geographic positions and pixel positions on square map tiles addressed by
 * column, row and level. VirtualEarthTileKey names one tile. It derives the tile's pixel corners,
 * parent, four children and string forms, and finds the keys that cover a bounding box.
 * VirtualEarthTile pairs a key with an output tile size and maps points inside that tile to LatLon
 * and back. Both use VirtualEarthTileSystem for the projection and work in key pixel space, where
 * X is the system's pixel X plus half the map size and each tile spans 256 pixels, so every
 * conversion adds or removes that half-map offset.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// Projects between a tile's own pixel grid, which runs from 0 to TileSize on each axis, and
    /// geographic positions; a TileSize other than 256 only rescales the grid.
    /// </summary>
    public class VirtualEarthTile : IMatrixProjection
    {
        public VirtualEarthTileKey Key { get; private set; }

        public int TileSize { get; private set; }

        public VirtualEarthTile(VirtualEarthTileKey key, int tileSize)
        {
            this.Key = key;
            this.TileSize = tileSize;
        }

        /// <summary>
        /// Scales the point back to 256-pixel units, adds the tile's top-left key pixel and removes
        /// the half-map X offset before the tile system converts to degrees. With TileSize 512 and
        /// TileX 253, a point X of 100 becomes 50, then 50 + 64768 = 64818 key pixels, minus half
        /// the map size.
        /// </summary>
        public LatLon PointToPos(Point2DF pt)
        {
            float scale = this.TileSize / 256.0f;
            float y = pt.Y / scale + this.Key.TopLeftPixel.Y;
            double latitude, longitude;
            float dx = VirtualEarthTileSystem.MapSize(this.Key.Level) * 0.5f;
            VirtualEarthTileSystem.PixelXYToLatLong(pt.X / scale + this.Key.TopLeftPixel.X - dx, y, this.Key.Level, out latitude, out longitude);
            return LatLon.FromLatLonDegree(latitude, longitude);
        }

        /// <summary>
        /// Rounds the floating result of PosToPointF to whole pixels.
        /// </summary>
        public Point2D PosToPoint(LatLon position)
        {
            return PosToPointF(position).ToPoint2DRound();
        }

        /// <summary>
        /// Inverse of PointToPos: takes the system pixel, adds half the map size to reach key pixel
        /// space, subtracts the tile's top-left corner and multiplies by TileSize / 256. Nothing is
        /// clamped, so positions outside the tile give coordinates below 0 or above TileSize.
        /// </summary>
        public Point2DF PosToPointF(LatLon position)
        {
            float scale = this.TileSize / 256.0f;
            float fx, fy;
            VirtualEarthTileSystem.LatLongToPixelXY(position.Latitude, position.Longitude, this.Key.Level, out fx, out fy);

            float dx = VirtualEarthTileSystem.MapSize(this.Key.Level) * 0.5f;

            float x = (fx - this.Key.TopLeftPixel.X + dx) * scale;
            float y = (fy - this.Key.TopLeftPixel.Y) * scale;
            return new Point2DF(x, y);
        }

        /// <summary>
        /// Measures the latitude span of one pixel row at column 0 and converts it to metres at 60
        /// arc minutes per degree and 1852 metres per minute, so only the north-south size is
        /// measured. A span of 0.0001 degrees gives 0.0001 * 60 * 1852 ≈ 11.1 metres.
        /// </summary>
        public double GetApproximatePixelSizeMeter(int yInGrid)
        {
            LatLon pt1 = this.PointToPos(new Point2DF(0, yInGrid));
            LatLon pt2 = this.PointToPos(new Point2DF(0, yInGrid + 1));
            return Math.Abs(pt1.Latitude - pt2.Latitude) * 60.0 * 1852.0;
        }

        public double[] Coefficients
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Built from the geographic positions of the tile's pixel corners (0, 0) and (TileSize,
        /// TileSize).
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                LatLon ptTL = this.PointToPos(new Point2DF(0, 0));
                LatLon ptBR = this.PointToPos(new Point2DF(this.TileSize, this.TileSize));

                return BoundingBox.CreateFromPositionsAndCheck(ptTL, ptBR);
            }
        }

        /// <summary>
        /// Scans levels 0 to 22 and keeps the level whose ground resolution at this latitude is
        /// nearest to pixelScaleMeter. The strict comparison keeps the lower level on a tie.
        /// </summary>
        public static int GetBestLevel(double latitudeDegre, double pixelScaleMeter)
        {
            int bestLevel = 0;
            double bestResolution = VirtualEarthTileSystem.GroundResolution(latitudeDegre, bestLevel);

            for (int i = 0; i <= 22; i++)
            {
                double res = VirtualEarthTileSystem.GroundResolution(latitudeDegre, i);

                if (Math.Abs(res - pixelScaleMeter) < Math.Abs(bestResolution - pixelScaleMeter))
                {
                    bestLevel = i;
                    bestResolution = res;
                }
            }

            return bestLevel;
        }

        /// <summary>
        /// Passes straight through to the tile system's ground resolution for the given latitude
        /// and level.
        /// </summary>
        public static double GroundResolution(double latitudeDegre, int level)
        {
            return VirtualEarthTileSystem.GroundResolution(latitudeDegre, level);
        }
    }

    /// <summary>
    /// Identifies one tile by column, row and level; the values can be set only inside this class,
    /// and equality and hashing use all three together.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{NeutralKeyString}")]
    public class VirtualEarthTileKey : IEquatable<VirtualEarthTileKey>
    {
        public int TileX { get; private set; }
        public int TileY { get; private set; }
        public int Level { get; private set; }

        /// <summary>
        /// Each of these keys is the Parent of the one above it: 253 / 2 = 126 and 187 / 2 = 93
        /// give PaysBasque8, and so on down to level 5.
        /// </summary>
        public static readonly VirtualEarthTileKey PaysBasque9 = new VirtualEarthTileKey(253, 187, 9);

        public static readonly VirtualEarthTileKey PaysBasque8 = new VirtualEarthTileKey(126, 93, 8);

        public static readonly VirtualEarthTileKey PaysBasque7 = new VirtualEarthTileKey(63, 46, 7);

        public static readonly VirtualEarthTileKey PaysBasque6 = new VirtualEarthTileKey(31, 23, 6);

        public static readonly VirtualEarthTileKey PaysBasque5 = new VirtualEarthTileKey(15, 11, 5);

        public VirtualEarthTileKey(int tileX, int tileY, int level)
        {
            this.TileX = tileX;
            this.TileY = tileY;
            this.Level = level;
        }

        /// <summary>
        /// Decodes column, row and level from a quad key string through the tile system.
        /// </summary>
        public static VirtualEarthTileKey FromQuadKey(string quadKey)
        {
            int tileX, tileY, level;
            VirtualEarthTileSystem.QuadKeyToTileXY(quadKey, out tileX, out tileY, out level);
            return new VirtualEarthTileKey(tileX, tileY, level);
        }
        public override string ToString()
        {
            return this.NeutralKeyString;
        }

        /// <summary>
        /// Column, row and level joined by underscores: (253, 187, 9) gives "253_187_9".
        /// </summary>
        public string NeutralKeyString
        {
            get
            {
                return this.TileX.ToString() + "_" + this.TileY + "_" + this.Level.ToString();
            }
        }

        /// <summary>
        /// Same parts in reverse order: (253, 187, 9) gives "9_187_253".
        /// </summary>
        public string NeutralKeyString_LYX
        {
            get
            {
                return this.Level.ToString() + "_" + this.TileY + "_" + this.TileX.ToString();
            }
        }


        /// <summary>
        /// Encodes the key as a quad key, the form FromQuadKey reads back.
        /// </summary>
        public string VirtualEarthKeyString
        {
            get
            {
                return VirtualEarthTileSystem.TileXYToQuadKey(this.TileX, this.TileY, this.Level);
            }
        }


        /// <summary>
        /// Builds a query string with z = 18 - Level and a row mirrored around half the tile count.
        /// The expression 2 &lt;&lt; (17 - z) equals 2 to the power Level; it is halved, then TileY
        /// and 1 are subtracted. For (253, 187, 9), z = 9 and y = 256 - 187 - 1 = 68, giving
        /// "x=253&amp;y=68&amp;z=9".
        /// </summary>
        public string YahooKeyString
        {
            get
            {
                int z = 18 - this.Level;
                int y = (2 << (17 - z)) / 2 - this.TileY - 1;
                return "x=" + this.TileX.ToString() + "&y=" + y.ToString() + "&z=" + z.ToString();
            }
        }

        /// <summary>
        /// Path of level, column and row with a .pbf extension, for example "/9/253/187.pbf".
        /// </summary>
        public string MapBoxKey
        {
            get
            {
                return string.Format("/{0}/{1}/{2}.pbf", this.Level, this.TileX, this.TileY);
            }
        }

        /// <summary>
        /// Key pixel corners at 256 pixels per tile, independent of any VirtualEarthTile.TileSize;
        /// BottomRightPixel is the top-left pixel of the diagonal neighbour.
        /// </summary>
        public Point2D TopLeftPixel
        {
            get
            {
                return new Point2D { X = this.TileX * 256, Y = this.TileY * 256 };
            }
        }

        public Point2D BottomRightPixel
        {
            get
            {
                return new Point2D { X = (this.TileX + 1) * 256, Y = (this.TileY + 1) * 256 };
            }
        }



        /// <summary>
        /// Halves column and row with integer division, so (253, 187, 9) and (252, 186, 9) share
        /// the parent (126, 93, 8). Level 0 has no parent and throws.
        /// </summary>
        public VirtualEarthTileKey Parent
        {
            get
            {
                if (this.Level == 0)
                {
                    throw new Exception();
                }
                else
                {
                    return new VirtualEarthTileKey(this.TileX / 2, this.TileY / 2, this.Level - 1);
                }
            }
        }

        /// <summary>
        /// Weighted float sum truncated to int. Equal keys always give equal hashes, and distinct
        /// keys may collide.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(TileX * 1.232323f + TileY * 25.345543f + Level * 342.523f);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as VirtualEarthTileKey);
        }

        /// <summary>
        /// Null is unequal and the same instance is equal; otherwise all three numbers must match.
        /// </summary>
        public bool Equals(VirtualEarthTileKey other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            return this.TileX == other.TileX && this.TileY == other.TileY && this.Level == other.Level;
        }

        /// <summary>
        /// The reference check covers two nulls as equal. A null left with a non-null right is
        /// unequal, and every other case defers to Equals.
        /// </summary>
        public static bool operator ==(VirtualEarthTileKey left, VirtualEarthTileKey right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (((object)left) == null)
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Mirror of ==, returning the negated result in each case.
        /// </summary>
        public static bool operator !=(VirtualEarthTileKey left, VirtualEarthTileKey right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return false;
            }

            if (((object)left) == null)
            {
                return true;
            }

            return !left.Equals(right);
        }


        /// <summary>
        /// Lists the keys row by row, left to right, between the corner keys from GetTileKeyBox.
        /// Columns at or past TileMapSize wrap back: with a TileMapSize of 4, columns 3 to 4 yield
        /// tile columns 3 and 0.
        /// </summary>
        public static List<VirtualEarthTileKey> GetTileKeysFromBoundingBox(BoundingBox bb, int level)
        {

            List<VirtualEarthTileKey> list = new List<VirtualEarthTileKey>();

            int TileMapSize = VirtualEarthTileSystem.TileMapSize(level);

            VirtualEarthTileKey tl;
            VirtualEarthTileKey br;
            VirtualEarthTileKey.GetTileKeyBox(bb, level, out tl, out br);

            for (int y = tl.TileY; y <= br.TileY; y++)
            {
                for (int x = tl.TileX; x <= br.TileX; x++)
                {
                    int tileX = x;
                    if (tileX >= TileMapSize)
                    {
                        tileX -= TileMapSize;
                    }

                    list.Add(new VirtualEarthTileKey(tileX, y, level));
                }
            }

            return list;
        }

        /// <summary>
        /// Finds the corner tiles of a box. The bottom row is clamped to the last row. When the
        /// bottom-right column lies left of the top-left one, the box is taken to wrap around, and
        /// TileMapSize is added to keep the x range increasing. That column can then exceed the
        /// map, and GetTileKeysFromBoundingBox wraps it back.
        /// </summary>
        public static void GetTileKeyBox(BoundingBox bb, int level, out VirtualEarthTileKey tl, out VirtualEarthTileKey br)
        {
            int TileMapSize = VirtualEarthTileSystem.TileMapSize(level);

            tl = FromPosition(bb.TopLeft, level);
            br = FromPosition(bb.BottomRight, level);

            if (br.TileY >= TileMapSize)
            {
                br.TileY = TileMapSize - 1;
            }

            if (br.TileX < tl.TileX)
            {
                int x = br.TileX + TileMapSize;
                br = new VirtualEarthTileKey(x, br.TileY, level);
            }

        }

        /// <summary>
        /// Shifts the system pixel X by half the map size into key pixel space, then truncates to
        /// int before dividing by 256: a key pixel of 64818.7 gives column 64818 / 256 = 253.
        /// </summary>
        public static VirtualEarthTileKey FromPosition(LatLon ll, int level)
        {
            float fx, fy;
            VirtualEarthTileSystem.LatLongToPixelXY(ll.Latitude, ll.Longitude, level, out fx, out fy);
            fx += VirtualEarthTileSystem.MapSize(level) / 2.0f;
            return new VirtualEarthTileKey((int)fx / 256, (int)fy / 256, level);
        }

        /// <summary>
        /// Geographic position of the tile's top-left corner.
        /// </summary>
        public LatLon PositionTL
        {
            get
            {
                return TileKeyToPos(this);
            }
        }

        /// <summary>
        /// The bottom-right corner is the top-left corner of the diagonal neighbour (TileX + 1,
        /// TileY + 1).
        /// </summary>
        public LatLon PositionBR
        {
            get
            {
                return VirtualEarthTileKey.TileKeyToPos(new VirtualEarthTileKey(this.TileX + 1, this.TileY + 1, this.Level));
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return Core.BoundingBox.CreateFromRawPositions(this.PositionTL, this.PositionBR);
            }
        }

        /// <summary>
        /// Converts the key's top-left corner to degrees. It subtracts half the tile count, in
        /// 256-pixel units, from the column to go from key pixels back to system pixels, the
        /// counterpart of the offset FromPosition adds.
        /// </summary>
        public static LatLon TileKeyToPos(VirtualEarthTileKey tileKey)
        {
            double latitude, longitude;
            int halfTileMapSize = VirtualEarthTileSystem.TileMapSize(tileKey.Level) / 2;
            VirtualEarthTileSystem.PixelXYToLatLong((tileKey.TileX - halfTileMapSize) * 256f, (tileKey.TileY) * 256f, tileKey.Level, out latitude, out longitude);
            return LatLon.FromLatLonDegree(latitude, longitude);
        }


        /// <summary>
        /// The four children at Level + 1, in the order top-left, top-right, bottom-left,
        /// bottom-right; each child's Parent has this key's values.
        /// </summary>
        public VirtualEarthTileKey[] Sons
        {
            get
            {
                return new VirtualEarthTileKey[]
                {
                    new VirtualEarthTileKey(this.TileX*2, this.TileY*2, this.Level + 1),
                    new VirtualEarthTileKey(this.TileX*2+1, this.TileY*2, this.Level + 1),
                    new VirtualEarthTileKey(this.TileX*2, this.TileY*2+1, this.Level + 1),
                    new VirtualEarthTileKey(this.TileX*2+1, this.TileY*2+1, this.Level + 1),
                };

            }

        }
    }
}
