using System.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Charting.Layers;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Obviria.Core;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;

namespace Obviria.WidgetImageFactory
{
#if !SILVERLIGHT

    public class GribImageCreator : IGribImageCreator
    {
        public GenBitmap CreateSwellAnalysisImage(SurfSpot spot, SwellAnalysis swellAnalysis)
        {

            GeoView geoView = new GeoView();
             
            geoView.Center = spot.Position;
            geoView.Level = 4;
            geoView.CanvasSize = new Size2D(1024,1024);
            geoView.DrawDebugInfos = false;

        
            var runsByZone = swellAnalysis.SwanRuns.GroupBy(sr => sr.Zone);

            var allBb = new List<BoundingBox>();
            foreach (var zoneRuns in runsByZone)
            {
             
               allBb.Add( zoneRuns.FirstOrDefault().BoudingBox);
            }
             allBb = allBb.OrderBy(bb => bb.SizeLongitude).ToList();


            var bb = allBb.LastOrDefault();
            geoView.CenterOnFitX(bb);

            GeoLayerCollection lc = new GeoLayerCollection();
            var layerFactory = MelnerioNinject.Get<IGeoLayerFactory>();
            var chart = layerFactory.CreateChartLayer(ChartSource.None, true, true);
            chart.Visible = true;
            lc.Add(chart);
            var ls = new List<GeoLayer>();
            ls.AddRange(layerFactory.CreateSwellAnalysisLayers(swellAnalysis, true));

            ls.Add(new SwellPolarLayer(swellAnalysis.ComputePolar(LatLon.Empty, (int) swellAnalysis.SpotFID, 2, null, -1.0f)));
            foreach (var l in ls)
            {
                lc.Add(l);
                l.Visible = true;
            }
            geoView.SetLayers(lc);
            var bitmap = GenBitmap.FromSize(geoView.CanvasSize, GenPixelFormat.Format32bppArgb);
            using ( GenGraphics  gr = GenGraphics.FromImage(bitmap))
            {
                geoView.Draw(gr);
            }

            return bitmap;
        }



        public GenBitmap CreateBathymetryImage(DataMatrix matrix, BoundingBox bb, Size2D canvasSize, float minValue)

        {
            return this.CreateImage(matrix, bb, canvasSize, -150, 0, 0, PaletteKind.Blue, true, GenColor.LandBrown, null, true);
        }

        public GenBitmap CreateImage(
            DataMatrix dataMatrix, 
            BoundingBox bb, 
            Size2D canvasSize,
            float minValue = 666.666f,
            float maxValue = 666.666f,
            float step = 0,
            PaletteKind? paletteKind = null,
            bool invertPalette = false, 
            GenColor? colorWhenOver = null, 
            GenColor? colorWhenUnder = null, 
            bool addLegend = false, 
            ChartSource chartSource = ChartSource.None, 
            bool matrixUnderChart = true, 
            DataMatrixList additionalMatrices = null)
        {
            var allMatr = new DataMatrixList();
            if (additionalMatrices == null)
            {
                additionalMatrices = new DataMatrixList();
            }
            var sourceMatrices = new DataMatrixList();
            if (dataMatrix!=null)    sourceMatrices.Add(dataMatrix);
            foreach (var extra in additionalMatrices) sourceMatrices.Add(extra);
            foreach (var m in sourceMatrices)
            {
                var dataMatrix2 = m;
                if (matrixUnderChart)
                {

                    dataMatrix2 = m.FillHoles().FillHoles();
                }
                allMatr.Add(dataMatrix2);
            }

            dataMatrix = allMatr.First();
            
           
            if (minValue == 666.666f)
                minValue = dataMatrix.MinMax.Min;
            if (maxValue == 666.666f)
                maxValue = dataMatrix.MinMax.Max;
            var minMax = new MinMax(minValue, maxValue);

            GeoView geoView = new GeoView();
            geoView.Center = bb.Center;
            geoView.Level = 4;
            geoView.CanvasSize = canvasSize;
            geoView.DrawDebugInfos = false;

            geoView.CenterOnFitXY(bb, GeoView.ZoomType.ScaleToFit);

            GeoLayerCollection lc = new GeoLayerCollection();
            var layerFactory = MelnerioNinject.Get<IGeoLayerFactory>();

            var chart = layerFactory.CreateChartLayer(chartSource, true, true);
            chart.Visible = true;
            lc.Add(chart);


            
            if (paletteKind == null)
                paletteKind = default(PaletteKind);

            var layerGradient = new LinearColorGradient(PalettesManager.GetColors(paletteKind.Value), minMax, step);

            if (invertPalette)
                layerGradient.InvertColors();
            var shapes = new List<IShape>();
            foreach (var m in allMatr)
            {

               
                var dataShape = new DataMatrixGradientShape(m, layerGradient, true);
                shapes.Add(dataShape);
                
                dataShape.MinimalColor = colorWhenUnder;
                dataShape.MaximalColor = colorWhenOver;


                var matrixLayer = new GenericGeoLayer(dataShape, "Test Wave", null);
                matrixLayer.Visible = true;
                if (matrixUnderChart)
                {
                    matrixLayer.Priority = ChartLayerPriority.VeryOver;
                }
                lc.Add(matrixLayer);
                 
            }   





            
            geoView.SetLayers(lc);
            var bitmap = GenBitmap.FromSize(geoView.CanvasSize, GenPixelFormat.Format32bppArgb);
            using (var gr = GenGraphics.FromImage(bitmap))
            {
                gr.Clear(GenColor.Green);
                geoView.Draw(gr);
            }
            foreach (var shape in shapes)
            {
                shape.Dispose();
            }
            if (addLegend && bitmap != null)
            {
                using (var grLeg = GenGraphics.FromImage(bitmap))
                {
                    using (var legend = CreateWaveLegende(bitmap.Size.Width, layerGradient))
                    {
                        grLeg.DrawImage(legend, new Point2DF(0.0f, bitmap.Size.Height - legend.Size.Height));
                    }
                }
            }

            return bitmap;
        }

