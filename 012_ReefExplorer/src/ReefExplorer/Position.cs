/*
 * Stores a location as planar X/Y meters. Y is the latitude in radians times FastMath.RadToMeter,
 * and X is the longitude times the same scale multiplied by the cosine of the latitude. Every
 * lat/lon factory funnels into FromLatLonRadian, and ToLatLon inverts that mapping. Distance,
 * Bearing and EstimatePosition all work on this flat plane rather than on a sphere. The point
 * (0,0) doubles as Empty, and two string forms turn a position back into degrees and decimal
 * minutes with hemisphere letters.
 */
using System;
using System.Diagnostics;
using Obviria.Core;

namespace ReefExplorer
{
	[DebuggerDisplay("{ToPositionString()} X={(int)X},Y={(int)Y}")]
	public struct Position
	{
		public static readonly Position DevantLaMaison = FromLatLonDegreeMinutes(43, 36.226, -1, 26.400);
		public static readonly Position BoutDeLImpasse = FromLatLonDegreeMinutes(43, 36.227, -1, 26.419);
		/// <summary>
		/// Empty is lat/lon 0,0, which projects to X=0, Y=0. Any position at that point also
		/// reports IsEmpty.
		/// </summary>
		public static readonly Position Empty = FromLatLonDegree(0, 0);

		const double MeterPerRad = FastMath.RadToMeter;

		public double X;
		public double Y;

		private Position(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}

		public static Position FromXY(
			double x,
			double y)
		{
			return new Position(x, y);
		}


		public static Position FromLatLonDegree(
			double latDeg,
			double lonDeg)
		{
			return FromLatLonRadian(
				FastMath.DegToRad(latDeg),
				FastMath.DegToRad(lonDeg));
		}

		public static Position FromLatLonDegreeMinutesSeconds(
			int latDeg,
			double latMin,
			double latSec,
			int lonDeg,
			double lonMin,
			double lonSec)
		{
			// Each part is range-checked, and a plain Exception is thrown on failure. Minutes and
			// seconds must be non-negative because the sign comes from the degrees alone.
			if (lonDeg < -180)
				throw new Exception();

			if (latDeg < -90)
				throw new Exception();

			if (latMin < 0)
				throw new Exception();

			if (latSec < 0)
				throw new Exception();

			if (lonMin < 0)
				throw new Exception();

			if (lonSec < 0)
				throw new Exception();

			if (lonDeg > 180)
				throw new Exception();

			if (latDeg > 90)
				throw new Exception();
			
			if (latMin > 60)
				throw new Exception();

			if (latSec > 60)
				throw new Exception();

			if (lonMin > 60)
				throw new Exception();

			if (lonSec > 60)
				throw new Exception();

			double latDegDouble;
			// Minutes and seconds are added away from zero, and 0 degrees always takes the
			// positive branch. For example, -1° 30' 36" becomes -1.51°.
			if (latDeg >= 0)
				latDegDouble = latDeg + latMin / 60.0 + latSec / 3600.0;
			else
				latDegDouble = latDeg - latMin / 60.0 - latSec / 3600.0;

			double lonDegDouble;
			if (lonDeg >= 0)
				lonDegDouble = lonDeg + lonMin / 60.0 + lonSec / 3600.0;
			else
				lonDegDouble = lonDeg - lonMin / 60.0 - lonSec / 3600.0;

			return FromLatLonRadian(
				FastMath.DegToRad(latDegDouble),
				FastMath.DegToRad(lonDegDouble));
		}

