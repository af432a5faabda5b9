/*
 * Plain settings container with no behavior. No constructor creates the lists, so SpotFIDs and
 * SwellPeriods stay null until a caller assigns them.
 */
using System.Collections.Generic;

using ReefExplorer;

namespace Obviria.BusinessObjects;

public class SwanizeOptions
{
	public List<int> SpotFIDs
	{
		get;
		set;
	}

	public Angle DirectionResolution
	{
		get;
		set;
	}

	public List<Duration> SwellPeriods
	{
		get;
		set;
	}

	public float SwellSpreading
	{
		get;
		set;
	}

	public bool OutputOnlySectors
	{
		get;
		set;
	}

	public bool ForceAnalysisCreation
	{
		get;
		set;
	}

	public bool UploadSwellAnalysis
	{
		get;
		set;
	}

	public int DataModelFID
	{
		get;
		set;
	}
}
