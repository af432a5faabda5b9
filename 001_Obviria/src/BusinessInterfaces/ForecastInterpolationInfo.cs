/*
 * Describes an interpolation as a list of matrix points with weights. The sum of the weights
 * serves as the divider, and the projection of the attached matrix gives an approximate pixel
 * size.
 */
using Obviria.Core;
using System.Collections.Generic;
using System.Linq;


namespace Obviria.BusinessInterfaces
{
	public class PointAndCoef
	{
		public Point2D MatrixPoint;
		public float   Coef;
		
		public PointAndCoef()
		{

		}
	}

	public class InterpolationInfo : List<PointAndCoef>
	{
		public float CoefDivider
		{
			get
			{
				// An empty list sums to 0.
				float sum = this.Sum(x => x.Coef);
				return sum;
			}
		}

		public DataMatrix Matrix { get; set; }

		public ReefExplorer.Distance AppromixatePixelSize {
			get {
				// Casting to object makes this a plain reference null test that bypasses any ==
				// overload. With no matrix or projection the result is Distance.Empty; otherwise
				// the size is measured at the middle row, e.g. row 50 of a 100-row matrix.
				if ((object)Matrix?.Projection==null) 
					return ReefExplorer.Distance.Empty;
				else
					return ReefExplorer.Distance.FromMeter(Matrix.Projection.GetApproximatePixelSizeMeter(Matrix.Height / 2));
			}
		}
	}
}
