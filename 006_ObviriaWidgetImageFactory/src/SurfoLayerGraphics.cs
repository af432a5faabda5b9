using GenDrawing;
using Obviria.BusinessObjects;

namespace Obviria.WidgetImageFactory
{
	public class SurfoLayerGraphics
	{
		public SurfoLayerGraphics(SurfometerOptions options)
		{
            Opacity01DueToLegend = 1f;
			Options = options;
		}

		public GenGraphics GenGraphics { get; set; }
		public SurfProjection SurfProjection { get; set; }
		public SurfometerOptions Options { get; private set; }
		public bool IsLegend { get; set; }
        public float Opacity01DueToLegend { get; set; }

		/// <summary>
		/// True when the options carry BRATAVAN_GALDETRA_DESIGN.
		/// </summary>
		public bool BratavanGaldetraDesign
		{
			get
			{
                return Options.Has(SurfometerOptions.BRATAVAN_GALDETRA_DESIGN);
			}
		}

		/// <summary>
		/// The same designer flag, as the layers name it.
		/// </summary>
		public bool MeldeTiaDesign => BratavanGaldetraDesign;
		public bool BratavanMarquesDesign => BratavanGaldetraDesign;
	}
}
