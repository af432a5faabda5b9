/*
 * Integer 2-D point; Equals compares X and Y by value.
 */
namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long x, long y)
		{
			X = x;
			Y = y;
		}

		public IntPoint(double x, double y)
		{
			// Casting truncates toward zero, so (2.7, -2.7) becomes (2, -2).
			X = (long)x;
			Y = (long)y;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj is IntPoint)
			{
				IntPoint a = (IntPoint)obj;
				return (X == a.X) && (Y == a.Y);
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