		public static Position FromLatLonDegreeMinutes(
			int latDeg,
			double latMin,
			int lonDeg,
			double lonMin)
		{
			if (lonDeg < -180)
				throw new Exception();

			if (latDeg < -90)
				throw new Exception();

			if (latMin < 0)
				throw new Exception();

			if (lonMin < 0)
				throw new Exception();

			if (lonDeg > 180)
				throw new Exception();

			if (latDeg > 90)
				throw new Exception();

			if (latMin > 60)
				throw new Exception();

			if (lonMin > 60)
				throw new Exception();

			double latDegDouble;
			// Example: -1° 26.4' becomes -1 - 0.44 = -1.44°, not -0.56°.
			if (latDeg >= 0)
				latDegDouble = latDeg + latMin / 60.0;
			else
				latDegDouble = latDeg - latMin / 60.0;

			double lonDegDouble;
			if (lonDeg >= 0)
				lonDegDouble = lonDeg + lonMin / 60.0;
			else
				lonDegDouble = lonDeg - lonMin / 60.0;

			return FromLatLonRadian(
				FastMath.DegToRad(latDegDouble),
				FastMath.DegToRad(lonDegDouble));
		}

		public bool IsEmpty
		{
			get { return this.X == 0 && this.Y == 0; }
		}

		public static Position FromLatLonDegreeMinutes(
			int latDeg,
			int latMin,
			int lonDeg,
			int lonMin)
		{
			// This integer-minute overload forwards to the seconds form with zero seconds.
			return FromLatLonDegreeMinutesSeconds(latDeg, latMin, 0, lonDeg, lonMin, 0);
		}

		public static Position FromLatLonRadian(
			double latRad,
			double lonRad)
		{
			// Longitude is wrapped into [-π, π] by whole turns, so 200° becomes -160°. Latitude is
			// neither wrapped nor clamped.
			while (lonRad > Math.PI)
			{
				lonRad -= 2.0 * Math.PI;
			}

			while (lonRad < -Math.PI)
			{
				lonRad += 2.0 * Math.PI;
			}

			// X is scaled by cos(latitude), so one unit of X is about one meter east on the ground
			// at that latitude.
			double x = FastMath.Cos(latRad) * (lonRad * MeterPerRad);
			double y = latRad * MeterPerRad;

			return new Position(x, y);
		}

		public void ToLatLon(
			out Angle lat,
			out Angle lon)
		{
			// Latitude is recovered from Y first because it is needed to undo the cosine scaling
			// of X.
			double latRad = this.Y / MeterPerRad;
			lat = Angle.FromRad(latRad);
			lon = Angle.FromRad(
				X / (FastMath.Cos(latRad) * MeterPerRad));
		}

		public Distance Distance(
			Position other)
		{
			if (this.IsEmpty)
				return ReefExplorer.Distance.Empty;

			if (other.IsEmpty)
				return ReefExplorer.Distance.Empty;

			// Distance is a straight line on the flat X/Y plane, whose axes are already in meters.
			double xLen = (X - other.X) * (X - other.X);
			double yLen = (Y - other.Y) * (Y - other.Y);
			double totalLen = FastMath.Sqrt(xLen + yLen);

			return ReefExplorer.Distance.FromMeter(totalLen);
		}

		public Angle Bearing(
			Position other)
		{
			// https://gis.stackexchange.com/questions/55800/algorithm-to-calculate-the-bearing-between-two-points


			double dLon = (other.X - X);
			// Atan2 gives the counterclockwise angle from the +X (east) axis. Subtracting it from
			// π/2 turns it into a clockwise bearing from north, so a point due east gives π/2. The
			// result is not wrapped here, so a point due west gives -π/2.
			double b = FastMath.Atan2(other.Y - Y, dLon );
			b = Math.PI / 2.0 - b;

			return Angle.FromRad(b);
		}

		public Position EstimatePosition(
			Angle bearing,
			Distance distance)
		{
			// This reverses the Bearing conversion, turning the compass bearing back into a math
			// angle. The step is then laid out on the flat plane, with north as +Y and east as +X.
			double destinationRad = Math.PI / 2.0 - bearing.AngleRad;

			double nextPointX = X + FastMath.Cos(destinationRad) * distance.DistanceMeter;
			double nextPointY = Y + FastMath.Sin(destinationRad) * distance.DistanceMeter;

			return new Position(nextPointX, nextPointY);
		}

