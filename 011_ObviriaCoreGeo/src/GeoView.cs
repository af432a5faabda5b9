/*
 * Renders a prioritized set of geo layers onto a GenGraphics surface, on top of the projection
 * supplied by LittleGeoView. For each layer, Draw keeps a cache of shapes tagged with the view
 * bounding box they were built for. It reuses the cache while that box still matches the view's
 * box, and otherwise rebuilds it, either inline or on a BackgroundWorker for threaded layers. A
 * layer's Dirty event, arriving through the collection passed to SetLayers, clears that layer's
 * cache tag and asks for a redraw. After the shapes, Draw adds hover markers, navigation bitmaps,
 * a cursor data panel and stacked legends. SetLayers must be called before Draw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obviria.Core;
using Obviria.GenDrawing;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// Holds one layer's built shapes, plus the view box they were computed for.
    /// IsUnderConstruction marks a build in progress so that a second build is not started.
    /// </summary>
    class GeoLayerCachedShapes
    {
        public List<IShape> Shapes { get; set; }
        public BoundingBox CanvasBoundingBoxForShapes { get; set; }
        public bool IsUnderConstruction { get; set; }

        /// <summary>
        /// Clearing the tag to Empty makes it differ from a computed view box, so the next Draw
        /// rebuilds this layer's shapes.
        /// </summary>
        public void SetDirty()
        {
            CanvasBoundingBoxForShapes = BoundingBox.Empty;
        }
    }

    /// <summary>
    /// A LittleGeoView plus an organized canvas for organized layers
    /// </summary>
    public class GeoView : LittleGeoView
    {

        GeoLayerCollection _Layers;
        Dictionary<GeoLayer, GeoLayerCachedShapes> _CachedShapes;
        bool _DrawDebugInfos;
        Point2DF _CursorPosition = Point2DF.Empty;
        List<IShape> _HoveredShapes;

        public bool DisableThreading { get; set; }

        public GenColor BackgroundColor { get; set; }

        public GeoView()
        {
            _CachedShapes = new Dictionary<GeoLayer, GeoLayerCachedShapes>();
            _DrawDebugInfos = true;
            _HoveredShapes = null;
            DisableThreading = true;
            BackgroundColor = GenColor.Transparent;
        }

        public bool DrawDebugInfos { get { return _DrawDebugInfos; } }

        public void SetLayers(GeoLayerCollection layers)
        {
            _Layers = layers;
            _Layers.Dirty += new GeoLayer.DirtyHandler(OnLayerDirty);
        }

        /// <summary>
        /// Layers with no cache entry yet need no invalidation, because Draw creates their entry
        /// already dirty.
        /// </summary>
        private void OnLayerDirty(GeoLayer sender)
        {
            RaiseViewModifiedAndNeedsRedraw();
            GeoLayerCachedShapes value;
            if (_CachedShapes.TryGetValue(sender, out value))
            {
                value.SetDirty();
            }
        }

        /// <summary>
        /// Each shape is drawn in its own try block, and any exception is swallowed. One failing
        /// shape does not stop the rest, and a null list draws nothing.
        /// </summary>
        private void DrawShapes(GenGraphics genGraphics, List<IShape> shapes)
        {
            if (shapes != null)
            {
                BoundingBox bb = BoundingBox;
                foreach (IShape shape in shapes)
                {
                    try
                    {
                        BoundingBox bbb = shape.BoundingBox;
                        shape.Draw(this, genGraphics);
                    }
                    catch { }
                }
            }
        }

        public void Draw(GenGraphics genGraphics)
        {
            // Clears only when the background has some opacity. A fully transparent color leaves
            // whatever the surface already holds.
            if (BackgroundColor.A > 0)
                genGraphics.Clear(BackgroundColor);

            List<TypedData> tdList = new List<TypedData>();

            // Layers are drawn in ascending Priority, so later, higher-priority layers paint over
            // earlier ones.
            foreach (GeoLayer layer in _Layers.OrderByPriority())
            {
                if (layer.Visible)
                {
                    if (layer is IGeoLayerObsoletDrawing)
                    {
                        (layer as IGeoLayerObsoletDrawing).ObsoletDraw(this, genGraphics);
                    }

                    GeoLayerCachedShapes value;
                    if (!_CachedShapes.TryGetValue(layer, out value))
                    {
                        value = new GeoLayerCachedShapes();
                        value.SetDirty();
                        _CachedShapes[layer] = value;
                    }

                    // The cache is valid only if it was built for exactly the current view box.
                    // Any pan, zoom or resize clears the view box, which makes this comparison
                    // fail.
                    if (value.CanvasBoundingBoxForShapes == BoundingBox)
                    {
                        DrawShapes(genGraphics, value.Shapes);
                    }
                    else if (!layer.Threaded || DisableThreading)
                    {
                        // The flag guards against re-entrant building. The finally block clears it
                        // even if GetShapes throws, so the layer is not left stuck as under
                        // construction.
                        if (value.IsUnderConstruction) throw new Exception("This is not normal. Layer's shapes should not be building twice simultaneously");
                        value.IsUnderConstruction = true;
                        List<IShape> shapes;
                        try
                        {
                            shapes = layer.GetShapes(this);
                        }
                        finally
                        {
                            value.IsUnderConstruction = false;
                        }
                        value.CanvasBoundingBoxForShapes = BoundingBox;
                        value.Shapes = shapes;
                        DrawShapes(genGraphics, value.Shapes);
                    }
                    else
                    {
                        // Threaded layers draw whatever shapes they already have (null on first
                        // use) while new ones are built in the background.
                        DrawShapes(genGraphics, value.Shapes);
                        if (!value.IsUnderConstruction && value.CanvasBoundingBoxForShapes != BoundingBox)
                        {
                            value.IsUnderConstruction = true;
                            // The tag is set before the build starts. Later Draw calls for this
                            // view then take the cached branch and keep showing the current shapes
                            // until the worker replaces them.
                            value.CanvasBoundingBoxForShapes = BoundingBox;
                            BackgroundWorker bw = new BackgroundWorker();

                            bw.DoWork += (sender, e) =>
                            {
                                try
                                {
                                    // An exception from GetShapes is swallowed, so the previous
                                    // shapes stay in place.
                                    value.Shapes = layer.GetShapes(this);
                                }
                                catch { }
                            };

                            bw.RunWorkerCompleted += (sender, e) =>
                            {
                                try
                                {
                                    // Clearing the flag in the completion handler allows another
                                    // background build once the view moves again.
                                    value.IsUnderConstruction = false;
                                    Console.WriteLine(layer.Group + " done");
                                }
                                catch { }
                            };

                            bw.RunWorkerAsync();
                        }
                    }


                    // Cursor readouts are gathered only from visible layers. Each layer may
                    // contribute typed values, plus one sample from its data matrix unless that
                    // sample is the no-data marker.
                    LatLon pos = PixelToPos(_CursorPosition);
                    List<TypedData> tds = layer.GetDataAtCursor(pos);
                    if (tds != null) tdList.AddRange(tds);

                    DataMatrix dm = layer.GetDataMatrixForCursor();
                    if (dm != null)
                    {
                        Point2D ij = dm.PosToPoint(pos);
                        float fl = dm.GetValue(ij);
                        if (!DataMatrix.IsNoData(fl))
                        {
                            TypedData td = new TypedData(dm.Type, fl);
                            tdList.Add(td);
                        }
                    }
                }
            }

            if (_HoveredShapes != null)
            {
                foreach (IShape shape in _HoveredShapes)
                {
                    // Only PointShape instances are highlighted. Each gets a 15-pixel,
                    // semi-transparent white disk drawn over its position.
                    if (shape is PointShape)
                    {
                        PointShape ps = new PointShape((shape as PointShape).Position)
                        { BusinessObject = null, Color = GenColor.FromArgb(100, GenColor.White), SizePixel = 15 };

                        DrawShapes(genGraphics, new List<IShape>() { ps });
                    }
                }
            }




            // A second pass draws each visible layer's navigation bitmap anchored at the
            // bottom-left corner. For a client height of 512 and a bitmap 100 high, it goes at y =
            // 412. The view disposes the bitmap after drawing it.
            foreach (GeoLayer layer in _Layers.OrderByPriority())
            {
                if (layer.Visible)
                {
                    GenBitmap bmp = layer.GetNavDataBitmap();
                    if (bmp != null)
                    {
                        Size2D bmpSize = bmp.Size;
                        Point2D offsetBottomLeft = new Point2D(0, _Projector._ClientSize.Height - bmpSize.Height);
                        genGraphics.DrawImage(bmp, offsetBottomLeft);
                        bmp.Dispose();
                    }
                }
            }

            // The zoom level is always the first panel row, shown with one decimal. A Level of 6
            // displays as "6.0".
            tdList.Insert(0, new TypedData("LEVEL",String.Format("{0:0.0}", _Projector.Level)));

            // On affiche les donnees sur la droite, pour le curseur
            if (DrawDebugInfos)
            {
                // The panel occupies the rightmost 200 pixels, with values starting 100 pixels
                // from the right edge. Each row is 10 pixels, so 3 rows give a panel 8 + 30 = 38
                // pixels tall. Titles longer than 15 characters are cut to 15 and followed by
                // "...".
                int yd = 2;
                int x1 = CanvasSize.Width - 200;
                int x2 = CanvasSize.Width - 100;
                genGraphics.FillRectangle(new Rectangle2DF(x1, 0, 200, 8 + tdList.Count * 10), GenColor.FromArgb(180, GenColor.Black));
                foreach (TypedData td in tdList)
                {
                    string title = td.Title;
                    if (title.Length > 15)
                    {
                        title = title.Substring(0, 15) + "...";
                    }
                    genGraphics.DrawText(title, "Tahoma", 8, GenColor.White, new Point2DF(x1 + 4, yd), true, GenStringAlignment.Left, GenStringAlignment.Left);
                    genGraphics.DrawText(td.Value, "Tahoma", 8, GenColor.White, new Point2DF(x2, yd), true, GenStringAlignment.Left, GenStringAlignment.Left);
                    yd += 10;
                }
            }

            int y = 0;
            foreach (GeoLayer layer in _Layers.OrderByPriority())
            {
                // y is passed by reference, so each layer's legend starts where the previous one
                // ended.
                layer.DrawLegendTopLeft(genGraphics, ref y);
            }
        }
    }

}
