/*
 * Pairs a grid definition with its zone level. Both are set once in the constructor and have
 * private setters.
 */
using Obviria.Core;

namespace Obviria.BusinessObjects;

[System.Diagnostics.DebuggerDisplay("Level={Level}")]
public class SwanZone
{
	public GridDefinition GridDefinition { get; private set; }

	public SwanZoneLevel Level { get; private set; }

	public SwanZone(GridDefinition gridDef, SwanZoneLevel level)
	{
		GridDefinition = gridDef;
		Level = level;
	}
}
