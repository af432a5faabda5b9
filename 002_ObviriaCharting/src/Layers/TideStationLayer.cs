/*
 * Marks tide stations with small white dots drawn straight onto graphics, and writes each station
 * ID in green only while canvas.PixelSize is below 1000. GetShapes returns an empty list, so
 * everything is drawn through ObsoletDraw. Stations are fetched once, in the constructor.
 */
using GenDrawing;
using Ninject;
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.DAL;

namespace Obviria.Charting.Layers
{
    class TideStationLayer : GeoLayer, IGeoLayerObsoletDrawing
    {
        List<TideStation> _TideStations;

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return new List<IShape>();
        }

        public TideStationLayer(ITideStationProvider tideStationProvider)
        {


            // Stations are fetched with an empty string argument and kept for the life of the
            // layer.
            _TideStations = tideStationProvider.GetStations("");



            Group = "Tide";
    }

        public override ChartLayerPriority Priority
        {
            get { return ChartLayerPriority.Data; }
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            Rectangle2DF canvasRect = new Rectangle2DF(0, 0, (float)canvas.CanvasSize.Width, (float)canvas.CanvasSize.Height);

            // A null station list draws nothing.
            if (_TideStations != null)
            {
                // Dot radius is 1 px, or 2 px once canvas.PixelSize is below 2500.
                int rayPixel = 1;
                if (canvas.PixelSize < 2500.0f)
                {
                    rayPixel = 2;
                }
                BoundingBox boundingBox = canvas.BoundingBox;
                foreach( TideStation ts in _TideStations)
                {
                    LatLon position = ts.Position;

                    // The geographic test is followed by a pixel test, which drops positions that
                    // map outside the canvas rectangle.
                    if ( boundingBox.Contains(position) == true)
                    { 
                        Point2DF px = canvas.PosToPixel(position);

                        if (canvasRect.Contains(px))
                        {
                            // The square of side 2 × rayPixel is centred on the station's pixel,
                            // so the dot is centred there.
                            graphics.FillEllipse(new Rectangle2DF(px.X- rayPixel, px.Y - rayPixel, rayPixel * 2, rayPixel * 2), GenColor.White);
                            if (canvas.PixelSize < 1000.0f)
                            {
                                // The ID's top-left corner is anchored at the station's pixel.
                                graphics.DrawText(ts.StationID, "Arial", 8.0f, GenColor.Green, px, false, GenStringAlignment.Near, GenStringAlignment.Near);
                            }
                        }
                    }
                }
            }
        }
    }
}
