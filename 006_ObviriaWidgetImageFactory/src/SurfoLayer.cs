using System;
using GenDrawing;
using Obviria.Core;

namespace Obviria.WidgetImageFactory
{
	/// <summary>
	/// Base class for all layers
	/// </summary>
	public abstract class SurfoLayer
	{
		public SurfoLayer(SurfoLayerGraphics surfoLayerGraphics)
		{
			_SurfoLayerGraphics = surfoLayerGraphics;
		}
		private float _ZoomX = 1f;
		private float _LeftDeadBandWidth = 0f;

		/// <summary>
		/// Every layer is drawn with the same zoomX
		/// </summary>
		public float ZoomX
		{
			get { return _ZoomX; }
			set { _ZoomX = value; }
		}

		public float LeftDeadBandWidth
		{
			get { return _LeftDeadBandWidth; }
			set { _LeftDeadBandWidth = value; }
		}


		public abstract void Draw();

		public virtual void DrawBackground()
		{
		}

		/// <summary>
		/// Convenience
		/// </summary>
		public GenGraphics Graphics { get { return _SurfoLayerGraphics.GenGraphics; } }

		/// <summary>
		/// Convenience
		/// </summary>
		public SurfProjection Projection
		{
			get
			{
				if (_SurfoLayerGraphics == null)
					return null;

				return _SurfoLayerGraphics.SurfProjection;
			}
		}

		/// <summary>
		/// Convenience
		/// </summary>
		public Rectangle2D ClientRectangle
		{
			get { return _SurfoLayerGraphics.SurfProjection.ClientRectangle; }
		}

		/// <summary>
		/// Convenience
		/// </summary>
		public SurfoLayerGraphics Canvas
		{
			get { return _SurfoLayerGraphics; }
		}

		protected SurfoLayerGraphics _SurfoLayerGraphics;
		/// <summary>
		/// Convenience
		/// </summary>
		public bool IsLegend
		{
			get { return _SurfoLayerGraphics.IsLegend; }
		}


        public float Opacity01DueToSmallWidth {
            get {
                return  ComputeOpacity01DueToSmallWidth(true);
            }
        }

        
            /// <summary>
            /// Apply this coef to your drawing opacity in order to smoothly fade when the window is too narrow
            /// </summary>
            /// <returns></returns>
            public float ComputeOpacity01DueToSmallWidth(bool takeInAccountLegend) {
            if (Projection == null)
                return 1f;

            // Time covered by the left dead band, subtracted from the visible span below.
            TimeSpan deadBandSpan = Projection.GetSpan(LeftDeadBandWidth);

            TimeSpan visibleSpan = Projection.LastDate.UtcDate - Projection.FirstDate.UtcDate - deadBandSpan;

            TimeSpan referenceSpan = new TimeSpan(14, 0, 0);

            // Fade starts when the visible span falls below 0.3 × 14 h = 4.2 h and is fully opaque
            // at 0.5 × 14 h = 7 h; e.g. 5.6 h gives (0.4 − 0.3) × 5 = 0.5.
            float coef = ((float)(visibleSpan.TotalSeconds / referenceSpan.TotalSeconds) - 0.3f) * 5;

            if (coef <0)
                coef = 0;
            if (coef >  1)
                coef = 1;

            return coef;
		}


            /// <summary>
            /// Smooth fade the color when the window is too narrow
            /// </summary>
            /// <param name="color"></param>
            /// <returns></returns>
            public GenColor FadeColorDueToSmallWidth(GenColor color , bool takeInAccountLegend = true) {
			// Only alpha is scaled; RGB is kept, so a fully faded colour becomes transparent
			// rather than dark.
			return GenColor.FromArgb((byte)(color.A * ComputeOpacity01DueToSmallWidth(takeInAccountLegend)), color.R, color.G, color.B);
		}
	}
}
