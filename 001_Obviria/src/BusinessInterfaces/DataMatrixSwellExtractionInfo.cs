/*
 * Keeps a floating-point matrix position and four slots of grid point, position and weight; Points
 * builds a new list holding only the slots whose weight is above zero.
 */
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;


namespace Obviria.BusinessInterfaces
{
	public class DataMatrixSwellExtractionInfo
	{
		public Point2DF              FloatPoint { get; private set; }
		public (Point2D,LatLon,float)[]  Quad       { get; private set; }
		public List<(Point2D, LatLon, float)> Points    { get { return Quad.Where(x => x.Item3 > 0f).ToList(); } }

		public DataMatrixSwellExtractionInfo(Point2DF floatPoint)
		{
			FloatPoint = floatPoint;
			Quad       = new (Point2D, LatLon, float)[4];
		}
	}
}
