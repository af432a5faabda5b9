/*
 * Stores one value of type T for sample points along each of the four sides of a bounding box.
 * Each point's latitude and longitude are derived from its side and index. Each side keeps
 * NumberOfPointsPerSide minus one values because its last point is the first point of the next
 * side, so each corner is stored once. Indexed access accepts only 0 <= index <
 * NumberOfPointsPerSide - 1 and throws ArgumentOutOfRangeException otherwise.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
	public class ConditionsAtBoundary<T>
	{
		private          BoundingBox    _BoundingBox;
		private          int            _NumberOfPointsPerSide;
		/// <summary>
		/// Holds one list per side, indexed by the Side value cast to int, so only Side values 0 to
		/// 3 can be stored.
		/// </summary>
		private readonly List<T>[]      _Items;

		public BoundingBox BoundingBox => _BoundingBox;
		public int NumberOfPointsPerSide => _NumberOfPointsPerSide;

		public ConditionsAtBoundary(BoundingBox boudingBox, int numberOfPointsPerSide, T defaultValue)
		{
			_BoundingBox           = boudingBox;
			_NumberOfPointsPerSide = numberOfPointsPerSide;

			// Every slot starts as the same defaultValue. With one point per side or fewer, the
			// lists stay empty.
			_Items = new List<T>[4];
			for (int side = 0; side < 4; side++)
			{
				_Items[side] = new List<T>();
				// We don't store points for the corners as they appear in 2 sides
				for (int j = 0; j < _NumberOfPointsPerSide-1; j++)
				{
					_Items[side].Add(defaultValue);
				}
			}
		}

		public LatLon GetPosition(Side side, int pointIndex)
		{
			// We don't store points for the corners as they appear in 2 sides
			if (pointIndex<0) throw new ArgumentOutOfRangeException("pointIndex must be >0");
			if (pointIndex >= _NumberOfPointsPerSide-1) throw new ArgumentOutOfRangeException("pointIndex must be < _NumberOfPointsPerSide");

			LatLon target;
			// Each side is walked clockwise from its starting corner: top from left to right,
			// right from top to bottom, bottom from right to left, left from bottom to top. Index
			// 0 of each side is therefore a corner.
			switch (side)
			{
				case Side.Top:
					target = new LatLon(_BoundingBox.TopDegree, _BoundingBox.LeftDegree + GetLinearDistanceForSide(Side.Top, pointIndex));
					break;
				case Side.Right:
					target = new LatLon(_BoundingBox.TopDegree - GetLinearDistanceForSide(Side.Right, pointIndex), _BoundingBox.RightDegree);
					break;
				case Side.Bottom:
					target = new LatLon(_BoundingBox.BottomDegree, _BoundingBox.RightDegree - GetLinearDistanceForSide(Side.Bottom, pointIndex));
					break;
				case Side.Left:
					target = new LatLon(_BoundingBox.BottomDegree + GetLinearDistanceForSide(Side.Left, pointIndex), _BoundingBox.LeftDegree);
					break;
				default:
					// An unknown side yields LatLon.Empty instead of throwing.
					target = LatLon.Empty;
					break;
			}

			return target;
		}
		
		public double GetLinearDistanceForSide(Side side, int pointIndex)
		{
			// We don't store points for the corners as they appear in 2 sides
			if (pointIndex<0) throw new ArgumentOutOfRangeException("pointIndex must be >0");
			if (pointIndex >= _NumberOfPointsPerSide-1) throw new ArgumentOutOfRangeException("pointIndex must be < _NumberOfPointsPerSide");
			double target;
			switch (side)
			{
				case Side.Top:
				case Side.Bottom:
					// The offset in degrees is a fraction of the side length; with 21 points per
					// side, index 5 gives 5/20 = 0.25 of SizeLongitude.
					target = pointIndex / (_NumberOfPointsPerSide - 1d) * _BoundingBox.SizeLongitude;
					break;
				case Side.Right:
				case Side.Left:
					target = pointIndex / (_NumberOfPointsPerSide - 1d) * _BoundingBox.SizeLatitude;
					break;
				default:
					// Returns -1 for a side outside the four cases.
					target = -1;
					break;
			}
			return target;
		}

		public List<T> ValuesForSide(Side side)
		{
			// Returns the stored list itself, so edits made through it change the stored values.
			return _Items[(int) side];
		}

		public T GetValue(Side side, int pointIndex)
		{
			// We don't store points for the corners as they appear in 2 sides
			if (pointIndex < 0) throw new ArgumentOutOfRangeException("pointIndex must be >0");
			if (pointIndex >= _NumberOfPointsPerSide - 1)
				throw new ArgumentOutOfRangeException("pointIndex must be < _NumberOfPointsPerSide");

			return _Items[(int) side][pointIndex];
		}

		public void SetValue(Side side, int pointIndex, T value)
		{
			// We don't store points for the corners as they appear in 2 sides
			if (pointIndex < 0) throw new ArgumentOutOfRangeException("pointIndex must be >0");
			if (pointIndex >= _NumberOfPointsPerSide - 1)
				throw new ArgumentOutOfRangeException("pointIndex must be < _NumberOfPointsPerSide");

			_Items[(int) side][pointIndex] = value;
		}


		public List<Tuple<LatLon, T>> GetAllValuesFromAllSidesClockwise()
		{
			var target = new List<Tuple<LatLon, T>>();
			// Goes through side values 0 to 3, each in its own walking order, and pairs every
			// stored value with its computed position.
			for (int sideInt = 0; sideInt < 4; sideInt++)
			{
				var side = (Side) sideInt;
				
				for (int pointIndex = 0; pointIndex < NumberOfPointsPerSide-1; pointIndex++)
				{
					var pos = GetPosition(side, pointIndex);
					var value = GetValue(side, pointIndex);

					target.Add(new Tuple<LatLon, T>(pos, value));
				}
			}

			return target;
		}
	}
}
