/*
 * Produces pin and label shapes for surf spots from ISurfSpotDAL and for StupidSpot entries read
 * once from an embedded JSON resource. GetShapes keeps spots inside the canvas bounding box after
 * Enlarge(0.5). Each StupidSpot becomes a temporary SurfSpot coloured by its Provider. Every kept
 * spot goes through DoSingleSpot, which scales the pin with the zoom level and adds a fading,
 * rotated label above a level threshold that rises with the DPI multiplier.
 */
using Obviria.CoreGeo;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo.Shapes;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;
using System;
using System.Reflection;
using Obviria.BusinessInterfaces;
using Obviria.DAL;

namespace Obviria.Charting.Layers
{
    internal class MiniSurfSpotLayer : GeoLayer
    {
        private ISurfSpotDAL _SurfSpotDAL;
        private ISurfZoneDAL _ZoneDAL;
        /// <summary>
        /// Null when the resource is absent or loading throws; GetShapes then shows only DAL spots.
        /// </summary>
        private List<StupidSpot> _Stupid;
        /// <summary>
        /// Canvas level above which labels appear, before the DPI adjustment in DoSingleSpot.
        /// </summary>
        static readonly float TEXT_APPEARANCE_LEVEL = 10;
        /// <summary>
        /// Canvas level from which the pin starts growing beyond its base size.
        /// </summary>
        static readonly float PIN_GROWING_LEVEL = 7;
        private float _DpiMultiplicator;

        public MiniSurfSpotLayer(ISurfSpotDAL spotDal, ISurfZoneDAL zoneDAL, float dpiMultiplicator )
        {
            _ZoneDAL = zoneDAL;
            _SurfSpotDAL = spotDal;
            _Stupid = LoadStupidSpots();
            _DpiMultiplicator = dpiMultiplicator;
        }

        public override void Dispose()
        {
            base.Dispose();
        }


        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            List<IShape> result = new List<IShape>();
            List<SurfSpot> surfSpots = new List<SurfSpot>();
            surfSpots.AddRange(_SurfSpotDAL.All);

            Rectangle2DF imageRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            BoundingBox bb = canvas.BoundingBox;
            bb.Enlarge(0.5);
            if (surfSpots != null)
            {
                foreach (var surfSpot in surfSpots)
                {
                    // Only spots with FID 40 or more are drawn; lower FIDs are skipped.
                    if (surfSpot.FID >= 40)//hide old
                    {
                        if (bb.Contains(surfSpot.Position))
                        {
                            DoSingleSpot(canvas, result, surfSpot, GenColor.White, _DpiMultiplicator);
                        }
                    }
                }
            }
            
            if( _Stupid != null)
            {
                foreach (StupidSpot stupid in _Stupid)
                {
                    LatLon pos = LatLon.FromLatLonDegree(stupid.Lat, stupid.Lon);
                    if (bb.Contains(pos))
                    {
                        GenColor color = GenColor.Gray;
                        // Providers other than these three keep the gray pin.
                        switch (stupid.Provider)
                        {
                            case "MSW": color = GenColor.Blue; break;
                            case "Allosurf": color = GenColor.Orange; break;
                            case "Wannasurf": color = GenColor.Green; break;
                        }

                        // The temporary spot carries only a position and a name, and it becomes
                        // the BusinessObject of its pin just like a DAL spot.
                        SurfSpot fake = new SurfSpot()
                        {
                            Position = pos,
                            SpotName = stupid.Name
                        };
                        DoSingleSpot(canvas, result, fake, color, _DpiMultiplicator);
                    }
                }
            }



            return result;
        }

        private static void DoSingleSpot(IGeoCanvas canvas, List<IShape> result, SurfSpot surfSpot, GenColor color, float dpiMultiplicator)
        {
            int pinSize = 4;
            // The scale is 2^((Level-7)/2), clamped to [1,3]. Level 9 gives 2 and an 8 px pin;
            // level 7 or lower gives 4 px; level 11 gives 4, clamped to 3, so a 12 px pin.
            double log2 = canvas.Level - PIN_GROWING_LEVEL;
            double resizeFactor = Math.Pow(2, log2 / 2);
            if (resizeFactor < 1)
                resizeFactor = 1;
            if (resizeFactor > 3)
                resizeFactor = 3;
            PointShape point = new PointShape(surfSpot.Position);
            point.SizePixel = (float)(pinSize * resizeFactor);
            point.Color = color;
            point.BusinessObject = surfSpot;
            result.Add(point);

            // The threshold is 10 + log2(dpiMultiplicator), so a multiplier of 2 gives 11, and
            // labels appear only strictly above it.
            float borneTextApparition = TEXT_APPEARANCE_LEVEL + (float)Math.Log(dpiMultiplicator, 2);
            if (canvas.Level > borneTextApparition)
            {
                string text = surfSpot.SpotName;
                // Alpha uses the unadjusted level 10. With multiplier 1, level 10.5 gives 127.5,
                // stored as 127. With multiplier 2 the label first appears above level 11, where
                // alpha is already clamped to 255.
                double alpha = (canvas.Level - TEXT_APPEARANCE_LEVEL)*255;
                if (alpha > 255)
                    alpha = 255;
                // The two leading spaces push the left-aligned text away from the pin.
                TextShape txtSurfSpot = new TextShape(surfSpot.Position, "  " + text);
                txtSurfSpot.HorizontalAlignment = GenStringAlignment.NEAR;
                txtSurfSpot.VerticalAlignment = GenStringAlignment.CENTER;
                txtSurfSpot.Color = color;
                txtSurfSpot.Alpha = (byte)alpha;
                txtSurfSpot.TextHeightPixel = 12;
                // The label is turned by the offshore wind heading minus 90 degrees.
                txtSurfSpot.RotationDegree = (float)surfSpot.OffshoreWindHeading.Degree - 90;
                result.Add(txtSurfSpot);
            }
        }

        public List<StupidSpot> LoadStupidSpots()
        {
            try
            {
                System.Reflection.Assembly thisExe;
                thisExe = typeof(MiniSurfSpotLayer).GetTypeInfo().Assembly;
                thisExe = System.Reflection.Assembly.GetExecutingAssembly();

                // The resource name must match exactly; a null stream leaves the result null.
                using (System.IO.Stream sr = thisExe.GetManifestResourceStream("Obviria.Charting.DNS.StupidSpots.json"))
                {
                    string s = "";
                    List<StupidSpot> deserialized = null;
                    if (sr != null)
                    {
                        using (System.IO.StreamReader sr2 = new System.IO.StreamReader(sr))
                        {
                            s = sr2.ReadToEnd();
                        }
                        deserialized = Obviria.DAL.ObviriaJSonSerializer_RemoveMe.Deserialize<List<StupidSpot>>(s);
                    }
                    return deserialized;
                }
            }
            catch
            {
                // Any exception during reading or deserialising yields null instead of failing
                // construction.
                return null;
            }
        }
    }
}
