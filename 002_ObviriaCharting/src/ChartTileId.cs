/*
 * Identifies a chart tile by its source and tile key. Equality and hashing are by value over the
 * key's level, X and Y and the source, and the operators accept nulls.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using System;

namespace Obviria.Charting
{
    class ChartTileId : IEquatable<ChartTileId>
    {
        /// <summary>
        /// Public and writable. It must not change while the id sits in a hash-based collection,
        /// because the hash is computed from it.
        /// </summary>
        public VirtualEarthTileKey Key;

        public ChartSource Source;

        public bool Equals(ChartTileId other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Only level, X and Y of the key are compared; any other member of the key is ignored.
            return Key.Level == other.Key.Level &&
                Key.TileX == other.Key.TileX &&
                Key.TileY == other.Key.TileY &&
                Source == other.Source;
        }

        public override int GetHashCode()
        {
            // Sums the fields Equals compares, so equal ids hash alike. For example, level 3, X 4,
            // Y 5 and source value 1 give 3+4+5+1000+2000 = 3012.
            return Key.Level + Key.TileX + Key.TileY + (int)Source * 1000 + 2000;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ChartTileId);
        }

        public static bool operator ==(ChartTileId left, ChartTileId right)
        {
            // Two nulls compare equal; a null on only one side compares unequal.
            if (ReferenceEquals(left, right))
                return true;

            if (left is null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(ChartTileId left, ChartTileId right)
        {
            if (ReferenceEquals(left, right))
                return false;

            if (left is null)
                return true;

            return !left.Equals(right);
        }
    }
}
