/*
 * Lets the user hover, select, drag, add and delete points of a GrapherPolyline. Hit tests run in
 * screen space through the IProjection. The mouse handlers update the hovered and selected points
 * and raise Dirty, and Render then draws those markers plus the cursor's data coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Grapher2D
{
	public class PolylineEditor
	{
		GrapherPolyline _Polyline = null;
		BasicGraphPoint _PointSelected;
		BasicGraphPoint _PointHovered;
		InteractionMode _InteractionMode;
		int _PointAnchorSize = 8;
		IProjection _Projection;
		Point2DF _MousePosition;

		public event EventHandler Dirty;

		public PolylineEditor(IProjection projection, GrapherPolyline polyline)
		{
			this.Projection = projection;
			this.Polyline = polyline;
		}

		public IProjection Projection
		{
			get { return _Projection; }
			set { _Projection = value; }
		}

		public InteractionMode InteractionMode
		{
			get { return _InteractionMode; }
			set { _InteractionMode = value; }
		}

		public GrapherPolyline Polyline
		{
			private get { return _Polyline; }
			set { _Polyline = value; }
		}

		/// <summary>
		/// A point is hit when the cursor lies in a square of side _PointAnchorSize centered on its
		/// screen position. With size 8, a point at (100, 50) is hit for cursors from 96 to 104 in
		/// X and 46 to 54 in Y.
		/// </summary>
		private bool IsPointUnderCursor(BasicGraphPoint point, Point2DF cursor)
		{
			if (point == null)
				return false;

			var screenPoint = this.Projection.ToScreen(point.Position);
			var rect = new Rectangle2DF(screenPoint, new Size2DF(0, 0));
			rect.Inflate(this._PointAnchorSize / 2f, this._PointAnchorSize / 2f);
			return rect.Contains(cursor);
		}

		public void Render(Grapher grapher)
		{
			// Selected is drawn after hovered, so its square covers the round marker when both are
			// the same point.
			if (this._PointHovered != null)
				grapher.DrawPoint(this._PointHovered, Grapher.PointRenderingType.RoundFilled, 8, global::GenDrawing.GenColor.Red);

			if (this._PointSelected != null)
				grapher.DrawPoint(this._PointSelected, Grapher.PointRenderingType.SquareFilled, 8, global::GenDrawing.GenColor.DarkRed);

			// Labels the cursor position, rounded to two decimals, using the grapher's projection
			// rather than this editor's.
			if(!this._MousePosition.IsEmpty)
			{
				// draw trigo position
				var dataPos = grapher.Projection.FromScreen(this._MousePosition);
				BasicGraphPoint bgp = new BasicGraphPoint(dataPos.X, dataPos.Y);
				string s = Math.Round(bgp.X, 2) + " " + Math.Round(bgp.Y, 2);
				grapher.DrawString(bgp, s);
			}
		}

		private BasicGraphPoint ComputeSelection(Point2DF cursor)
		{
			// When points overlap, the first one in polyline order wins.
			foreach (var point in Polyline)
			{
				if(IsPointUnderCursor(point, cursor))
					return point;
			}

			return null;
		}

		public void OnMouseDown(object sender, Point2D location, bool leftButton, bool middleButton, bool rightButton)
		{
			// Right click selects the hovered point, or clears the selection when nothing is
			// hovered.
			if(rightButton)
				this._PointSelected = this._PointHovered;

			if (this.InteractionMode == InteractionMode.EditAndAdd)
			{
				// A new point is added at the cursor only when a point is hovered. It becomes both
				// selected and hovered, so the next move can drag it.
				if (middleButton)
				{
					this._PointSelected = this._PointHovered;
					if (this._PointHovered != null)
					{
						var dataPos = this.Projection.FromScreen(new Point2DF((float)location.X, (float)location.Y));
						var point = new BasicGraphPoint(dataPos);
						Polyline.Add(point);
						this._PointSelected = point;
						this._PointHovered = point;
					}
				}
			}
		}

		public void OnMouseMove(object sender, Point2D location, bool leftButton, bool middleButton, bool rightButton)
		{
			this._MousePosition = new Point2DF((float)location.X, (float)location.Y);

			if (this.InteractionMode == InteractionMode.Edit || this.InteractionMode == InteractionMode.EditAndAdd)
			{
				// Dragging needs the selected point to be hovered. The point is moved onto the
				// cursor before the hover test below, so it stays hovered and the drag continues
				// on later moves.
				if ((middleButton  | rightButton) && this._PointSelected != null && this._PointSelected == this._PointHovered)
				{
					var coord = this.Projection.FromScreen(this._MousePosition);
					this._PointSelected.X = coord.X;
					this._PointSelected.Y = coord.Y;
				}
			}

			// Hover is recomputed only after the cursor leaves the current hovered point, so hover
			// sticks to that point even when others overlap it.
			if(!IsPointUnderCursor(this._PointHovered, this._MousePosition))
				this._PointHovered = ComputeSelection(this._MousePosition);

			OnDirty();
		}

		/// <summary>
		/// Clearing the position hides the coordinate label in Render.
		/// </summary>
		public void OnMouseLeave(object sender)
		{
			this._MousePosition = Point2DF.Empty;
			this._PointHovered = null;
			OnDirty();
		}

		public void OnKeyDown(object sender, int keyValue, bool edit)
		{
			// Deleting also clears hover when it pointed at the removed point, so Render never
			// draws a point that is no longer in the polyline.
			if (edit && keyValue == 46 && this._PointSelected != null)
			{
				this.Polyline.Remove(this._PointSelected);
				if (this._PointHovered == this._PointSelected)
					this._PointHovered = null;
				this._PointSelected = null;
				OnDirty();
			}

		}

		private void OnDirty()
		{
			if (Dirty != null)
				Dirty(this, EventArgs.Empty);
		}

	}
}
