/*
 * Builds a set of nested grids around one position, one per SwanZoneLevel. The first grid spans
 * about 1 km, and each following level doubles the node spacing while keeping the same node count.
 * The constructor computes every level up front into a dictionary, and CreateSurfZone simply looks
 * a level up there. CreateFromBB uses this to pick a level whose grid fits inside a given bounding
 * box.
 */
using System;
using System.Collections.Generic;

using Obviria.Core;

namespace Obviria.BusinessObjects;

public class SwanZoneFactory
{
	private LatLon _Position;

	private Dictionary<SwanZoneLevel, SwanZone> _Zones;

	public SwanZoneFactory(LatLon position, Size2D gridSize)
	{
		_Position = position;
		_Zones = CreateZonesBoundingBoxes(_Position, gridSize);
	}

	public Dictionary<SwanZoneLevel, SwanZone> Zones => _Zones;

	/// <summary>
	/// Walks from the highest level down to 0 and stops at the first grid strictly smaller than bb
	/// in both latitude and longitude span, which is the largest one that fits. If none fits, the
	/// level-0 zone is returned.
	/// </summary>
	public static SwanZone CreateFromBB(BoundingBox bb, Size2D gridSize)
	{
		SwanZoneFactory swanZoneFactory = new SwanZoneFactory(bb.Center, gridSize);
		SwanZone swanZone = null;
		for (int levelIndex = (int)SwanZoneLevel.Last; levelIndex >= 0; levelIndex--)
		{
			SwanZoneLevel level = (SwanZoneLevel)levelIndex;
			swanZone = swanZoneFactory.CreateSurfZone(level);
			GridDefinition gridDefinition = swanZone.GridDefinition;
			BoundingBox boundingBox = gridDefinition.BoundingBox;
			if (boundingBox.SizeLongitude < bb.SizeLongitude && boundingBox.SizeLatitude < bb.SizeLatitude)
			{
				break;
			}
		}
		return swanZone;
	}

	public SwanZone CreateSurfZone(SwanZoneLevel level)
	{
		return _Zones[level];
	}

	private static Dictionary<SwanZoneLevel, SwanZone> CreateZonesBoundingBoxes(LatLon ll, Size2D gridSize)
	{
		Dictionary<SwanZoneLevel, SwanZone> dictionary = new Dictionary<SwanZoneLevel, SwanZone>();
		// A km is taken as 1000/111120 degrees of latitude, and longitude degrees are widened by
		// 1/cos(latitude). At 60° latitude, for example, a km spans twice as many longitude
		// degrees as latitude degrees.
		double oneKmInLatDegrees = 1000.0 / 111120.0;
		double cosLatitude = Math.Abs(Math.Cos(ll.Latitude * Math.PI / 180.0));
		double oneKmInLonDegrees = oneKmInLatDegrees / cosLatitude;
		// Dividing by Width-1 and Height-1 places the first and last grid nodes on the box edges.
		// A grid dimension of 1 gives an infinite step.
		double lonStep = oneKmInLonDegrees / (double)(gridSize.Width - 1);
		double latStep = oneKmInLatDegrees / (double)(gridSize.Height - 1);
		BoundingBox boundingBox = BoundingBox.FromSinglePositionAndSize(ll, oneKmInLatDegrees, oneKmInLonDegrees);
		LatLon topLeft = boundingBox.TopLeft;
		for (int i = 0; i <= (int)SwanZoneLevel.Last; i++)
		{
			// The latitude step is passed negative so rows run south from the top-left corner.
			GridDefinition gridDef = GridDefinition.FromNumbers(topLeft, 0.0 - latStep, lonStep, gridSize);
			SwanZoneLevel swanZoneLevel = (SwanZoneLevel)i;
			SwanZone swanZone = new SwanZone(gridDef, swanZoneLevel);
			dictionary[swanZoneLevel] = swanZone;
			// Moves the corner north and west by half the grid before the steps double, so each
			// level keeps the previous centre for odd grid sizes. With Width 101, the old centre
			// lies 50 old steps from the edge. The new edge is 50 old steps further west, and the
			// new centre is 50 new steps, or 100 old steps, from it.
			topLeft = new LatLon(topLeft.Latitude + latStep * (double)(gridSize.Height / 2), topLeft.Longitude - lonStep * (double)(gridSize.Width / 2));
			lonStep *= 2.0;
			latStep *= 2.0;
		}
		return dictionary;
	}
}
