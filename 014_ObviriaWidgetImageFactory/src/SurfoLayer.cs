/*
 * Base class for chart layers. Each layer reads graphics, projection, options and legend mode from
 * a shared SurfoLayerGraphics, and has ZoomX and LeftDeadBandWidth set after construction. Layers
 * can also fade colors when the visible time span is short.
 */
using System;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory {
    public abstract class SurfoLayer {
        protected SurfoLayerGraphics _SurfoLayerGraphics;

        private float _ZoomX;
        private float _LeftDeadBandWidth;

        public abstract void Draw();

        public SurfoLayer(SurfoLayerGraphics surfoLayerGraphics) {
            this._SurfoLayerGraphics = surfoLayerGraphics;
        }

        public float ZoomX {
            get { return _ZoomX; }
            set { _ZoomX = value; }
        }

        public float LeftDeadBandWidth {
            get { return _LeftDeadBandWidth; }
            set { _LeftDeadBandWidth = value; }
        }

        /// <summary>
        /// Does nothing by default. SurfImageMaker calls it on every layer before any Draw.
        /// </summary>
        public virtual void DrawBackground() {
        }

        public GenGraphics Graphics {
            get {
                return _SurfoLayerGraphics.GenGraphics;
            }
        }

        public SurfProjection Projection {
            get {
                return _SurfoLayerGraphics.SurfProjection;
            }
        }

        public Rectangle2D ClientRectangle {
            get {
                return _SurfoLayerGraphics.SurfProjection.ClientRectangle;
            }
        }

        public bool IsLegend {
            get {
                return this._SurfoLayerGraphics.IsLegend;
            }
        }

        public float ComputeOpacity01DueToSmallWidth(bool takeInAccountLegend) {
            //if width is small... make less colorful
            TimeSpan ts = this.Projection.GetSpan(this.LeftDeadBandWidth);
            // The visible span is the last date minus the first, minus the time covered by the
            // left dead band. It maps to 0..1 as (span / 14h - 0.3) * 5, so 4.2 hours or less
            // gives 0, 5.6 hours gives 0.5, and 7 hours or more gives 1.
            TimeSpan realTimeSpan = this.Projection.LastDate.UtcDate - this.Projection.FirstDate.UtcDate - ts;

            TimeSpan minimumTime = new TimeSpan(14, 0, 0);
            float ratio = (float)(realTimeSpan.TotalSeconds / minimumTime.TotalSeconds) - 0.3f;
            ratio *= 5;
            if (ratio < 0)
                ratio = 0;
            if (ratio > 1)
                ratio = 1;
            return ratio;
        }

        public GenColor FadeColorDueToSmallWidth(GenColor color, bool takeInAccountLegend = true) {
            // Only alpha is scaled; the RGB values are kept.
            return GenColor.FromArgb((byte)(color.A * this.ComputeOpacity01DueToSmallWidth(takeInAccountLegend)), color.R, color.G, color.B);
        }
    }
}
