/*
 * Holds three geo layers. SwanZoneGeoLayer outlines and labels the surf zone for one level,
 * rebuilt around the canvas center on each call. NestedBottomGeoLayer draws an ordered list of
 * bottom matrices as a single depth gradient shape. NestedSwellGeoLayer draws wave height as a
 * gradient, then direction arrows per nesting level, each level clipped to the next one's box. The
 * bottom layer stores the range used by its latest GetShapes call, and GetNavDataBitmap prints
 * that range, so GetShapes must run first.
 */
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using System.Collections.Generic;
using System.Linq;
using Obviria.CoreGeo.Shapes;
using Obviria.CoreUnits;
using Obviria.GenDrawing;


namespace Obviria.Charting
{
     class SwanZoneGeoLayer : GeoLayer
     {
         SwanZoneLevel _Level;

         public SwanZoneGeoLayer(BusinessObjects.SwanZoneLevel level)
         {
             this._Level = level;
         }

         public override string Group
         {
             get
             {
                 // Building the group name from the level puts each level in its own group.
                 return "SwanZone//"+this._Level.ToString();
             }
         }

         public override List<IShape> GetShapes(IGeoCanvas canvas)
         {
             // The zone is rebuilt on every call around the geographic position under the canvas
             // center, so it follows panning.
             var centerPixel = new Point2DF(canvas.CanvasSize.Width / 2f, canvas.CanvasSize.Height / 2f);
             var centerPos = canvas.PixelToPos(centerPixel);
             var gridSize = new Size2D(100,100);
             var zone = new SwanZoneFactory(centerPos,gridSize).CreateSurfZone(_Level);

             // Hides the layer when the view spans more than fifty zone widths in longitude. For a
             // zone 0.1 degrees wide, views wider than 5 degrees return null.
             if(canvas.BoundingBox.SizeLongitude > zone.GridDefinition.BoundingBox.SizeLongitude*50)
             {
                 return null;
             }

             var color = GenColor.Red;

             IShape textShape = new TextShape(zone.GridDefinition.BoundingBox.TopLeft, _Level.ToString()) {TextHeightPixel=10,Color=color };
             IShape bboxShape = new BoundingBoxShape(zone.GridDefinition.BoundingBox) { LineWidth = 1 , LineColor=color};

             return new List<IShape>() { textShape, bboxShape };



         }

         public override ChartLayerPriority Priority
         {
             get
             {
                 return ChartLayerPriority.AfterAll;
             }
         }
     }


    public class NestedBottomGeoLayer : GeoLayer
    {
        DataMatrixList _BottomMatrices;
        MinMax _RequestedMinMax;
        MinMax _AppliedMinMax;

        public NestedBottomGeoLayer(DataMatrixList orderedBottomMatrices,string groupName,MinMax minMax=null)
        {
            // The caller's matrices are copied into a new list in their given order.
            _BottomMatrices=new DataMatrixList();
            foreach(var data in orderedBottomMatrices)
            {
                data.FillHoles().FillHoles();

                _BottomMatrices.Add(data);
            }

            this.Group = groupName;
            _RequestedMinMax=minMax;
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            // The range is worked out again on every call and falls back to -20 to 0 when none was
            // given. The result is kept for GetNavDataBitmap.
            _AppliedMinMax=_RequestedMinMax;

            if(_AppliedMinMax==null)
            {
                _AppliedMinMax=new MinMax(-20,0);
            }

            var gradient = LinearColorGradient.CreateForDepth(_AppliedMinMax, PaletteKind.Solar);

            var mostRefinedShape= new DataMatrixGradientShape(_BottomMatrices,gradient);
            mostRefinedShape.MinimalColor=GenColor.Red;
            mostRefinedShape.MaximalColor=GenColor.FromArgb(50,0,0,0);

          return new List<IShape> { mostRefinedShape };
        }


        public override DataMatrix GetDataMatrixForCursor()
        {
            // Cursor readouts use the last matrix in the supplied order. With an empty list, LINQ
            // Last throws.
            return this._BottomMatrices.Last();
        }

