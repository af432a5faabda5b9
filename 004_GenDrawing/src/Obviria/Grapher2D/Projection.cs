/*
 * Converts between data coordinates and screen pixels for the 2D grapher. Projection puts Center
 * at the middle of ClientRectangle, scales by PixelScale and flips Y so data Y grows upward.
 * Subclasses decide where scale and center come from: ProjectionAdaptative fits DataBounds,
 * ProjectionClassic stores both, and ProjectionYFixed fixes the Y range. ProjectionMouseController
 * pans a ProjectionClassic's center with the mouse.
 */
using System;
using System.Linq;
using Obviria.Core;

namespace Obviria.Grapher2D
{
	public interface IProjection
	{
		Point2DF PixelScale { get; set; }
		Point2DF Center { get; set; }
		Point2DF ToScreen(Point2DF dataPt);
		Point2DF ToScreen(BasicGraphPoint dataPt);
		Point2DF FromScreen(Point2DF screenPt);
		Rectangle2D ClientRectangle { get; set; }
		Point2DF Origin { get; set; }
		Rectangle2DF ViewBounds { get; }
	}

	public abstract class Projection : IProjection
	{
		Rectangle2D _ClientRectangle;

		public abstract Point2DF PixelScale { get; set; }
		public abstract Point2DF Center { get; set; }

		public Projection(Rectangle2D clientRectangle)
		{
			this._ClientRectangle = clientRectangle;
		}

		protected Point2DF ClientCenter =>
			new Point2DF { X = this.ClientRectangle.Left + this.ClientRectangle.Width / 2.0f, Y = this.ClientRectangle.Top + this.ClientRectangle.Height / 2.0f };

		/// <summary>
		/// Example: a client rectangle (0, 0, 200, 100) gives a client center of (100, 50). With
		/// Center (0, 0) and scale 10, data (2, 1) maps to (120, 40), and FromScreen maps (120, 40)
		/// back to (2, 1).
		/// </summary>
		public Point2DF ToScreen(Point2DF dataPt)
		{
			return new Point2DF
			{
				X = this.ClientCenter.X + (dataPt.X - this.Center.X) * this.PixelScale.X,
				Y = this.ClientCenter.Y - (dataPt.Y - this.Center.Y) * this.PixelScale.Y
			};
		}

		public Point2DF ToScreen(BasicGraphPoint dataPt)
		{
			return ToScreen(dataPt.Position);
		}

		public Point2DF FromScreen(Point2DF screenPt)
		{
			return new Point2DF
			{
				X = (screenPt.X - this.ClientCenter.X) / this.PixelScale.X + this.Center.X,
				Y = (this.ClientCenter.Y - screenPt.Y) / this.PixelScale.Y + this.Center.Y
			};
		}

		/// <summary>
		/// The client's top-left corner maps to the largest data Y, so the rectangle takes its Y
		/// from the bottom-right corner and gets a positive height.
		/// </summary>
		public Rectangle2DF ViewBounds
		{
			get
			{
				var rect = new Rectangle2DF();

				var p0 = FromScreen(new Point2DF(this.ClientRectangle.Left, this.ClientRectangle.Top));
				var p1 = FromScreen(new Point2DF(this.ClientRectangle.Right, this.ClientRectangle.Bottom));

				rect.Location = new Point2DF(p0.X, p1.Y);
				rect.Size = new Size2DF(p1.X - p0.X, p0.Y - p1.Y);

				return rect;
			}
		}

		public Rectangle2D ClientRectangle
		{
			get
			{
				return _ClientRectangle;
			}
			set
			{
				_ClientRectangle = value;
			}
		}

		/// <summary>
		/// Data coordinate at screen pixel (0, 0). Setting it shifts Center so that pixel maps to
		/// the given value afterwards; this works only when the Center setter stores the value.
		/// </summary>
		public Point2DF Origin
		{
			get
			{
				return FromScreen(new Point2DF(0, 0));
			}
			set
			{
				var p0 = FromScreen(new Point2DF(0, 0));
				var p1 = value;
				var c = Center;
				c.X = c.X + (p1.X - p0.X);
				c.Y = c.Y + (p1.Y - p0.Y);
				Center = c;
			}
		}
	}


	public class ProjectionAdaptative : Projection
	{
		BoundingRectangle _DataBounds;
		float _MaxPixelScale = 0;
		bool _OrthoNormed = true;

		public ProjectionAdaptative(Rectangle2D clientRectangle)
			: base(clientRectangle)
		{
		}

		public bool OrthoNormed
		{
			get { return _OrthoNormed; }
			set { _OrthoNormed = value; }
		}

		public float MaxPixelScale
		{
			get { return _MaxPixelScale; }
			set { _MaxPixelScale = value; }
		}

		public BoundingRectangle DataBounds
		{
			get { return _DataBounds; }
			set { _DataBounds = value; }
		}

