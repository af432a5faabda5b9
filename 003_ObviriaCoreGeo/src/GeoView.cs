using Obviria.Core;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// Cached shape, at given geoview boundary 
    /// </summary>
    class GeoLayerCachedShapes
    {
        /// <summary>
        /// Shapes are valid only for the exact view box they were built for; any other box means
        /// they are stale.
        /// </summary>
        public BoundingBox CanvasBoundingBoxForShapes { get; set; }
        public List<IShape>? Shapes { get; set; }
        public bool IsUnderConstruction { get; set; }

        public bool IsDirty(BoundingBox currentGeoViewBoundingBox)
        {
            // SetDirty stores Empty, which differs from any real view box, so the next Draw
            // rebuilds the layer.
            return (currentGeoViewBoundingBox != CanvasBoundingBoxForShapes);
        }

        public void SetDirty()
        {
            CanvasBoundingBoxForShapes = BoundingBox.Empty;
        }
    }

    public class GeoView : LittleGeoView
    {
        GeoLayerCollection? _Layers;  // List of all the layers this geo view makes use of

        /// <summary>
        /// The shapes for a given layer, for a specific bouding box.
        /// - The shapes inside are in geo coordinates. When the canvas is moved/zoomed/resized, only projection is needed.
        /// </summary>
        Dictionary<GeoLayer, GeoLayerCachedShapes> _CachedShapes;

        bool _DrawDebugInfos;

        public bool DisableThreading { get; set; }

        /// <summary>
        /// The color to erase the background, the GL views will use. Setting Alpha to zero disables it.
        /// </summary>
        public global::GenDrawing.GenColor BackgroundColor { get; set; }


        List<IShape>? _HoveredShapes;

        Point2DF _CursorPosition = Point2DF.Empty;


        #region Constructor

        /// <summary>
        /// Threading starts disabled, so every layer is built synchronously inside Draw until
        /// DisableThreading is cleared.
        /// </summary>
        public GeoView()
        {
            _CachedShapes = new Dictionary<GeoLayer, GeoLayerCachedShapes>();
            _DrawDebugInfos = true;
            _HoveredShapes = null;
            DisableThreading = true;
            BackgroundColor = global::GenDrawing.GenColor.Transparent;
        }

        #endregion

        /// <summary>
        /// Drawing some additionnal debug layers over geo view
        /// </summary>
        public bool DrawDebugInfos
        {
            get { return _DrawDebugInfos; }
            set { _DrawDebugInfos = value; }
        }


        #region LayerManagement

        /// <summary>
        /// Set or replaces the layer collection, and hooks the events around
        /// </summary>
        public void SetLayers(GeoLayerCollection? layers)
        {
            _Layers = layers;

            _Layers.Dirty += OnLayerDirty;
        }

        /// <summary>
        /// Gets the layers
        /// </summary>
        public GeoLayerCollection? Layers
        {
            get { return _Layers; }
        }
        #endregion

        #region Public methods for extracting information

        /// <summary>
        /// Gets the shapes that are hovered by the mouse, if any
        /// shapes are taken in order of priority for the visible layers
        /// </summary>
        /// <value>The hovered shapes or null if none</value>
        public List<IShape>? HoveredShapes
        {
            get
            {
                return _HoveredShapes;
            }
        }
        #endregion

        /// <summary>
        /// When a layer becomes dirty, the view has to be redrawn
        /// </summary>
        void OnLayerDirty(GeoLayer sender)
        {
            // Only the stored box is reset; the old shapes stay in the cache and keep being drawn
            // until the rebuild replaces them.
            RaiseViewModifiedAndNeedsRedraw();

            // Invalidating the cache for that layer, so that its shapes are computed again in Draw()
            GeoLayerCachedShapes? cachedShapesForLayer;
            if (_CachedShapes.TryGetValue(sender, out cachedShapesForLayer))
                cachedShapesForLayer.SetDirty();
        }

        #region Drawing

        void DrawShapes(global::GenDrawing.GenGraphics genGraphics, List<IShape>? shapes)
        {
            if (shapes != null)
            {
                foreach (var shape in shapes)
                {
                    // One failing shape must not stop the rest of the layer, or the view, from
                    // drawing.
                    try
                    {
                        shape.Draw(this, genGraphics);
                    }
                    catch 
                    {
                        // if an error occured we just don't draw the shape
                    }
                }
            }
        }

        /// <summary>
        /// Gets the shapes intersected at the specified position (in degrees), layer by layer in order of priority
        /// pt is the position of the mouse
        /// </summary>
        /// <returns>List of shapes with their intersection distance</returns>
        public List<(IShape, Double)> GetIntersectedShapes(LatLon pt)
        {
            // shapes with their intersection distance
            List<(IShape, Double)> orderedShapes = new List<(IShape, Double)>();

            // for each visible layer we compute a set of intersected
            // shapes, then we append the result to the current orderedShapes
            foreach (var layer in _Layers!.OrderByPriority())
            {
                // skip non visible layers
                if (!layer.Visible)
                    continue;

                // is there anything to be drawn?
                GeoLayerCachedShapes? cachedShapesForLayer;
                if (_CachedShapes.TryGetValue(layer, out cachedShapesForLayer) == false)
                    continue;

                // check if there are any shapes to be checked
                List<IShape>? shapes = cachedShapesForLayer.Shapes;
                if (shapes == null)
                    continue;

                foreach (var shape in shapes)
                {
                    // only process business shapes (that can be clicked and have a tooltip)
                    if (shape.BusinessObject == null)
                        continue;

                    // Shapes that do not implement IIntersectable can never be hit. Results are
                    // appended layer by layer in priority order, not sorted by distance, and
                    // layers never drawn contribute nothing.
                    var businessShape = shape as IIntersectable;

                    if (businessShape != null)
                    {
                        Double distance;
                        if (businessShape.Intersects(this, pt, out distance))
                        {
                            (IShape, Double) shapeAtDistance = (shape, distance);
                            orderedShapes.Add(shapeAtDistance);
                        }
                    }
                }
            }

            return orderedShapes;
        }

        /// <summary>
        /// Adds a layer into the internal collection (that will be created only if it had never been set
        /// </summary>
        public void AddLayer(GeoLayer layer)
        {
            // Creating the collection through SetLayers also hooks its Dirty event.
            if (Layers == null)
                SetLayers(new GeoLayerCollection());

            Layers!.Add(layer);
        }

        /// <summary>
        /// Draws the current geo view using the given objects
        /// </summary>
        public void Draw(global::GenDrawing.GenGraphics genGraphics)
        {
            List<TypedData> dataAtCursor;
            // Uses the position from the last mouse move, which is Empty before any move.
            var cursorLatLon = PixelToPos(_CursorPosition);

            // Zero alpha skips clearing, so whatever is already in the target shows through.
            if (BackgroundColor.A > 0)
            {
                genGraphics.Clear(BackgroundColor);
            }

            dataAtCursor = new List<TypedData>();

            foreach (var layer in _Layers!.OrderByPriority())
            {
                if (!layer.Visible) continue;

                if (layer is IGeoLayerObsoletDrawing)
                    (layer as IGeoLayerObsoletDrawing)!.ObsoletDraw(this, genGraphics);

                GeoLayerCachedShapes? shapesPossiblyOnDirty;
                // First draw of this layer: a dirty entry forces one of the build paths below.
                if (_CachedShapes.TryGetValue(layer, out shapesPossiblyOnDirty) == false)
                {
                    shapesPossiblyOnDirty = new GeoLayerCachedShapes();
                    shapesPossiblyOnDirty.SetDirty();
                    _CachedShapes[layer] = shapesPossiblyOnDirty;
                }
                var shapesNotNecessarilyValid = shapesPossiblyOnDirty;

                if (shapesNotNecessarilyValid.CanvasBoundingBoxForShapes == this.BoundingBox)
                {
                    DrawShapes(genGraphics, shapesNotNecessarilyValid.Shapes);
                }
                else if (!layer.Threaded || DisableThreading)
                {
                    // Guards against a synchronous build starting while a background build of the
                    // same layer is still running, e.g. when Threaded or DisableThreading changed
                    // between frames.
                    if (shapesNotNecessarilyValid.IsUnderConstruction)
                        throw new Exception("This is not normal. Layer's shapes should not be building twice simultaneously");
                    shapesNotNecessarilyValid.IsUnderConstruction = true;
                    List<IShape>? shapes;
                    try
                    {
                        shapes = layer.GetShapes(this);
                    }
                    finally
                    {
                        shapesNotNecessarilyValid.IsUnderConstruction = false;
                    }
                    // The box is stored only after GetShapes returns, so an exception leaves the
                    // entry marked dirty.
                    shapesNotNecessarilyValid.CanvasBoundingBoxForShapes = this.BoundingBox;
                    shapesNotNecessarilyValid.Shapes = shapes;

                    DrawShapes(genGraphics, shapesNotNecessarilyValid.Shapes);
                }
                else
                {
                    // Drawing what is valid
                    DrawShapes(genGraphics, shapesNotNecessarilyValid.Shapes);

                    // Recomputing
                    if (!shapesNotNecessarilyValid.IsUnderConstruction)
                    {
                        // At most one background build per layer; frames drawn meanwhile reuse the
                        // previous shapes.
                        if (shapesNotNecessarilyValid.CanvasBoundingBoxForShapes != this.BoundingBox)
                        {
                            shapesNotNecessarilyValid.IsUnderConstruction = true;
                            // The box is recorded before the build finishes, so later frames at
                            // the same view take the cache-hit path and draw the old shapes until
                            // the worker replaces them. If the view moves meanwhile, the mismatch
                            // triggers another build once this one completes.
                            shapesNotNecessarilyValid.CanvasBoundingBoxForShapes = this.BoundingBox;
                            System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
                            bw.DoWork += delegate (object? sender, System.ComponentModel.DoWorkEventArgs e)
                            {
                                try
                                {
                                    // GetShapes runs on the worker thread and reads the view as it
                                    // is at that moment. Exceptions are swallowed, leaving the
                                    // previous shapes in place.
                                    shapesNotNecessarilyValid.Shapes = layer.GetShapes(this);
                                }
                                catch
                                {
                                    // ok...
                                }
                            };
                            // Clearing the flag here lets the next Draw start a new build. No
                            // redraw is requested, so new shapes appear only on the next Draw.
                            bw.RunWorkerCompleted += delegate (object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                            {
                                try
                                {
                                    shapesNotNecessarilyValid.IsUnderConstruction = false;
                                    Console.WriteLine(layer.Group + " done");
                                }
                                catch
                                {
                                    // ok...
                                }
                            };
                            bw.RunWorkerAsync();
                        }
                    }
                }

                // Information at cursor position
                {
                    // Cursor data is collected for every visible layer, whichever build path ran
                    // above.
                    var layerLastInfoOnCursorPosition = layer.GetDataAtCursor(cursorLatLon);
                    if (layerLastInfoOnCursorPosition != null)
                        dataAtCursor.AddRange(layerLastInfoOnCursorPosition);

                    DataMatrix? dataMatrix = layer.GetDataMatrixForCursor();
                    if (dataMatrix != null)
                    {
                        var cursorPoint = dataMatrix.PosToPoint(cursorLatLon);
                        var val = dataMatrix.GetValue(cursorPoint);
                        // No-data cells are skipped so the readout shows only real values.
                        if (!DataMatrix.IsNoData(val))
                            dataAtCursor.Add(new TypedData(dataMatrix.Type, val));
                    }
                }

            }

            #region Moving shape that are hovered
            // Hovered point shapes get a translucent white 15-pixel highlight over all layers;
            // other shape types get none. The highlight is drawn only, never cached, so it is
            // never hit-tested.
            if (_HoveredShapes != null)
            {
                foreach (var shape in _HoveredShapes)
                {
                    if (shape is PointShape)
                    {
                        var temporaryPoint = new PointShape((shape as PointShape)!.Position);
                        temporaryPoint.BusinessObject = null;
                        temporaryPoint.Color = global::GenDrawing.GenColor.FromArgb(100, global::GenDrawing.GenColor.White);
                        temporaryPoint.SizePixel = 15;
                        DrawShapes(genGraphics, new List<IShape> { temporaryPoint });
                    }
                }
            }

            #endregion

            #region NavigationView data bitmap
            foreach (GeoLayer layer in _Layers.OrderByPriority())
            {
                if (!layer.Visible) continue;

                global::GenDrawing.GenBitmap? bmp = layer.GetNavDataBitmap();
                if (bmp != null)
                {
                    Size2D bmpSize = bmp.Size;
                    // Anchored at the bottom-left: y is client height minus bitmap height, e.g.
                    // 512 - 100 = 412.
                    Point2D bmpVirtualPosition = new Point2D(0, _Projector._ClientSize.Height - bmpSize.Height);
                    genGraphics.DrawImage(bmp, (Point2DF)bmpVirtualPosition);
                    // Each call must return a bitmap the view can own, since it is disposed right
                    // after drawing.
                    bmp.Dispose();
                }
            }
            #endregion

            #region Debug informations
            // The LEVEL row always comes first, with one decimal, e.g. "12.5"; it is added even
            // when debug infos are hidden, though then not drawn.
            dataAtCursor.Insert(0, new TypedData("LEVEL", $"{_Projector.Level:0.0}"));

            if (DrawDebugInfos)
            {
                int lineY = 2;
                int titleX, valueX;
                titleX = CanvasSize.Width - 200;
                valueX = CanvasSize.Width - 100;

                // Panel height is 8 pixels plus 10 per row, e.g. 3 rows give 38.
                genGraphics.FillRectangle(new Rectangle2DF(titleX, 0, 200, 8 + dataAtCursor.Count * 10), global::GenDrawing.GenColor.FromArgb(180, global::GenDrawing.GenColor.Black));
                foreach (TypedData info in dataAtCursor)
                {
                    string title = info.Title;
                    // Titles longer than 15 characters are cut to 15 followed by "...".
                    if (title.Length > 15)
                        title = title.Substring(0, 15) + "...";

                    genGraphics.DrawText(title, "Tahoma", 8, global::GenDrawing.GenColor.FromArgb(255, global::GenDrawing.GenColor.White), new Point2DF(titleX + 4, lineY), true, global::GenDrawing.GenStringAlignment.Near, global::GenDrawing.GenStringAlignment.Near);
                    genGraphics.DrawText(info.Value, "Tahoma", 8, global::GenDrawing.GenColor.FromArgb(255, global::GenDrawing.GenColor.White), new Point2DF(valueX, lineY), true, global::GenDrawing.GenStringAlignment.Near, global::GenDrawing.GenStringAlignment.Near);

                    lineY += 10;
                }
            }
            #endregion

            #region Legends

            /*y*/
            int line = 0;

            // Legends are requested from every layer, visible or not; each one advances line past
            // what it drew.
            foreach (GeoLayer geoLayer in _Layers.OrderByPriority())
            {
                geoLayer.DrawLegendTopLeft(genGraphics, ref line);
            }

            #endregion
        }

        #endregion

        #region MOUSE
        /// <summary>
        /// Moves the mouse.
        /// </summary>
        /// <param name="mousePos">The pixel position of the mouse</param>
        /// <param name="leftButton">if set to <c>true</c> [left button]</param>
        public void OnMousePosition(Point2D mousePos, bool leftButton)
        {
            try
            {
                // pt : mouse position in lat lon
                var pt = PixelToPos((Point2DF)mousePos);

                // Reset on every move, so only a move with the left button down and a known
                // previous position counts as scrolling.
                _HasJustScrolled = false;
                // The first move has no previous position, so it cannot scroll.
                if (!mousePos.IsEmpty && (_CursorPosition.IsEmpty == false))
                {
                    // Displacement in pixels, e.g. from (100,50) to (110,45) gives (10,-5).
                    Point2DF displacement = new Point2DF(mousePos.X - _CursorPosition.X, mousePos.Y - _CursorPosition.Y);
                    if (leftButton)
                    {
                        Scroll(displacement);
                        _HasJustScrolled = true;
                    }
                }

                // Layers see every move, in insertion order, even while dragging.
                foreach (GeoLayer geoLayer in _Layers!)
                {
                    if (geoLayer.Visible)
                        geoLayer.OnMousePosition(mousePos, this, leftButton);
                }

                if (_HasJustScrolled)
                {
                    // While scrolling, we must not consider that the mouse is over a shape
                    _HoveredShapes = null;
                }
                else
                {
                    var fullIntersectedShapesOrdered = GetIntersectedShapes(pt);

                    if (fullIntersectedShapesOrdered.Count > 0)
                    {
                        _HoveredShapes = new List<IShape>();
                        foreach (var fullIntersectedShape in fullIntersectedShapesOrdered)
                        {
                            if (fullIntersectedShape.Item1.BusinessObject != null)
                                _HoveredShapes.Add(fullIntersectedShape.Item1);
                        }

                        if (_HoveredShapes.Count == 0)
                            _HoveredShapes = null;
                    }
                    else
                        _HoveredShapes = null;
                }

                // Stored last so the next move measures its displacement from here. An exception
                // above skips this, and the next displacement is then measured from an older
                // position.
                _CursorPosition = (Point2DF)mousePos;
            }
            catch
            {
                // errors while tracking the mouse are ignored
            }
        }

        /// <summary>
        /// Clicks the mouse.
        /// </summary>
        /// <param name="mousePos">The pixel position of the mouse.</param>
        /// <param name="leftButton">if set to <c>true</c> [left button].</param>
        /// <returns>true if one layer handles the click</returns>
        public bool OnMouseClick(Point2D mousePos, bool leftButton)
        {
            var hasBeenHandled = false;
            // Clicks go in insertion order, not priority order; the first visible layer returning
            // true ends the search.
            foreach (GeoLayer geoLayer in _Layers!)
            {
                if (geoLayer.Visible)
                {
                    hasBeenHandled = geoLayer.OnMouseClick(mousePos, this, leftButton);
                    if (hasBeenHandled)
                        break;
                }
            }

            return hasBeenHandled;
        }

        #endregion
    }
}
