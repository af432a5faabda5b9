/*
 * Holds the inputs and outputs of one SWAN computation. Inputs are the swell, the zone level, the
 * area and the centre. Outputs are the height and direction matrices and two file texts. Equality
 * is by value across all of these, comparing matrices with IsSame at zero tolerance, and the
 * operators route through Equals.
 */
using ReefExplorer;

using Obviria.Core;

namespace Obviria.BusinessObjects;

[System.Diagnostics.DebuggerDisplay("Level:{Zone} InputSwell:dir={Swell.Direction.Degree} hs={Swell.Height} p={Swell.Period} SwellOutputMinMax:{MatrixSwellHeight.MinMax.Min}/{MatrixSwellHeight.MinMax.Max}")]
public class SwanRun : System.IEquatable<SwanRun>
{
	public SwellDefinition Swell
	{
		get;
		set;
	}

	public SwanZoneLevel Zone
	{
		get;
		set;
	}

	public BoundingBox BoudingBox
	{
		get;
		set;
	}

	public LatLon Center
	{
		get;
		set;
	}

	public DataMatrix MatrixSwellHeight
	{
		get;
		set;
	}

	public DataMatrix MatrixSwellDirection
	{
		get;
		set;
	}

	public string DotSwnFile
	{
		get;
		set;
	}

	public string DotPrtFile
	{
		get;
		set;
	}

	/// <summary>
	/// Builds a new list on every read, height first, skipping null matrices. The list holds 0, 1
	/// or 2 entries, and changing it does not change the run.
	/// </summary>
	public DataMatrixList Matrices
	{
		get
		{
			DataMatrixList dataMatrixList = new DataMatrixList();
			if ((object)MatrixSwellHeight != null)
			{
				dataMatrixList.Add(MatrixSwellHeight);
			}
			if ((object)MatrixSwellDirection != null)
			{
				dataMatrixList.Add(MatrixSwellDirection);
			}
			return dataMatrixList;
		}
	}

	/// <summary>
	/// Builds a fixed sample run for tests. Only the swell direction and the side length of the two
	/// square fake matrices can vary.
	/// </summary>
	public static SwanRun CreateTestSwanrun(float swellDirectionDegree = 45f, int matrixSize = 120)
	{
		return new SwanRun
		{
			BoudingBox = BoundingBox.CreateFromPositionsAndCheck(new LatLon(1.0, 1.0), new LatLon(23.0, 32.0)),
			Center = new LatLon(1.2, 2.3),
			MatrixSwellDirection = DataMatrix.CreateFakeMatrix(BoundingBox.CapbretonToSaintJean, new Size2D(matrixSize, matrixSize), 1f, 10f, DataTypeAlternatives.GlobalWaveDirection),
			MatrixSwellHeight = DataMatrix.CreateFakeMatrix(BoundingBox.CapbretonToSaintJean, new Size2D(matrixSize, matrixSize), 1f, 10f, DataTypeAlternatives.GlobalWaveHeight),
			Swell = new SwellDefinition(1.2f, 12.1f, ReefExplorer.Angle.FromDeg(swellDirectionDegree), 32.1f, 1f),
			DotPrtFile = "yeah",
			DotSwnFile = "toh",
			Zone = SwanZoneLevel.Km004
		};
	}

	/// <summary>
	/// Sums the centre coordinates with weighted swell height, period and direction, then takes the
	/// result modulo 5321 and truncates it. For example, centre (1.2, 2.3) with height 1.2, period
	/// 12.1 and 45° gives 3.5 + 6518.4 + 1488.3 + 5535 = 13545.2. That leaves 2903.2 after the
	/// modulo, so the hash is 2903. A negative sum stays negative through %.
	/// </summary>
	public override int GetHashCode()
	{
		return (int)((Center.Latitude + Center.Longitude + (double)(Swell.Height * 5432f) + (double)(Swell.Period * 123f) + Swell.Direction.Degree * 123.0) % 5321.0);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as SwanRun);
	}

	/// <summary>
	/// Cheap value fields are compared before the matrices. A matrix pair passes when both fields
	/// are the same reference, including both null, or when IsSame(other, true, 0f) holds. A null
	/// matrix on this side against a non-null one fails.
	/// </summary>
	public bool Equals(SwanRun other)
	{
		if ((object)other == null)
		{
			return false;
		}
		if ((object)this == (object)other)
		{
			return true;
		}
		if (Swell != other.Swell)
		{
			return false;
		}
		if (Zone != other.Zone)
		{
			return false;
		}
		if (BoudingBox != other.BoudingBox)
		{
			return false;
		}
		if (Center != other.Center)
		{
			return false;
		}
		if ((object)MatrixSwellHeight != (object)other.MatrixSwellHeight && ((object)MatrixSwellHeight == null || !MatrixSwellHeight.IsSame(other.MatrixSwellHeight, true, 0f)))
		{
			return false;
		}
		if ((object)MatrixSwellDirection != (object)other.MatrixSwellDirection && ((object)MatrixSwellDirection == null || !MatrixSwellDirection.IsSame(other.MatrixSwellDirection, true, 0f)))
		{
			return false;
		}
		if (DotSwnFile != other.DotSwnFile)
		{
			return false;
		}
		if (DotPrtFile != other.DotPrtFile)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false when exactly one side is null and true for the same reference, including both
	/// null. Otherwise the result comes from Equals.
	/// </summary>
	public static bool operator ==(SwanRun left, SwanRun right)
	{
		if (((object)left == null) != ((object)right == null))
		{
			return false;
		}
		if ((object)left == (object)right)
		{
			return true;
		}
		return left.Equals(right);
	}

	/// <summary>
	/// Returns false for the same reference and true when only left is null. A null right goes to
	/// Equals, which returns false, so the operator yields true.
	/// </summary>
	public static bool operator !=(SwanRun left, SwanRun right)
	{
		if ((object)left == (object)right)
		{
			return false;
		}
		if ((object)left == null)
		{
			return true;
		}
		return !left.Equals(right);
	}
}
