/*
 * Draws METAR stations as red dots, read once from the provider at construction. Only stations
 * inside the canvas bounding box and the pixel rectangle of the canvas are drawn, with a name
 * label when zoomed in far enough. GetShapes returns an empty list, so all output for this layer
 * comes from ObsoletDraw.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;

namespace Obviria.Charting.Layers
{
    internal class MetarStationLayer : GeoLayer, IGeoLayerObsoletDrawing
    {
        List<MetarStation> _MetarStations;

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return new List<IShape>();
        }

        public MetarStationLayer(Obviria.BusinessInterfaces.IMetarStationProvider metarStationProvider)
        {
            // Stations are read once here with an empty string argument; ObsoletDraw only reads
            // this list and never reloads it.
            this._MetarStations = metarStationProvider.GetStations("");
            this.Group = "Metar";
        }

        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            Rectangle2DF imageRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            if (this._MetarStations != null)
            {
                // The dot radius is 1 pixel, or 2 pixels when PixelSize is under 5000. For
                // example, PixelSize 3000 fills a 4x4 rectangle centred on the station.
                int size = 1;
                if (canvas.PixelSize < 5000)
                {
                    size = 2;
                }
                BoundingBox bb = canvas.BoundingBox;
                foreach (MetarStation pd in this._MetarStations)
                {
                    LatLon pos = new LatLon(pd.LatDeg, pd.LonDeg);
                    // A station must pass both the geographic test and the pixel rectangle test
                    // before it is drawn.
                    if (bb.Contains(pos))
                    {
                        Point2DF pix = canvas.PosToPixel(pos);
                        if (imageRect.Contains(pix))
                        {
                            graphics.FillEllipse(new Rectangle2DF(pix.X - (size), pix.Y - (size), size * 2, size * 2), GenColor.Red);
                            // Names appear only when PixelSize is below 500, a much stricter
                            // threshold than the 5000 used for the dot size.
                            if (canvas.PixelSize < 500)
                            {
                                graphics.DrawText(pd.StationName, "Arial", 8, GenColor.Red, pix, false, GenStringAlignment.NEAR, GenStringAlignment.NEAR);
                            }
                        }
                    }
                }
            }
        }
    }
}
