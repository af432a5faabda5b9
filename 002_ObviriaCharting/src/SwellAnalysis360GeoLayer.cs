/*
 * Shows on a map the swell results of one swell analysis for the direction and period held in a
 * shared SuperSelection. A change to the selection marks the layer dirty. GetShapes then keeps the
 * closest SWAN runs with the selected period, draws them through a NestedSwellGeoLayer, and adds a
 * polar at the mouse position. Mouse clicks write back into the selection: a left click sets the
 * direction, any other click steps the period. GetNavDataBitmap plots polar curves with a marker
 * for the selected direction. GetDataMatrixForCursor reads the height matrices stored by the last
 * GetShapes call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Obviria.BusinessObjects;
using Obviria.CoreGeo;
using GenDrawing;
using Obviria.Core;
using Obviria.Grapher2D;
using ReefExplorer;
using Obviria.DAL;
using Obviria.Charting.Layers;

namespace Obviria.Charting
{
    class SwellAnalysis360GeoLayer : GeoLayer
    {
        Obviria.BusinessObjects.SwellAnalysis _SwellAnalysis360;
        List<IShape> _Shapes;
        /// <summary>
        /// These are the height matrices from the most recent GetShapes call. Until GetShapes has
        /// run, GetDataMatrixForCursor finds nothing and returns null.
        /// </summary>
        DataMatrixList _CurrentSwellHeightMatrices;
        /// <summary>
        /// Stays empty until the mouse moves over the canvas. While it is empty, GetShapes adds no
        /// polar shape.
        /// </summary>
        LatLon _MousePosition = LatLon.Empty;
        SuperSelection _SuperSelection;
        ISurfSpotDAL _SurfSpotDAL;

        public bool ShowSwellHeightAsText { get; set; }
        public bool ShowMatrixGrid { get; set; }
        /// <summary>
        /// Static, so every instance shares it. When true, GetShapes returns null instead of a
        /// shape list.
        /// </summary>
        static bool DontGetShape = false;

        public SwellAnalysis360GeoLayer(SwellAnalysis swellAnalysis360)
        {
            Group = swellAnalysis360.Name + "//Swell";
            _SwellAnalysis360 = swellAnalysis360;
            _SuperSelection = MelnerioNinject.Get<SuperSelection>();
            // This subscription keeps the layer reachable from the shared selection until Dispose
            // removes it.
            _SuperSelection.Changed += _SuperSelection_Changed;
            ShowMatrixGrid = false;
            ShowSwellHeightAsText = true;
            Threaded = false;
            _SurfSpotDAL = MelnerioNinject.Get<ISurfSpotDAL>();
        }

        private void _SuperSelection_Changed()
        {
            OnDirty();
        }

        /// <summary>
        /// Fills in defaults when the selection is incomplete. An empty direction becomes the
        /// spot's global coast heading plus 180 degrees, so a heading of 90 yields 90 plus the
        /// 180-degree angle. A period of zero becomes 10 seconds.
        /// </summary>
        void GetSwellDirectionAndPeriod(out Angle swellDirection, out float swellPeriod)
        {
            swellDirection = _SuperSelection.SelectedSwellDefinition.Direction;
            if (swellDirection.IsEmpty)
            {
                swellDirection = _SurfSpotDAL.Get((int)_SwellAnalysis360.SpotFID).GlobalCoastHeading + Angle.Angle180;
            }
            swellPeriod = _SuperSelection.SelectedSwellDefinition.Period;
            if (swellPeriod == 0)
            {
                swellPeriod = 10;
            }
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            if (DontGetShape)
            {
                return null;
            }

            // Shapes from the previous call are disposed before the list is replaced.
            if(_Shapes != null)
            {
                foreach (IShape sh in _Shapes)
                {
                    sh.Dispose();
                }
            }

            Angle swellDirection;
            float swellPeriod;
            GetSwellDirectionAndPeriod(out swellDirection, out swellPeriod);
            
            
            List<SwanRun> swanRuns = _SwellAnalysis360.GetClosestSwanRuns(swellDirection);
            // The period filter uses exact float equality. A selected period that matches no run
            // leaves both matrix lists empty.
            swanRuns = swanRuns.Where(sw => sw.Swell.Period == swellPeriod).ToList();

            _CurrentSwellHeightMatrices = new DataMatrixList();
            DataMatrixList matrixSwellDirection = new DataMatrixList();
            // The height and direction lists are filled from the same runs in the same order, so
            // the i-th height matrix pairs with the i-th direction matrix.
            foreach (SwanRun sr in swanRuns)
            {
                _CurrentSwellHeightMatrices.Add(sr.MatrixSwellHeight);
            }
            foreach (SwanRun sr in swanRuns)
            {
                matrixSwellDirection.Add(sr.MatrixSwellDirection);
            }

            _Shapes = new List<IShape>();
            NestedSwellGeoLayer nsgl = new NestedSwellGeoLayer(
                nestedDirection: matrixSwellDirection,
                nestedHeight: _CurrentSwellHeightMatrices);
            nsgl.ShowGrid = ShowMatrixGrid;
            nsgl.ShowHeightAsText = ShowSwellHeightAsText;
            nsgl.Visible = true;
            _Shapes.AddRange(nsgl.GetShapes(canvas));

            // A polar is added only when some height data exists and the mouse position is known.
            if(_CurrentSwellHeightMatrices.Count > 0 && _MousePosition.IsEmpty == false)
            {
                GenColor[] polarWhites = new GenColor[] { GenColor.White, GenColor.FromArgb(150, GenColor.White), GenColor.FromArgb(100, GenColor.White), GenColor.FromArgb(50, GenColor.White) };
                
                int stepCount;
                // With _PolarK at 3, this gives 2^3 = 8 steps.
                stepCount = (int)Math.Pow(2, this._PolarK);
                SwellPolar swellPolar = _SwellAnalysis360.ComputePolar(_MousePosition, -1, stepCount, null, _PolarMediumMaxCoef);
                if(swellPolar != null && swellPolar.Periods.Length > 0)
                {
                    PolarShape sh = new Layers.PolarShape(_MousePosition, swellPolar, swellPeriod);
                    // With _PolarK at 3, this picks the fourth entry, and its alpha is then set to
                    // 100.
                    GenColor polarColor = polarWhites[this._PolarK % polarWhites.Length];
                    sh.Color = GenColor.FromArgb(100, polarColor);
                    // The pen is 1 pixel wide when _PolarK is positive and 2 pixels when it is
                    // zero.
                    sh.PenWidth = _PolarK > 0 ? 1 : 2;
                    sh.SizePixel = 150;
                    _Shapes.Add(sh);
                }
            }

            return _Shapes;
        }

        public override void OnMousePosition(Point2D mousePos, IGeoCanvas canvas, bool leftButton)
        {
            // An empty pixel position clears the stored position, which stops the polar from being
            // drawn.
            _MousePosition = canvas.PixelToPos(mousePos);
            if(mousePos.IsEmpty)
            {
                _MousePosition = LatLon.Empty;
            }
            base.OnMousePosition(mousePos, canvas, leftButton);

        }

        public override bool OnMouseClick(Point2D mousePos, IGeoCanvas canvas, bool leftButton)
        {
            if (leftButton)
            {
                // The offset is measured from the canvas centre. The y offset is negated for Atan2
                // because screen y grows downward: a click straight above the centre gives
                // Atan2(h, 0) = 90 degrees in trigonometric terms before SwitchTrigoGeo converts
                // it.
                int x = mousePos.X - canvas.CanvasSize.Width/2;
                int y = mousePos.Y - canvas.CanvasSize.Height/2;
                Angle swellDirection = Angle.FromRad(Math.Atan2(-y, x))
                    .SwitchTrigoGeo();

                _SuperSelection.SelectedSwellDefinition = SwellDefinition.SetDirection(_SuperSelection.SelectedSwellDefinition, swellDirection);
            }
            else
            {
                // Other buttons step to the smallest period strictly greater than the current one,
                // wrapping to the smallest. With periods 8, 10 and 12 and a current period of 12,
                // no entry is greater, so j falls back to 0 and 8 is chosen. With no periods at
                // all, l[0] throws.
                List<float> l = _SwellAnalysis360.Periods.OrderBy(p => p).ToList();
                int j = -1;
                for(int i = 0; i < l.Count; i++)
                {
                    if(l[i] > _SuperSelection.SelectedSwellDefinition.Period)
                    {
                        j = i;
                        break;
                    }
                }
                if(j == -1)
                {
                    j = 0;
                }
                float newPeriod = l[j];
                _SuperSelection.SelectedSwellDefinition = SwellDefinition.SetPeriod(_SuperSelection.SelectedSwellDefinition, newPeriod);
            }
            
            // The click is reported as handled in both branches.
            return true;
        }

        /// <summary>
        /// Builds a 400×200 RGBA panel with the polar curves, a vertical marker at the selected
        /// direction and a caption. Any exception during the build yields null.
        /// </summary>
        public override GenBitmap GetNavDataBitmap()
        {
            GenBitmap bitmap = null;
            try
            {
                SurfSpot ss = null;
                // The spot is looked up only for a positive SpotFID. It is needed for the fallback
                // polar and the caption name.
                if(_SwellAnalysis360.SpotFID > 0)
                {
                    ss = this._SurfSpotDAL.Get((int)_SwellAnalysis360.SpotFID);
                }

                bitmap = GenBitmap.FromSize(new Size2D(400, 200), GenPixelFormat.RGBA32);
                using (GenGraphics graphic = GenGraphics.FromImage(bitmap))
                {
                    Rectangle2D r = new Rectangle2D(new Point2D(0, 0), bitmap.Size);
                    ProjectionAdaptative projection = new ProjectionAdaptative(r);
                    projection.OrthoNormed = false;
                    BoundingRectangle bound = new BoundingRectangle(0, 1, 360, 0);
                    projection.DataBounds = bound;
                    Rectangle2DF sourceRectF = new Rectangle2DF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);
                    graphic.FillRectangle(sourceRectF, GenColor.FromArgb(100, GenColor.Black));
                    Grapher grapher = new Grapher(graphic, projection);
                    
                    GenColor[] periodColors = new GenColor[] { GenColor.Blue, GenColor.Orange, GenColor.Red };
                    int colorIndex = 0;
                    int stepCount;

                    string positionForPolarName = "";
                    stepCount = (int)Math.Pow(2, this._PolarK);
                    SwellPolar swellPolar = _SwellAnalysis360.ComputePolar(_MousePosition, -1, stepCount,  null, _PolarMediumMaxCoef);
                    // When the mouse position gives no polar, the spot position is used instead,
                    // and the spot name goes into the caption.
                    if(swellPolar == null || swellPolar.Periods.Length == 0)
                    {
                        if(ss != null)
                        {
                            swellPolar = _SwellAnalysis360.ComputePolar(ss.Position, -1, stepCount, null, _PolarMediumMaxCoef);
                            positionForPolarName = ss.SpotName;
                        }
                    }
                    if (swellPolar != null)
                    {
                        foreach (float sp in swellPolar.Periods)
                        {
                            List<BasicGraphPoint> lbgp = new List<BasicGraphPoint>();
                            foreach (SwellPolarItem swellPolarItem in swellPolar.GetPointsForPeriod(sp))
                            {
                                Angle c = swellPolarItem.OutsideSwellDirection;
                                float value = swellPolarItem.SwellHeightPercentage;
                                BasicGraphPoint bgp = new BasicGraphPoint((float)c.Degree360, value);
                                lbgp.Add(bgp);
                            }
                            float thickness = this._PolarK > 0 ? 1 : 2;
                            // Three colours cycle here, so the fourth period reuses blue.
                            GenColor lineColor = periodColors[colorIndex % periodColors.Length];
                            grapher.DrawLines(lbgp, thickness, lineColor);
                            colorIndex++;
                        }
                    }
                    
                    
                    Angle swellDirection;
                    float swellPeriod;
                    GetSwellDirectionAndPeriod(out swellDirection, out swellPeriod);

                    float x = (float)swellDirection.Degree;
                    Point2DF markerScreenPos = projection.ToScreen(new Point2DF(x, 0));

                    grapher.DrawLine(new BasicGraphPoint(x, 0), new BasicGraphPoint(x, 100), 5, GenColor.White);
                    // The caption is position name, period and direction. The name stays empty
                    // when the polar came from the mouse position.
                    string text = string.Format("{0} {1}s {2}", positionForPolarName, swellPeriod, swellDirection.ToText(true, false, true, false));   
                    graphic.DrawText(text, "Arial", 20, GenColor.FromArgb(128, GenColor.White), new Point2DF(10, 10), true);


                    BaseLineOptions baseLineOptions = new BaseLineOptions()
                    {
                        LinesColor = GenColor.FromArgb(100, GenColor.White),
                        RepereColor = GenColor.White,
                        XValuesColor = GenColor.White,
                        YValuesColor = GenColor.White,
                    };
                    grapher.DrawBaseline(baseLineOptions);

                    // A period that the analysis does not define, such as the default 10, gets a
                    // centred warning over the whole panel.
                    if(!_SwellAnalysis360.Periods.OrderBy(p => p).ToList().Contains(swellPeriod))
                    {
                        graphic.DrawText("PERIOD " + swellPeriod.ToString() + " NOT DEFINED", "arial", 20, GenColor.White, new Rectangle2DF(0, 0, bitmap.Size.Width, bitmap.Size.Height), true, GenStringAlignment.Center, GenStringAlignment.Center, true);
                    }
                }
            }
            catch
            {
                bitmap = null;
            }
            return bitmap;
        }

        public override DataMatrix GetDataMatrixForCursor()
        {
            DataMatrix matrix = null;
            if(_CurrentSwellHeightMatrices != null)
                for (int i = _CurrentSwellHeightMatrices.Count - 1; i >= 0; i--)
                {
                    var m = _CurrentSwellHeightMatrices[i];

                    if (m.BoundingBox.Contains(this._MousePosition))
                    {
                        matrix = m;
                        break;
                    }
                }
            return matrix;
        }

        /// <summary>
        /// This exponent sets the polar step count as 2^_PolarK, and it also sets line width and
        /// colour choice.
        /// </summary>
        private int _PolarK = 3;
        /// <summary>
        /// Passed unchanged to every ComputePolar call.
        /// </summary>
        private float _PolarMediumMaxCoef = 0.9f;
        public override void Dispose()
        {
            // Removes the handler added in the constructor.
            _SuperSelection.Changed -= _SuperSelection_Changed;
        }
    }
}
