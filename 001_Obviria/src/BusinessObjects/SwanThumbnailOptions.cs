/*
 * Holds a spot FID, an output folder path and a verbose flag.
 */
namespace Obviria.BusinessObjects;

public class SwanThumbnailOptions
{
	public int SpotFID
	{
		get;
		set;
	}

	public string OutputFolder
	{
		get;
		set;
	}

	public bool Verbose
	{
		get;
		set;
	}
}
