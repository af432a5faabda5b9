/*
 * Draws surf spots as coloured map pins, with name labels at close zoom, for the canvas's current
 * view. Spots come from two sources: the SurfSpot records from the spot data-access object, drawn
 * white, and StupidSpot records read once in the constructor from an embedded JSON resource,
 * coloured by provider. Only spots inside the canvas bounding box reach DoSingleSpot, which
 * appends a scaled pin and, past zoom level 10, a fading label to the shared output list.
 */
using GenDrawing;
using System;
using Obviria.Core;
using Obviria.CoreGeo;
using System.Collections.Generic;
using System.Linq;
using Obviria.DAL;
using Obviria.BusinessObjects;
using Obviria.BusinessInterfaces;
using System.Reflection;
using System.IO;


namespace Obviria.Charting.Layers
{
    class MiniSurfSpotLayer : GeoLayer
    {
        private ISurfSpotDAL _SurfSpotDAL;
        private ISurfZoneDAL _ZoneDAL;
        /// <summary>
        /// Zoom level above which spot names are drawn; labels fade in over the first level past
        /// it.
        /// </summary>
        private static readonly float TEXT_APPEARANCE_LEVEL = 10;
        /// <summary>
        /// Zoom level at which pins start growing past their base size of 4 pixels.
        /// </summary>
        private static readonly float PIN_GROWING_LEVEL = 7;

        /// <summary>
        /// Parsed once in the constructor; null if loading failed, in which case GetShapes draws
        /// only the data-access spots.
        /// </summary>
        private List<StupidSpot> _Stupid;
        public MiniSurfSpotLayer(ISurfSpotDAL spotDal, ISurfZoneDAL zoneDAL)
        {
            _ZoneDAL = zoneDAL;
            _SurfSpotDAL = spotDal;
            _Stupid = LoadStupidSpots();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override ChartLayerPriority Priority => ChartLayerPriority.Layer5;

        /// <summary>
        /// Reads _SurfSpotDAL.All and builds a new shape list on every call; embedded spots are
        /// appended after the data-access spots.
        /// </summary>
        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            List<IShape> shapes = new List<IShape>();
            List<SurfSpot> spots = new List<SurfSpot>();
            spots.AddRange(_SurfSpotDAL.All);
            Rectangle2DF viewRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);

            BoundingBox bbox = canvas.BoundingBox;

            if (spots != null)
            {
                foreach (var spot in spots)
                {
                    if (bbox.Contains(spot.Position))
                    {
                        DoSingleSpot(canvas, shapes, spot, GenColor.White);
                    }
                }
            }

            if (_Stupid != null)
            {
                foreach (var spot in _Stupid)
                {
                    // The JSON records hold degrees, converted here so the same bounding-box test
                    // applies to both sources.
                    LatLon pt = LatLon.FromLatLonDegree(spot.Lat, spot.Lon);
                    if (bbox.Contains(pt))
                    {
                        var color = GenColor.Gray;
                        // Any other provider value, including null, leaves the pin gray.
                        switch (spot.Provider)
                        {
                            case "MSW":
                                color = GenColor.Blue;
                                break;
                            case "Allosurf":
                                color = GenColor.Orange;
                                break;
                            case "Wannasurf":
                                color = GenColor.Green;
                                break;
                        }
                        // Wraps the record in a SurfSpot holding only position and name, so the
                        // pin and label code is shared and the pin's BusinessObject refers to this
                        // wrapper.
                        var fakeSurfSpot = new SurfSpot() { Position = pt, SpotName = spot.Name };
                        DoSingleSpot(canvas, shapes, fakeSurfSpot, color);
                    }
                }
            }



            return shapes;
        }

        private static void DoSingleSpot(IGeoCanvas canvas, List<IShape> shapes, SurfSpot surfSpot, GenColor color)
        {
            int pixelSize = 4;

            // Scale doubles every two zoom levels past 7 and is clamped to 1..3: level 7 gives 1
            // (4 px), level 9 gives 2 (8 px), level 11 gives 4, capped to 3 (12 px); below level 7
            // it stays at 1.
            double levelDeltaUnbound = canvas.Level - PIN_GROWING_LEVEL;
            double sizeMultiplierUnbound = Math.Pow(2, levelDeltaUnbound / 2);
            if (sizeMultiplierUnbound < 1) { sizeMultiplierUnbound = 1; };
            if (sizeMultiplierUnbound > 3) { sizeMultiplierUnbound = 3; };

            PointShape pinShape = new PointShape(surfSpot.Position);
            pinShape.SizePixel = pixelSize * (float)sizeMultiplierUnbound;

            pinShape.Color = color;
            pinShape.BusinessObject = surfSpot;
            shapes.Add(pinShape);

            if (canvas.Level > TEXT_APPEARANCE_LEVEL)
            {
                string text = surfSpot.SpotName;
                // Opacity ramps over one level: level 10.5 gives 127.5, cast to 127; level 11 and
                // above is capped at 255.
                double alpha = (canvas.Level - TEXT_APPEARANCE_LEVEL) * 255;
                if (alpha > 255) { alpha = 255; }

                // The leading spaces push the left-aligned name clear of the pin.
                var txtShape = new TextShape(surfSpot.Position, "  " + text);
                txtShape.HorizontalAlignment = GenStringAlignment.Near;
                txtShape.VerticalAlignment = GenStringAlignment.Center;
                txtShape.Color = color;
                txtShape.Alpha = (byte)alpha;
                // Doubles the text height the shape starts with.
                txtShape.TextHeightPixel *= 2;

                shapes.Add(txtShape);
            }
        }

        /// <summary>
        /// Reads the resource by its fixed manifest name from the executing assembly and
        /// deserialises it into a list; any exception, such as a missing resource making the
        /// StreamReader throw, returns null.
        /// </summary>
        public List<StupidSpot> LoadStupidSpots()
        {
            try
            {
                var mock = new List<StupidSpot>();
                mock.Add(new StupidSpot { Lat = 12 });
                


                var assembly = typeof(MiniSurfSpotLayer).GetTypeInfo().Assembly;

                assembly = Assembly.GetExecutingAssembly();

             

                foreach (string resource in assembly.GetManifestResourceNames())
                {
                }

                string ret = "";

                using (Stream stream = assembly.GetManifestResourceStream(
                    "Obviria.Charting.DNS.StupidSpots.json"))

                using (StreamReader sr = new StreamReader(stream))

                {
                    ret = sr.ReadToEnd();
 
                }

                var json = ObviriaJSonSerializer_RemoveMe.Deserialize<List<StupidSpot>>(ret);
                return json;
            }
            catch 
            {
                return null;
            }
        }

    }
}