        public GenBitmap CreateWavesImage(
            DataMatrix waveHeightMatrixIn, 
            BoundingBox bb, 
            Size2D canvasSize, 
            ChartSource chartSource = ChartSource.None,
            bool addLegend = false)
        {
         var   waveHeightMatrix = waveHeightMatrixIn.FillHoles().FillHoles();
           GeoView geoView = new GeoView();
            geoView.Center = bb.Center;
            geoView.Level = 4;
            geoView.CanvasSize = canvasSize;
            geoView.DrawDebugInfos = false;

            geoView.CenterOnFitXY(bb, GeoView.ZoomType.ScaleToFit);

            GeoLayerCollection lc = new GeoLayerCollection();
            var layerFactory = MelnerioNinject.Get<IGeoLayerFactory>();

            var chart = layerFactory.CreateChartLayer(chartSource, true, true);
            chart.Visible = true;
            lc.Add(chart);

            var layerGradient = new LinearColorGradient(PaletteKind.Rainbow, new MinMax(0, 10), 0);

           
            layerGradient.InvertColors();

            var shape = new DataMatrixGradientShape(
                waveHeightMatrix,
                     layerGradient, true);
            var matrixLayer = new GenericGeoLayer(shape, "Test Wave", null);
            matrixLayer.Priority = ChartLayerPriority.VeryOver;
            matrixLayer.Visible = true;
            lc.Add(matrixLayer);

     


            geoView.SetLayers(lc);
            var bitmap = GenBitmap.FromSize(geoView.CanvasSize, GenPixelFormat.Format32bppArgb);
            using (var gr = GenGraphics.FromImage(bitmap))
            {
                geoView.Draw(gr);
            }
            shape.Dispose();
            shape = null;
            if (addLegend && bitmap!=null)
            {                
                using (var grLeg = GenGraphics.FromImage(bitmap))
                {
                    using (var legend = CreateWaveLegende(bitmap.Size.Width, layerGradient))
                    {
                        grLeg.DrawImage(legend, new Point2DF(0.0f, bitmap.Size.Height - legend.Size.Height));
                    }
                }
            }

            return bitmap;
        }
        public static GenBitmap CreateWaveLegende(int width, LinearColorGradient colorGradient)
        {
            double[] values = new double[] { 0.25, 0.5, 0.75, 1, 1.25, 1.5, 1.75, 2, 2.25, 2.5, 3, 3.5, 4, 4.5, 5, 6, 7, 8, 10 };
            var height = 34;
            var legH = height - 12;
            var image = GenBitmap.FromSize(new Size2D(width, height), GenPixelFormat.Format32bppPArgb);
            using ( GenGraphics gr = GenGraphics.FromImage(image))
            {
                gr.Clear(GenColor.FromArgb(128, GenColor.White));

                int count = values.Count();

                for (int i = 0; i < count; i++)
                {
                    int x1 = i * width / count;
                    int w = ((i + 1) * width / count) - x1;

                    double val = values[i];

                    var color = colorGradient.GetColor((float)val);
                    gr.FillRectangle(new Rectangle2DF(x1, legH, w, height - legH), color);
                }
                for (int i = 0; i < count; i++)
                {
                    int x1 = i * width / count;
                    int x2 = (i + 1) * width / count;

                    double val = values[i];

                    var text = BusinessObjects.Tool.RemoveEndZero(val.ToString());

                    if (i % 2 == 0)
                    {
                        gr.DrawLine(new Point2DF(x2, height), new Point2DF(x2, legH - 2), GenColor.Black);

                        gr.DrawText(text, "Arial", 7, GenColor.Black,
                            new Point2DF(x2, legH), false, GenStringAlignment.Center, GenStringAlignment.Far);
                    }
                    else
                    {
                        gr.DrawLine(new Point2DF(x2, height), new Point2DF(x2, legH - 11), GenColor.Black);

                        gr.DrawText(text, "Arial", 7, GenColor.Black,
                           new Point2DF(x2, legH - 9), false, GenStringAlignment.Center, GenStringAlignment.Far);
                    }
                }
            }
            return image;
        }

    }
#endif

}
