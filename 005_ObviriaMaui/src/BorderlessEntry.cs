/*
 * Declares an Entry subclass that adds no behavior of its own.
 */
namespace Obviria.Maui
{
	public class BorderlessEntry : Entry
	{
		public BorderlessEntry()
		{

		}
	}
}