		public string FormatteForFile()
		{
			// Writes the raw projected meters to one decimal, not latitude and longitude.
			return this.X.ToString("f1") + ", " + this.Y.ToString("f1");
		}


		public string ToPositionString()
		{
			Angle lat;
			Angle lon;
			this.ToLatLon(out lat, out lon);

			double latDeg = lat.Degree;
			double lonDeg = lon.Degree;

			// Zero degrees counts as S or W because the test is strictly greater than zero.
			char latDirChar = latDeg > 0 ? 'N' : 'S';
			latDeg = latDeg > 0 ? latDeg : -latDeg;
			char lonDirChar = lonDeg > 0 ? 'E' : 'W';
			lonDeg = lonDeg > 0 ? lonDeg : -lonDeg;

			// Whole degrees are split off and the fraction is turned into minutes; for example,
			// 43.6038° gives 43 and 36.228'.
			int latDegDp = (int)latDeg;
			latDeg -= latDegDp;
			latDeg *= 60;
			double latMinDp = latDeg;

			int lonDegDp = (int)lonDeg;
			lonDeg -= lonDegDp;
			lonDeg *= 60;
			double lonMinDp = lonDeg;

			string latDegStr = latDegDp.ToString();
			string latMinStr = latMinDp.ToString();
			string lonDegStr = lonDegDp.ToString();
			string lonMinStr = lonMinDp.ToString();

			string latMinStrShort = "";
			// Minutes are cut to the first seven characters of the default ToString output, which
			// truncates rather than rounds.
			for (int i = 0; i < latMinStr.Length && i < 7; ++i)
			{
				latMinStrShort += latMinStr[i];
			}
			string lonMinStrShort = "";
			for (int i = 0; i < lonMinStr.Length && i < 7; ++i)
			{
				lonMinStrShort += lonMinStr[i];
			}

			string latitudeStr = latDegStr + latDirChar + latMinStrShort;
            // Latitude is padded with spaces to ten characters, or gets one space if it is already
            // that long. This means a separator always comes before the longitude.
            if (latitudeStr.Length < 10)
			{
				while (latitudeStr.Length < 10)
				{
					latitudeStr += " ";
				}
			}
			else
			{
				latitudeStr += " ";
			}

			string longitudeStr = lonDegStr + lonDirChar + lonMinStrShort;

			return latitudeStr + longitudeStr;
		}

		public string ToPositionString2()
		{
			Angle lat;
			Angle lon;
			this.ToLatLon(out lat, out lon);

			double latDeg = lat.Degree;
			double lonDeg = lon.Degree;

			char latDirChar = latDeg > 0 ? 'N' : 'S';
			latDeg = latDeg > 0 ? latDeg : -latDeg;
			char lonDirChar = lonDeg > 0 ? 'E' : 'W';
			lonDeg = lonDeg > 0 ? lonDeg : -lonDeg;

			int latDegDp = (int)latDeg;
			latDeg -= latDegDp;
			latDeg *= 60;
			double latMinDp = latDeg;

			int lonDegDp = (int)lonDeg;
			lonDeg -= lonDegDp;
			lonDeg *= 60;
			double lonMinDp = lonDeg;

			string latDegStr = latDegDp.ToString();
			// This variant rounds minutes to four decimals with f4 and pads the latitude to eleven
			// characters instead of truncating.
			string latMinStr = latMinDp.ToString("f4");
			string lonDegStr = lonDegDp.ToString();
			string lonMinStr = lonMinDp.ToString("f4");

			string latitudeStr = latDegStr + latDirChar + latMinStr;
			while (latitudeStr.Length < 11)
			{
				latitudeStr += " ";
			}

			string longitudeStr = lonDegStr + lonDirChar + lonMinStr;

			return latitudeStr + longitudeStr;
		}


	}
}
