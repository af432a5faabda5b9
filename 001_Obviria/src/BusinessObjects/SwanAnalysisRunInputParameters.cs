/*
 * Collects the inputs for one SWAN analysis run. These are the swell to model, the grid sizing,
 * the zone levels to compute, the output data types and the bottom and coast settings. The dialog
 * view model edits an instance of this class through its properties.
 */
using System.Collections.Generic;

using Obviria.Core;

using ReefExplorer;

namespace Obviria.BusinessObjects;

public class SwanAnalysisRunInputParameters
{
	/// <summary>
	/// Defaults are no zone levels, oversample 1, forced bottom altitude 0, empty direction
	/// increment and coast influence, and output of wave height and direction.
	/// ComputationalGridSize and LowerBottomLevelMeter keep 0 because nothing sets them here.
	/// </summary>
	public SwanAnalysisRunInputParameters()
	{
		SwanLevels = new HashSet<SwanZoneLevel>();
		ForcedBottomAltitude = 0.0f;
		OutputGridOversample = 1;
		SwellDirectionIncrement = ReefExplorer.Angle.Empty;
		OutputTypes = new List<DataTypeAlternatives>(new DataTypeAlternatives[2] { DataTypeAlternatives.GlobalWaveHeight, DataTypeAlternatives.GlobalWaveDirection });
		CoastInfluence = ReefExplorer.Distance.Empty;
	}

	public string Name
	{
		get;
		set;
	}

	public int DataModelFID
	{
		get;
		set;
	}

	public SwellDefinition SwellDefinition
	{
		get;
		set;
	}

	public int OutputGridOversample
	{
		get;
		set;
	}

	public int ComputationalGridSize
	{
		get;
		set;
	}

	public Angle SwellDirectionIncrement
	{
		get;
		set;
	}

	public List<DataTypeAlternatives> OutputTypes
	{
		get;
		set;
	}

	public float LowerBottomLevelMeter
	{
		get;
		set;
	}

	public float ForcedBottomAltitude
	{
		get;
		set;
	}

	public HashSet<SwanZoneLevel> SwanLevels
	{
		get;
		set;
	}

	public LatLon CenterOfZone
	{
		get;
		set;
	}

	public int SpotFID
	{
		get;
		set;
	}

	public ReefExplorer.Distance CoastInfluence
	{
		get;
		set;
	}
}
