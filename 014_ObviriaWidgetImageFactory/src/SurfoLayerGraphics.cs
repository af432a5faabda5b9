/*
 * Drawing context shared by all layers of one render: the target graphics, the projection, the
 * options and whether a legend is being drawn. The design flag is read from the options on every
 * access.
 */
using GenDrawing;
using Obviria.BusinessObjects;

namespace Obviria.WidgetImageFactory {
    public class SurfoLayerGraphics {
        public GenGraphics GenGraphics { get; set; }
        public SurfProjection SurfProjection { get; set; }
        public SurfometerOptions Options { get; private set; }
        public bool IsLegend { get; set; }

        private float _Opacity01;

        public SurfoLayerGraphics(SurfometerOptions options) {
            this.Opacity01DueToLegend = 1.0f;
            this.Options = options;
        }

        public float Opacity01DueToLegend {
            set {
                this._Opacity01 = value;
            }
        }

        public bool BratavanGaldetraDesign {
            get {
                return Options.Has(SurfometerOptions.BRATAVAN_GALDETRA_DESIGN);
            }
        }
    }
}
