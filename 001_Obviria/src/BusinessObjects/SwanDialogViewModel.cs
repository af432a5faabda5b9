/*
 * Flattens a SwanAnalysisRunInputParameters into simple dialog-friendly properties that read and
 * write straight through to it. Swell values are never changed in place. Each setter swaps in a
 * copied SwellDefinition that carries the new value. Optional values are translated to plain
 * numbers: an empty angle reads as 0 and an empty distance as -1. Each zone level in the
 * parameters' set is shown as its own boolean. ShowResults is the only state held on the view
 * model itself.
 */
using System.Collections.Generic;

using Obviria.Core;

using ReefExplorer;

namespace Obviria.BusinessObjects;

public class SwanDialogViewModel
{
	public SwanDialogViewModel()
	{
		// Every forwarding property below goes through this object, so assigning a different
		// InputParameters redirects all of them at once.
		InputParameters = new SwanAnalysisRunInputParameters();
	}

	public SwanAnalysisRunInputParameters InputParameters
	{
		get;
		set;
	}

	public string Name
	{
		get
		{
			return InputParameters.Name;
		}
		set
		{
			InputParameters.Name = value;
		}
	}

	public float SwellHeight
	{
		get
		{
			return InputParameters.SwellDefinition.Height;
		}
		set
		{
			// Replaces the whole SwellDefinition with a copy that holds the new height, so period,
			// direction and spreading carry over from the current definition.
			InputParameters.SwellDefinition = InputParameters.SwellDefinition.CloneAndSetHeight(value);
		}
	}

	public float SwellPeriod
	{
		get
		{
			return InputParameters.SwellDefinition.Period;
		}
		set
		{
			InputParameters.SwellDefinition = InputParameters.SwellDefinition.CloneAndSetPeriod(value);
		}
	}

	public float SwellDirection
	{
		get
		{
			// The getter returns Direction.Degree180 cast to float, while the setter builds the
			// angle from plain degrees with Angle.FromDeg.
			return (float)InputParameters.SwellDefinition.Direction.Degree180;
		}
		set
		{
			InputParameters.SwellDefinition = InputParameters.SwellDefinition.CloneAndSetDirection(ReefExplorer.Angle.FromDeg(value));
		}
	}

	public float SwellSpreading
	{
		get
		{
			return InputParameters.SwellDefinition.Spreading;
		}
		set
		{
			InputParameters.SwellDefinition = InputParameters.SwellDefinition.CloneAndSetSpreading(value);
		}
	}

	public int OutputGridOversample
	{
		get
		{
			return InputParameters.OutputGridOversample;
		}
		set
		{
			InputParameters.OutputGridOversample = value;
		}
	}

	public int ComputationalGridSize
	{
		get
		{
			return InputParameters.ComputationalGridSize;
		}
		set
		{
			InputParameters.ComputationalGridSize = value;
		}
	}

	/// <summary>
	/// A value of 0 means a single direction. It is stored as Angle.Empty, and an empty angle reads
	/// back as 0. Any other value, e.g. 15, is stored as a 15-degree angle and read back as its
	/// Degree truncated to int.
	/// </summary>
	public int MultipleRunsEveryDegree
	{
		get
		{
			if (InputParameters.SwellDirectionIncrement.IsEmpty)
			{
				return 0;
			}
			return (int)InputParameters.SwellDirectionIncrement.Degree;
		}
		set
		{
			if (value == 0)
			{
				InputParameters.SwellDirectionIncrement = ReefExplorer.Angle.Empty;
			}
			else
			{
				InputParameters.SwellDirectionIncrement = ReefExplorer.Angle.FromDeg(value);
			}
		}
	}

	public List<DataTypeAlternatives> OutputTypes
	{
		get
		{
			return InputParameters.OutputTypes;
		}
		set
		{
			InputParameters.OutputTypes = value;
		}
	}

	public float LowerBottomLevelMeter
	{
		get
		{
			return InputParameters.LowerBottomLevelMeter;
		}
		set
		{
			InputParameters.LowerBottomLevelMeter = value;
		}
	}

	public float ForcedBottomAltitude
	{
		get
		{
			return InputParameters.ForcedBottomAltitude;
		}
		set
		{
			InputParameters.ForcedBottomAltitude = value;
		}
	}

	/// <summary>
	/// Each ZoneNNN flag mirrors whether one SwanZoneLevel is in SwanLevels. Setting true when the
	/// level is already present, or false when it is absent, leaves the set unchanged, because
	/// HashSet Add and Remove ignore duplicates and missing items.
	/// </summary>
	public bool Zone001
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km001);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km001);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km001);
			}
		}
	}

	public bool Zone002
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km002);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km002);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km002);
			}
		}
	}

	public bool Zone004
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km004);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km004);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km004);
			}
		}
	}

	public bool Zone008
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km008);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km008);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km008);
			}
		}
	}

	public bool Zone016
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km016);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km016);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km016);
			}
		}
	}

	public bool Zone032
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km032);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km032);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km032);
			}
		}
	}

	public bool Zone065
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km065);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km065);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km065);
			}
		}
	}

	public bool Zone130
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km130);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km130);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km130);
			}
		}
	}

	public bool Zone260
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km260);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km260);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km260);
			}
		}
	}

	public bool Zone500
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km500);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km500);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km500);
			}
		}
	}

	public bool Zone1000
	{
		get
		{
			return InputParameters.SwanLevels.Contains(SwanZoneLevel.Km1000);
		}
		set
		{
			if (value)
			{
				InputParameters.SwanLevels.Add(SwanZoneLevel.Km1000);
			}
			else
			{
				InputParameters.SwanLevels.Remove(SwanZoneLevel.Km1000);
			}
		}
	}

	/// <summary>
	/// Returns -1 for "no coast influence". The setter stores Distance.Empty for any value not
	/// above 0, including 0, -1 and NaN, so writing 0 reads back as -1. Writing 250 stores 250 m
	/// and reads back as 250.
	/// </summary>
	public double CoastInfluenceMeter
	{
		get
		{
			if (!InputParameters.CoastInfluence.IsEmpty)
			{
				return InputParameters.CoastInfluence.DistanceMeter;
			}
			return -1.0;
		}
		set
		{
			if (value > 0.0)
			{
				InputParameters.CoastInfluence = ReefExplorer.Distance.FromMeter(value);
			}
			else
			{
				InputParameters.CoastInfluence = ReefExplorer.Distance.Empty;
			}
		}
	}

	/// <summary>
	/// The only property not forwarded to InputParameters.
	/// </summary>
	public bool ShowResults
	{
		get;
		set;
	}

	/// <summary>
	/// Matches by DataTypeAlternatives.Name using ordinal, case-sensitive string equality. It
	/// returns false for a null list or when nothing matches. The loop scans every item even after
	/// a hit, so duplicate entries do not change the result.
	/// </summary>
	public bool ContainsType(string name)
	{
		if (OutputTypes == null)
		{
			return false;
		}
		bool result = false;
		foreach (DataTypeAlternatives outputType in OutputTypes)
		{
			if (outputType.Name == name)
			{
				result = true;
			}
		}
		return result;
	}
}