        public override GenBitmap GetNavDataBitmap()
        {

            var NavBitmap = GenBitmap.FromSize(200,20);

            using(var g = GenGraphics.FromImage(NavBitmap))
            {
                // Prints the applied range with one decimal, so -20 to 0 gives "[-20.0,0.0]".
                // _AppliedMinMax stays null until GetShapes has run.
                var str = $"[{_AppliedMinMax.Min:0.0},{_AppliedMinMax.Max:0.0}]";

                g.DrawText(str, "Arial", 16, GenColor.Black, new Rectangle2DF(0,0,NavBitmap.Width,NavBitmap.Height),false,GenStringAlignment.Near,GenStringAlignment.Near,true);
            }

            return NavBitmap;
        }
    }


    public class NestedSwellGeoLayer : GeoLayer
    {
        DataMatrixList _NestedDirection;
        DataMatrixList _NestedHeight;
        MinMax _MinMax;

        public bool ShowGrid { get; set; } = false;
        public bool ShowHeightAsText { get; set; }=false;

        public NestedSwellGeoLayer(DataMatrixList nestedDirection, DataMatrixList nestedHeight,MinMax minMax=null)
        {
            _NestedHeight=new DataMatrixList();
            foreach(var dataMatrix in nestedHeight)
           {
               // Height matrices are stored as the results of FillHoles(5), while direction
               // matrices are copied unchanged.
               var matrix=dataMatrix.FillHoles(5);
               _NestedHeight.Add(matrix);
            }

            _NestedDirection = new DataMatrixList();
            _NestedDirection.AddRange(nestedDirection);

            _MinMax=minMax;
            if(_MinMax==null)
            {
                // With no range given, heights map over 0.5 to 1.1.
                _MinMax=new MinMax(0.5F,1.1F);
            }
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            var shapes = new List<IShape>();

            if (_NestedHeight.Count == 0)
            {
                return shapes;
            }

            var gradient = new LinearColorGradient( PaletteKind.LegacyWave,new MinMax(0,0),0.05F);
            var mostSizedGradientShape = new DataMatrixGradientShape(_NestedHeight, gradient,false);
            // The gradient is built with an empty range, and the layer's range is applied on the
            // shape instead.
            mostSizedGradientShape.MinMax =_MinMax;

            shapes.Add(mostSizedGradientShape);


            if(this.ShowGrid)
            foreach(var mat in _NestedHeight)
            {
                shapes.Add(new DataMatrixJustGridShape(mat,GenColor.FromArgb(30,GenColor.White)));
            }

            // Direction levels after the first get the first matrix as a coarser fallback. Every
            // level but the last is clipped to the next level's box. With three levels, level 0
            // clips to level 1's box, level 1 clips to level 2's, and level 2 draws unclipped.
            for (int i = 0; i < _NestedDirection.Count; i++)
            {
                DataMatrix lessRefined=null;
                if(i>0)
                {
                    lessRefined=_NestedDirection[0];
                }

                var shape= new DataMatrixArrowCloudShape(_NestedDirection[i], GenColor.FromArgb(150, GenColor.White),lessRefined);

                if (i < _NestedDirection.Count - 1)
                {
                    var nextBox = _NestedDirection[i + 1].BoundingBox;
                    shape.SetZoneToClip(nextBox);
                }

                shapes.Add(shape);
            }

            // Height text clouds follow the same clip rule but get no fallback matrix.
            if(this.ShowHeightAsText)
            for (int i = 0; i < _NestedHeight.Count; i++)
            {
                var shape = new DataMatrixPointCloudShape(_NestedHeight[i], GenColor.FromArgb(150, GenColor.White));
                if (i < _NestedHeight.Count - 1)
                {
                    var nextBox = _NestedHeight[i + 1].BoundingBox;
                    shape.SetZoneToClip(nextBox);
            }

                shapes.Add(shape);
            }

            return shapes;
        }



    }
}
