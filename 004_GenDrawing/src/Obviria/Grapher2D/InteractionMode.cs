namespace Obviria.Grapher2D
{
	/// <summary>
	/// What a PolylineEditor lets the mouse do: nothing (view only), move points, or move and add points.
	/// </summary>
	public enum InteractionMode
	{
		View,
		Edit,
		EditAndAdd
	}
}
