/*
 * Target platforms by fixed numeric values, with Undefined as the zero default.
 */
namespace MELNERIO.Mobile.Business
{
	public enum Plateform
	{
		Undefined = 0,
		Android = 1,
		iOS = 2,
		WindowsPhone = 3,
	};
}
