namespace GenDrawing
{
	/// <summary>
	/// Alignment along one axis; the canvas passes separate values for x and for y, so Far means
	/// right or bottom.
	/// </summary>
	public enum GenStringAlignment
	{
		//
		// Summary:
		//     Specifies that the text is aligned near the layout origin (top left). For example,
		//     if the drawing direction is left-to-right and text is aligned near, then the
		//     text is aligned toward the left (top) of the layout rectangle. If the drawing
		//     direction is right-to-left, then the text is aligned toward the right (top) of
		//     the layout rectangle.
		Near = 0,
		//
		// Summary:
		//     Specifies that the text is aligned in the center of the layout rectangle.
		Center = 1,
		//
		// Summary:
		//     Specifies that the text is aligned far from the origin position of the layout
		//     rectangle (down and right).
		Far = 2,
		NEAR = Near,
		CENTER = Center
	}
}