		/// <summary>
		/// Example: a 200x100 client and 10x10 data bounds give 20 and 10, reduced by 5% to 19 and
		/// 9.5 to leave a margin. MaxPixelScale caps each when non-zero, and OrthoNormed uses the
		/// smaller value, 9.5, on both axes. The setter ignores its value because the scale always
		/// derives from the bounds.
		/// </summary>
		public override Point2DF PixelScale
		{
			get
			{
				var baseScaleX = this.ClientRectangle.Width / this.DataBounds.Width;
				var baseScaleY = this.ClientRectangle.Height / this.DataBounds.Height;
				baseScaleX *= 0.95f;
				baseScaleY *= 0.95f;
				if (MaxPixelScale != 0)
				{
					if (baseScaleX > MaxPixelScale)
						baseScaleX = MaxPixelScale;
					if (baseScaleY > MaxPixelScale)
						baseScaleY = MaxPixelScale;
				}
				if (OrthoNormed)
				{
					var s = Math.Min(baseScaleX, baseScaleY);
					return new Point2DF(s, s);
				}
				else
				{
					return new Point2DF(baseScaleX, baseScaleY);
				}
			}
			set
			{
			}
		}

		/// <summary>
		/// Center is the middle of DataBounds, and like PixelScale, setting it has no effect.
		/// </summary>
		public override Point2DF Center
		{
			get
			{
				return new Point2DF { X = this.DataBounds.Left + this.DataBounds.Width / 2.0f, Y = this.DataBounds.Bottom + this.DataBounds.Height / 2.0f };
			}
			set
			{
			}
		}
	}

	public class ProjectionClassic : Projection
	{
		float _PixelScale = 1;
		Point2DF _DataCenter = new Point2DF(0, 0);

		public ProjectionClassic(Rectangle2D clientRectangle, float pixelScale) : base(clientRectangle)
		{
			this.PixelScale = new Point2DF(pixelScale, pixelScale);
		}

		public Point2DF DataCenter
		{
			get { return _DataCenter; }
			set { _DataCenter = value; }
		}


		/// <summary>
		/// One scale serves both axes, and only X of an assigned value is kept.
		/// </summary>
		public override Point2DF PixelScale
		{
			get
			{
				return new Point2DF(this._PixelScale, this._PixelScale);
			}
			set
			{
				this._PixelScale = value.X;
			}
		}


		/// <summary>
		/// Shares its field with DataCenter.
		/// </summary>
		public override Point2DF Center
		{
			get
			{
				return this._DataCenter;
			}
			set
			{
				this._DataCenter = value;
			}
		}

	}

	public class ProjectionMouseController : Grapher
	{
		Point2D _LastMousePos;

		public event EventHandler Dirty;

		public ProjectionMouseController(ProjectionClassic projection)
			: base(null, projection)
		{
		}

		/// <summary>
		/// The first move only records the position. With the left button held, the pixel delta is
		/// divided by the scale to get data units. X is negated so the content follows the cursor,
		/// while Y keeps its sign because screen Y grows downward. Example: at scale 10, a 20-pixel
		/// move right lowers Center X by 2.
		/// </summary>
		public void OnMouseMove(object sender, Point2D location, bool leftButton, bool middleButton, bool rightButton)
		{
			if (_LastMousePos != Point2D.Empty)
			{
				if (leftButton)
				{
					var deltaX = (location.X - _LastMousePos.X) / this.Projection.PixelScale.X;
					var deltaY = (location.Y - _LastMousePos.Y) / this.Projection.PixelScale.Y;
					this.Projection.Center += new Core.Size2DF(-deltaX, deltaY);

					OnDirty();
				}
			}
			_LastMousePos = location;
		}

		private void OnDirty()
		{
			if (Dirty != null)
				Dirty(this, EventArgs.Empty);
		}
	}

	public class ProjectionYFixed : Projection
	{
		GrapherMinMax _ViewBoundsY;
		float _CenterX;
		float _PixelScaleX;

		public ProjectionYFixed(Rectangle2D clientRectangle, GrapherMinMax viewBoundsY, float centerX, float pixelScaleX) : base(clientRectangle)
		{
			_ViewBoundsY = viewBoundsY;
			_CenterX = centerX;
			_PixelScaleX = pixelScaleX;
		}

		/// <summary>
		/// The Y scale fits the fixed Y range to the client height, so 100 pixels over a range of
		/// 50 gives 2. The setters here change only the X parts.
		/// </summary>
		public override Point2DF PixelScale
		{
			get
			{
				var scaleY = (float)this.ClientRectangle.Height / _ViewBoundsY.Size;
				return new Point2DF(_PixelScaleX, scaleY);
			}
			set => _PixelScaleX = value.X;
		}

		public override Point2DF Center
		{
			get
			{
				return new Point2DF(_CenterX, _ViewBoundsY.Center);
			}
			set
			{
				_CenterX = value.X;
			}
		}
	}
}
