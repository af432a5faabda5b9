namespace GenDrawing
{
	/// <summary>
	/// Explicit numeric values keep each format's number fixed if entries are reordered.
	/// </summary>
	public enum GenPixelFormat
	{
		//
		// Summary:
		//     The pixel format is undefined.
		Undefined = 0,
		//
		// Summary:
		//     Specifies that the format is 24 bits per pixel; 8 bits each are used for the red,
		//     green, and blue components.
		RGB24 = 1,
		//
		// Summary:
		//     Specifies that the format is 32 bits per pixel; 8 bits each are used for the red,
		//     green, blue, and alpha components.
		RGBA32 = 2,
		//
		// Summary:
		//     Specifies that the format is 48 bits per pixel. The red, green, and blue color
		//     components each use 16 bits.
		RGB48 = 3,
		Format24bppRgb = RGB24,
		Format32bppArgb = RGBA32,
		Format32bppPArgb = RGBA32
	}
}
