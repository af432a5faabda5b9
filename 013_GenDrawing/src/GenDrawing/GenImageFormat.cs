/*
 * Names image file formats as enum values numbered from zero in order.
 */
namespace GenDrawing
{
	public enum GenImageFormat
	{
		Bmp,
		Emf,
		Exif,
		Gif,
		Icon,
		Jpeg,
		Png,
		Tiff,
		Wmf
	}
}
