/*
 * Wraps a SkiaSharp canvas and exposes drawing, text, image and transform calls over the program's
 * own point, rectangle and color types. The canvas draws into a bitmap, a GPU or raster surface,
 * or a canvas supplied by the caller. Each drawing call converts its arguments with the static
 * Convert overloads and makes one canvas call, reusing cached paints where it can. The three _Owns
 * flags record which of the bitmap, surface and canvas the instance created, and Dispose frees
 * only those. Each Push call saves the canvas state and counts it, and PopTransform must undo it
 * before disposal. Typefaces are cached in a static dictionary shared by all instances.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

using SkiaSharp;
using Obviria.Core;
using static Obviria.Core.Data.Logger;
namespace GenDrawing
{
    /// <summary>
    /// Each instance holds one canvas. _Bitmap or _Surface, when set, is what that canvas draws
    /// into. DrawOtherGraphics and the SnapShot methods read pixels from whichever of the two is
    /// set, trying the bitmap first.
    /// </summary>
    public class GenGraphics : IDisposable
    {
        /// <summary>
        /// Ownership flags: a true flag means the matching object was created here and Dispose
        /// frees it. Objects passed in by the caller are left to the caller.
        /// </summary>
        bool _OwnsCanvas; // Dispose able ?
        SKCanvas _Canvas;
        bool _OwnsBitmap; // For Dispose
        SKBitmap _Bitmap;
        bool _OwnsSurface; // For Dispose
        SKSurface _Surface;
        /// <summary>
        /// Number of Push calls not yet matched by PopTransform. Dispose breaks into the debugger
        /// when it is not zero. SaveState and RestoreState leave it unchanged.
        /// </summary>
        int _NumberOfStackedMatrices;
        bool _TextGDIMode = false;
        /// <summary>
        /// Logical size. The size, bitmap and surface constructors set it. The canvas constructor
        /// leaves it at its default until the Size property is assigned. SnapShot() sizes its new
        /// bitmap from it.
        /// </summary>
        Size2D _Size;

        /// <summary>
        /// Draws into the given bitmap's pixels without taking ownership of them. It behaves the
        /// same as FromImage.
        /// </summary>
        public static GenGraphics FromBitmap(GenBitmap bmp)
        {
            return new GenGraphics(bmp);
        }

        /// <summary>
        /// Returns the SKSurface typed as object, or null for instances backed by a bitmap or by a
        /// caller's canvas.
        /// </summary>
        public object Surface { get { return _Surface; } }

        /// <summary>
        /// On PC this builds an opaque, bitmap-backed instance through the size constructor, with
        /// high-quality bitmap filtering. Elsewhere it creates a new OpenGL context and an
        /// unbudgeted GPU surface, and turns high-quality filtering off. That surface is not marked
        /// as owned, because the surface constructor sets _OwnsSurface to false.
        /// </summary>
        public static GenGraphics CreateHardwareAcceleratedOpenGL(Size2D size)
        {
            if (PlateformTools.IsPC())
            {
                return new GenGraphics(size, true, true);
            }
            else
            {
                var imageInfo = new SKImageInfo(size.Width, size.Height);
                var surface = SKSurface.Create(GRContext.CreateGl(), false, imageInfo);
                var r = new GenGraphics(surface, size);
                r.HighQualityBitmapRendering = false;
                return r;
            }
        }

        /// <summary>
        /// A null context gives an in-memory raster surface instead of a GPU one. If Skia cannot
        /// create the surface, an error is logged and null is returned, so callers must check the
        /// result. The new instance owns the surface, so Dispose frees it. The flag is set after
        /// construction because the surface constructor clears it.
        /// </summary>
        public static GenGraphics CreateHardwareAcceleratedOpenGL(Size2D size, object grContextUnTyped)
        {
            var imageInfo = new SKImageInfo(size.Width, size.Height);
            SKSurface surface;
            if (grContextUnTyped != null)
                surface = SKSurface.Create(grContextUnTyped as GRContext,
                  false, imageInfo);
            else
                surface = SKSurface.Create(imageInfo);
            if (surface == null)
            {
                Error("GenGraphics.CreateHardwareAcceleratedOpenGL returns null");
                return null;
            }
            var r = new GenGraphics(surface, size);
            r.HighQualityBitmapRendering = false;
            r._OwnsSurface = true;
            return r;
        }

        /// <summary>
        /// Selects the high-quality or no-filter static paint in PrecomputedBitmapPaint. It also
        /// selects High or Low filter quality in the opacity and alpha draws.
        /// </summary>
        bool _HighQualityBitmapRendering = true;

        // Cache GDI
        SKPaint _LinePaint = new SKPaint() { IsAntialias = true };
        /// <summary>
        /// These paints, together with _LinePaint above, belong to the instance and are reused by
        /// every call. Each drawing method therefore sets every property it depends on before
        /// drawing; for example, it resets PathEffect when a line is not dashed.
        /// </summary>
        SKPaint _LinesPaint = new SKPaint() { Style = SKPaintStyle.Stroke, IsAntialias = true };
        SKPaint _TextPaint = new SKPaint() { IsAntialias = true };
        SKPaint _EllipsePaint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true };
        SKPaint _PolygonSKPaint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true };

        #region Create

        // Warn_ Expensive, pref. CreateHardwareAcceleratedOpenGL
        public GenGraphics(Size2D size, bool isOpaque, bool highQuality = true)
        {
            // Pixel byte order depends on the platform: blue-first on PC, red-first elsewhere. An
            // opaque bitmap stores no alpha; otherwise alpha is stored unpremultiplied. The
            // instance owns both the bitmap and the canvas over it.
            SKColorType skColorType;
            if (PlateformTools.IsPC())
                skColorType = SKColorType.Bgra8888;
            else
                skColorType = SKColorType.Rgba8888;
            _Bitmap = new SKBitmap(size.Width, size.Height, skColorType, isOpaque ? SKAlphaType.Opaque : SKAlphaType.Unpremul);
            _Canvas = new SKCanvas(_Bitmap);
            _OwnsCanvas = true;
            _OwnsBitmap = true;
            _Size = size;
            TextGDIMode = true;
            HighQualityBitmapRendering = highQuality;
        }

        /// <summary>
        /// Draws straight into the GenBitmap's SKBitmap. The bitmap stays the caller's; only the
        /// canvas created here is owned and disposed.
        /// </summary>
        public GenGraphics(GenBitmap bitmap, bool highQuality = true)
        {
            _Bitmap = bitmap.Image;

            _OwnsBitmap = false;
            _Canvas = new SKCanvas(_Bitmap);
            _OwnsCanvas = true;
            _Size = bitmap.Size;
            TextGDIMode = true;
            HighQualityBitmapRendering = highQuality;
        }

        /// <summary>
        /// Uses the surface's own canvas, so neither the surface nor the canvas is owned. The
        /// caller passes the size because it is not read from the surface.
        /// </summary>
        public GenGraphics(SKSurface surface, Size2D size, bool highQuality = true)
        {
            _Surface = surface;

            _OwnsSurface = false;
            _Canvas = _Surface.Canvas;
            _OwnsCanvas = false;
            _Size = size;
            TextGDIMode = true;
            HighQualityBitmapRendering = highQuality;
        }

        public Size2D Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        public void ClearTransparent()
        {
            _Canvas.Clear(SKColors.Transparent);
        }

        public void Flush()
        {
            _Canvas.Flush();
        }

        /// <summary>
        /// Wraps a caller's canvas and owns nothing. With neither bitmap nor surface set, this
        /// instance cannot serve as the source of DrawOtherGraphics or SnapShot, which throw. Size
        /// and high-quality rendering keep their defaults.
        /// </summary>
        public GenGraphics(SKCanvas canvas)
        {
            _Surface = null;
            _Bitmap = null;
            _OwnsBitmap = false;
            _OwnsSurface = false;

            _Canvas = canvas;
            _OwnsCanvas = false;
            TextGDIMode = true;
        }
        #endregion

        public static GenGraphics FromImage(GenBitmap bitmap)
        {
            return new GenGraphics(bitmap);
        }

        /// <summary>
        /// Every constructor sets this to true. When it is true, GetFontSize enlarges each
        /// requested font size before drawing or measuring.
        /// </summary>
        public bool TextGDIMode { get { return _TextGDIMode; } set { _TextGDIMode = value; } }

        public SKCanvas Canvas { get { return _Canvas; } }

        public bool HighQualityBitmapRendering { get { return _HighQualityBitmapRendering; } set { _HighQualityBitmapRendering = value; } }

        /// <summary>
        /// Frees the owned bitmap, then the owned surface, then the owned canvas, and nulls all
        /// three references, so a second call finds nothing to free. A nonzero push count breaks
        /// into the debugger, which flags a Push call left without its PopTransform.
        /// </summary>
        public void Dispose()
        {
            if (_NumberOfStackedMatrices != 0) System.Diagnostics.Debugger.Break();
            if (_Bitmap != null && _OwnsBitmap)
                _Bitmap.Dispose();
            _Bitmap = null;

            if (_Surface != null && _OwnsSurface)
                _Surface.Dispose();
            _Surface = null;

            if (_Canvas != null && _OwnsCanvas)
                _Canvas.Dispose();
            _Canvas = null;

            _OwnsBitmap = false;
            _OwnsSurface = false;
        }

        /// <summary>
        /// Writes the bitmap behind this instance as PNG through a temporary GenBitmap wrapper. It
        /// reads _Bitmap only, so the pixels of a surface-backed instance are not reached here.
        /// </summary>
        public void Save(string fileName)
        {
            var b = new GenBitmap(_Bitmap);
            b.Save(fileName, GenImageFormat.Png);
        }

        /// <summary>
        /// Copies the whole current image into a new bitmap of Size. An alpha of 1.0 sends
        /// DrawOtherGraphics down its plain path, which draws the source at the origin with no
        /// paint.
        /// </summary>
        public GenBitmap SnapShot()
        {
            var bmp = GenBitmap.FromSize(this.Size, false);
            using (var dest = GenGraphics.FromBitmap(bmp))
                dest.DrawOtherGraphics(this, 1.0);

            return bmp;
        }

        public void SnapShot(GenBitmap bmp)
        {
            this.SnapShot(bmp, Point2D.Empty);
        }

        // bitmapPositionInSource=Point2D.Empty > totalité de la fenêtre

        public void SnapShot(GenBitmap bmp, Point2D bitmapPositionInSource)
        {
            // The source is drawn shifted by the negated position, so that source point lands on
            // the bitmap's origin and the bitmap's size decides how much is copied. Example:
            // position (100, 50) draws the source at (-100, -50), so the bitmap holds the area
            // starting at (100, 50).
            using (var dest = GenGraphics.FromBitmap(bmp))
                dest.DrawOtherGraphics(this, new Point2D(-bitmapPositionInSource.X, -bitmapPositionInSource.Y));
        }

        /// <summary>
        /// Uses the same shift as the overload above, but the new bitmap takes the rectangle's
        /// size, so exactly that rectangle of the source is copied. Example: rect (20, 30, 200,
        /// 100) gives a 200 by 100 bitmap of the source pixels from (20, 30) to (220, 130).
        /// </summary>
        public GenBitmap SnapShot(Rectangle2D rect)
        {
            var screenshot = GenBitmap.FromSize(rect.Size, false);

            using (var dest = GenGraphics.FromBitmap(screenshot))
                dest.DrawOtherGraphics(this, new Point2D(-rect.X, -rect.Y)); // avec rectangle
            return screenshot;
        }

        // GenGraphics.SnapShot
        // From SKSurface To Image _Surface (SkiaSharp) > SKBitmap > RGBA (GenBitmap)
        static SKBitmap SurfaceToBitmap(SKSurface surface)
        {
            // Snapshot takes an immutable image of the surface's current contents, and Encode with
            // no arguments turns it into PNG bytes.
            SKData data = surface.Snapshot().Encode();

            // The file name is appended to the combined folder path by plain concatenation, so the
            // file lands directly in the documents folder as FolderNamePicName.png. Every call
            // overwrites that same file before decoding it back.
            string path = (Path.Combine(System.Environment.
              GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "FolderName") + "PicName.png");

            File.WriteAllBytes(path, data.ToArray());

            return SKBitmap.Decode(path);
        }

        // GenGraphics.SnapShot
        // From Surface to Bitmap _backBuffer (OpenGL > SkiaSharp) > SKSurface > SKBitmap > RGBA (GenBitmap)
        public GenBitmap ExtractBitmap()
        {
            // Hands the backing pixels over to the returned GenBitmap. For a bitmap-backed
            // instance, _Bitmap is cleared along with its ownership, so Dispose will not free what
            // the caller now holds. An instance with neither a bitmap nor a surface throws.
            if (_Bitmap != null)
            {
                var bitmap = new GenBitmap(_Bitmap);

                _OwnsBitmap = false;
                _Bitmap = null;

                return bitmap;
            }
            else if (_Surface != null)
            {
                // A surface has no backing bitmap, so its pixels are encoded to PNG, written to
                // disk and decoded again. The surface is then disposed only if this instance
                // owned it.
                var surfaceBitmap = SurfaceToBitmap(_Surface);

                // _Surface free memory
                var bitmap = new GenBitmap(surfaceBitmap);
                if (_OwnsSurface)
                    _Surface.Dispose();
                _OwnsSurface = false;
                _Surface = null;
                return bitmap;
            }
            else
                throw new Exception();
        }

        /// <summary>
        /// Dashes are drawn with an on-length of twice the width and an off-length of three times
        /// the width, from phase 0: width 2 gives 4 on, 6 off. Without dash, the cached paint's
        /// path effect is cleared; otherwise an earlier dashed call would carry over.
        /// </summary>
        public void DrawLine(Point2DF pointA, Point2DF pointB, GenColor color, float width = 1, bool dash = false, bool arrow =
          false)
        {
            _LinePaint.Color = Convert(color);
            _LinePaint.StrokeWidth = width;
            if (dash)
            {
                _LinePaint.PathEffect = SKPathEffect.CreateDash(new float[] { width * 2, width * 3 }, 0);
            }
            else _LinePaint.PathEffect = null;
            _Canvas.DrawLine(Convert(pointA), Convert(pointB), _LinePaint);
        }

        // Trait avec plusieurs points, 1 couleur

        public void DrawStrip(Point2DF[] points, GenColor color)
        {
            if (points == null || points.Length < 2)
            {
                throw new ArgumentException("Le nombre de points doit >=2");
            }
            {
                // Every point gets the same color. In triangle-strip mode each run of three
                // consecutive points forms a triangle, so the points outline a filled band rather
                // than a stroked line. Four points give two triangles, (0,1,2) and (1,2,3).
                var pts = new SKPoint[points.Length];
                var colors = new SKColor[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    pts[i] = Convert(points[i]);
                    colors[i] = Convert(color);
                }
                // Modulate multiplies the vertex colors by the paint's white shader, which leaves
                // them unchanged. SKVertices.CreateCopy copies the arrays, and the vertices are
                // disposed right after drawing.
                SKPaint paint = new SKPaint() { IsAntialias = true, Shader = SKShader.CreateColor(SKColors.White) };
                var vertices = SKVertices.CreateCopy(SKVertexMode.TriangleStrip, pts, colors);
                _Canvas.DrawVertices(vertices, SKBlendMode.Modulate, paint);
                vertices.Dispose();
            }
        }


        // Trait avec plusieurs points, + couleurs

        // Ex : new GenColor[]{GenColor.From(0xFF, 0, 0), GenColor.From(0, 0xFF, 0), GenColor.From(0, 0, 0xFF),GenColor.From(0xFF, 0, 0xFF)});
        // number of points must equals number of colors

        public void DrawStrip(Point2DF[] points, GenColor[] colors)
        {
            // Requires as many colors as points and at least two points. Colors are interpolated
            // across each triangle of the strip; otherwise it draws like the single-color
            // overload.
            if (points.Length != colors.Length || points == null || points.Length < 2)
            {
                throw new Exception("number of points must equals number of colors");
            }
            {
                var pts = new SKPoint[points.Length];
                var cols = new SKColor[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    pts[i] = Convert(points[i]);
                    cols[i] = Convert(colors[i]);
                }
                SKPaint paint = new SKPaint() { IsAntialias = true, Shader = SKShader.CreateColor(SKColors.White) };
                var vertices = SKVertices.CreateCopy(SKVertexMode.TriangleStrip, pts, cols);
                _Canvas.DrawVertices(vertices, SKBlendMode.Modulate, paint);
                vertices.Dispose();
            }
        }

        /// <summary>
        /// Builds an open path through the points, draws it and disposes it. Callers that draw the
        /// same polyline repeatedly can keep a GenPath and call the overload below.
        /// </summary>
        public void DrawLines(Point2DF[] points, GenColor color, float width = 1, bool dash = false)
        {
            using (var pathSKPath = new GenPath(points, false))
            {
                DrawLines(pathSKPath, color, width, dash);
            }
        }

        /// <summary>
        /// Uses the same dash lengths as DrawLine but with phase 4, so the pattern is entered 4
        /// units in. Example: width 1 gives 2 on, 3 off, so the line begins with one unit of gap.
        /// </summary>
        public void DrawLines(GenPath path, GenColor color, float width = 1, bool dash = false)
        {
            {
                _LinesPaint.Color = Convert(color);
                _LinesPaint.StrokeWidth = width;
                if (dash)
                {
                    _LinesPaint.PathEffect = SKPathEffect.CreateDash(new float[] { width * 2, width * 3 }, 4);
                }
                else _LinesPaint.PathEffect = null;
                _Canvas.DrawPath(path.Path, _LinesPaint);
            }
        }

        #region Text

        // Texte : différence de taille xamarin.ios device ou simulator + android > GDI_Text.

        float GetFontSize(float userFontSize)
        {
            // In GDI text mode the size is multiplied by 1.3888888: 12 becomes about 16.67. The
            // measuring methods use the same scaling, so their results match what DrawText draws.
            if (TextGDIMode)
                userFontSize *= 1.3888888F;

            return userFontSize;
        }

        public void DrawText(string text, string fontName, float fontSize, GenColor color, Point2DF point, bool bold = false, GenStringAlignment horizontalAlignment = GenStringAlignment.Near, GenStringAlignment verticalAlignment = GenStringAlignment.Near)
        {
            // The typeface comes from the shared cache, looked up by name and weight. A name
            // starting with '#' loads an embedded font instead and may yield null.
            var fontNameStyle = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;


            var typeface = CreateOfGetTypeFace(fontName, fontNameStyle);
            // Near, Center and Far map to left, center and right alignment, so the x coordinate
            // becomes the text's left edge, middle or right edge.
            SKTextAlign skTextAlignment = SKTextAlign.Left;
            switch (horizontalAlignment)
            {
                case GenStringAlignment.Center:
                    skTextAlignment = SKTextAlign.Center;
                    break;
                case GenStringAlignment.Far:
                    skTextAlignment = SKTextAlign.Right;
                    break;
                case GenStringAlignment.Near:
                    skTextAlignment = SKTextAlign.Left;
                    break;
            }

            // Size, color, typeface and alignment are all set on the shared text paint here,
            // because earlier calls leave their own values on it.
            _TextPaint.TextSize = GetFontSize(fontSize);
            _TextPaint.Color = Convert(color);
            _TextPaint.Typeface = typeface;
            _TextPaint.TextAlign = skTextAlignment;

            {
                // Skia places text on its baseline, so the offset moves the baseline down from the
                // requested point. Near moves it by the full height from GetTextHeight, so the
                // text hangs below the point. Center moves it by half that height, and Far leaves
                // the baseline on the point.
                float yoffset = GetTextHeight(_TextPaint);
                switch (verticalAlignment)
                {
                    case GenStringAlignment.Center:
                        yoffset = GetTextHeight(_TextPaint) / 2;
                        break;
                    case GenStringAlignment.Far:
                        yoffset = 0;
                        break;
                    case GenStringAlignment.Near:
                        yoffset = GetTextHeight(_TextPaint);
                        break;
                }
                if (yoffset != 0)
                    point = new Point2DF(point.X, point.Y + yoffset); // offset à ajouter
            }

            _Canvas.DrawText(text, Convert(point), _TextPaint);
        }

        /// <summary>
        /// Estimates a line height from the font metrics. Ascent is negative above the baseline, so
        /// Bottom minus Ascent is the full span, which is then scaled by 2 / 3.27. Example: Ascent
        /// -20 and Bottom 5 give 25 * 2 / 3.27, about 15.3.
        /// </summary>
        public float GetTextHeight(SKPaint paint)
        {
            return (paint.FontMetrics.Bottom - paint.FontMetrics.Ascent) * 2f / 3.27f;
        }

        /// <summary>
        /// Picks an anchor in the rectangle from the two alignments (left, middle or right; top,
        /// middle or bottom), then lets the point overload align the text to that anchor. Example:
        /// rectangle (0, 0, 100, 40) with Center both ways anchors at (50, 20). The text is
        /// centered on x = 50, and its baseline sits half the text height below y = 20.
        /// </summary>
        public void DrawText(string text, string fontName, float fontSize, GenColor color, Rectangle2DF rectangle, bool bold = false, GenStringAlignment horizontalAlignment = GenStringAlignment.Near, GenStringAlignment verticalAlignment = GenStringAlignment.Near, bool clipTextToRectangle = true)
        {
            var horizontalPosition = rectangle.Left;
            switch (horizontalAlignment)
            {
                case GenStringAlignment.Center:
                    horizontalPosition = (rectangle.Right + rectangle.Left) / 2;
                    break;
                case GenStringAlignment.Far:
                    horizontalPosition = rectangle.Right;
                    break;
                case GenStringAlignment.Near:
                    horizontalPosition = rectangle.Left;
                    break;
            }

            var verticalPosition = rectangle.Top;
            switch (verticalAlignment)
            {
                case GenStringAlignment.Center:
                    verticalPosition = (rectangle.Top + rectangle.Bottom) / 2;
                    break;
                case GenStringAlignment.Far:
                    verticalPosition = rectangle.Bottom;
                    break;
                case GenStringAlignment.Near:
                    verticalPosition = rectangle.Top;
                    break;
            }

            var point = new Point2DF(horizontalPosition, verticalPosition);
            DrawText(text, fontName, fontSize, color, point, bold, horizontalAlignment, verticalAlignment);
        }
        #endregion

        /// <summary>
        /// Fills the oval inscribed in the rectangle, using the shared fill paint whose color is
        /// replaced on each call.
        /// </summary>
        public void FillEllipse(Rectangle2DF rectangle, GenColor color)
        {
            _EllipsePaint.Color = Convert(color);
            var rect = Convert(rectangle);
            _Canvas.DrawOval(rect, _EllipsePaint);
        }

        /// <summary>
        /// Converts the center and radius to the bounding square: center (10, 10) with radius 5
        /// gives (5, 5, 10, 10).
        /// </summary>
        public void FillCircle(Point2DF center, float radius, GenColor color)
        {
            Rectangle2DF rect = new Rectangle2DF(center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
            FillEllipse(rect, color);
        }

        /// <summary>
        /// size / 2 is integer division, so size 5 offsets by 2 and the square covers 5 units
        /// starting 2 units before pt on each axis.
        /// </summary>
        public void DrawDot(Point2DF pt, GenColor color, int size)
        {
            Rectangle2DF dot = new Rectangle2DF(pt.X - size / 2, pt.Y - size / 2, size, size);
            FillRectangle(dot, color);
        }

        /// <summary>
        /// Converts the integer rectangle to float form for the float overload, which creates and
        /// disposes its own paint on each call.
        /// </summary>
        public void FillRectangle(Rectangle2D rectangle, GenColor color)
        {
            var r = new Rectangle2DF(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            FillRectangle(r, color);
        }
        public void FillRectangle(Rectangle2DF rectangle, GenColor color)
        {
            using (var paint = new SKPaint() { Style = SKPaintStyle.Fill, Color = Convert(color), IsAntialias = true })
            {
                var rect = Convert(rectangle);
                _Canvas.DrawRect(rect, paint);
            }
        }

        /// <summary>
        /// Narrows the clip for all later drawing. Only a later restore of a state saved before
        /// this call widens it again.
        /// </summary>
        public void Clip(Rectangle2D rectangle)
        {
            var r = Convert(rectangle);
            _Canvas.ClipRect(r);
        }

        /// <summary>
        /// Owns an SKShader that is passed to the fill methods. Dispose frees it once and clears
        /// it, so repeated calls do nothing. The fills do not dispose it, so one shader can serve
        /// many fills.
        /// </summary>
        public class GenSkShader : IDisposable
        {
            internal SKShader Shader { get; private set; }
            internal GenSkShader(SKShader shader)
            {
                this.Shader = shader;
            }
            public void Dispose()
            {
                if (Shader != null)
                {
                    Shader.Dispose();
                    Shader = null;
                }
            }
        }

        /// <summary>
        /// Clamp tile mode repeats the bitmap's edge pixels beyond its bounds. The bitmap is placed
        /// from the canvas origin under the current transform, not from the polygon. The caller
        /// disposes the returned wrapper.
        /// </summary>
        public GenSkShader CreateSKShaderBitmap(GenBitmap bitmap)
        {
            return new GenSkShader(SKShader.CreateBitmap(bitmap.Image, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp));
        }

        public void FillPolygon(Point2DF[] points, GenGraphics.GenSkShader shader)
        {
            using (var path = new GenPath(points, true))
            {
                FillPolygon(path, shader);
            }
        }

        /// <summary>
        /// Draws with a fresh paint that uses the wrapped shader. The paint is disposed afterwards;
        /// the shader is not.
        /// </summary>
        public void FillPolygon(GenPath path, GenGraphics.GenSkShader shader)
        {
            using (var paint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true, Shader = shader.Shader })
            {
                _Canvas.DrawPath(path.Path, paint);
            }
        }

        // Remplissage de polygone avec texture

        public void FillPolygon(Point2DF[] points, GenBitmap texture)
        {
            using (var path = new GenPath(points, true))
            {
                FillPolygon(path, texture);
            }
        }

        /// <summary>
        /// Builds a clamped bitmap shader for this one call and disposes it together with the
        /// paint. For repeated fills with the same texture, CreateSKShaderBitmap avoids rebuilding
        /// the shader.
        /// </summary>
        public void FillPolygon(GenPath path, GenBitmap texture)
        {
            using (SKShader shader = SKShader.CreateBitmap(texture.Image, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp))
            {
                using (var paint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true, Shader = shader })
                {
                    _Canvas.DrawPath(path.Path, paint);
                }
            }
        }

        /// <summary>
        /// Converts the integer gradient points to float and uses the linear-gradient fill. Colors
        /// run from colorA at pointA to colorB at pointB.
        /// </summary>
        public void FillGradientPolygon(Point2DF[] points, Point2D gradientPointA, GenColor colorA, Point2D gradientPointB, GenColor colorB)
        {
            FillPolygonWithLinearGradient(points, (Point2DF)gradientPointA, colorA, (Point2DF)gradientPointB, colorB);
        }

        /// <summary>
        /// Alternate selects Skia's even-odd rule in FillPolygon. The upper-case name and Nonzero
        /// are aliases carrying the same values, 0 and 1.
        /// </summary>
        public enum FillType
        {
            Alternate,
            Windings,
            ALTERNATE = Alternate,
            Nonzero = Windings
        }

        public void FillPolygon(Point2DF[] points, GenColor color, FillType fillType = FillType.Windings)
        {
            using (var pathSKPath = new GenPath(points, true))
            {
                FillPolygon(pathSKPath, color, fillType);
            }
        }

        /// <summary>
        /// Classe surface path optimisée pour SkiaSharp : réduction du temps de création (pas de changement de couleur ni de fillType)
        /// </summary>
        public class GenPath : IDisposable
        {
            internal SKPath Path { get; private set; }
            /// <summary>
            /// The first point starts the figure and each later point adds a straight segment; an
            /// empty array yields an empty path. With closeIt, a closing segment returns to the
            /// first point. Every polygon fill asks for this, while DrawLines leaves the path open.
            /// </summary>
            public GenPath(Point2DF[] points, bool closeIt)
            {
                var path = new SKPath();
                bool isFirstPoint = true;
                foreach (var point in points)
                {
                    var skPoint = Convert(point);
                    if (isFirstPoint)
                    {
                        path.MoveTo(skPoint);
                    }
                    else
                    {
                        path.LineTo(skPoint);
                    }
                    isFirstPoint = false;
                }
                if (closeIt)
                    path.Close();
                this.Path = path;
            }

            /// <summary>
            /// Frees the SKPath once and clears it, so a second Dispose does nothing.
            /// </summary>
            public void Dispose()
            {
                if (Path != null)
                {
                    Path.Dispose();
                    Path = null;
                }
            }
        }

        /// <summary>
        /// Only Alternate writes the fill type, switching the path to even-odd. Windings leaves the
        /// path's current fill type, which is winding for a new SKPath. A reused GenPath that was
        /// once set to even-odd keeps that rule. Example: two nested squares drawn in the same
        /// direction fill as a frame under even-odd, and as one solid square under winding.
        /// </summary>
        public void FillPolygon(GenPath path, GenColor color, FillType fillType = FillType.Windings)
        {
            {
                if (fillType == FillType.Alternate)
                {
                    path.Path.FillType = SKPathFillType.EvenOdd;
                }
                _PolygonSKPaint.Color = Convert(color);
                _Canvas.DrawPath(path.Path, _PolygonSKPaint);
            }
        }


        public void FillPolygonWithLinearGradient(Point2DF[] points, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            using (var path = new GenPath(points, true))
            {
                FillPolygonWithLinearGradient(path, pixel1, color1, pixel2, color2);
            }
        }

        /// <summary>
        /// The gradient runs from color1 at pixel1 to color2 at pixel2 and clamps, so points beyond
        /// either end take that end's color. It is created per call and attached to a paint that is
        /// disposed after drawing.
        /// </summary>
        public void FillPolygonWithLinearGradient(GenPath path, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            {
                SKColor[] colors = new SKColor[] { Convert(color1), Convert(color2) };
                var point1 = Convert(pixel1);
                var point2 = Convert(pixel2);
                var shader = SKShader.CreateLinearGradient(point1, point2, colors, null, SKShaderTileMode.Clamp);

                using (var paint = new SKPaint() { Style = SKPaintStyle.Fill, IsAntialias = true, Shader = shader })
                {
                    _Canvas.DrawPath(path.Path, paint);
                }
            }
        }

        /// <summary>
        /// Uses the same gradient as the polygon version but fills the rectangle's area. The
        /// gradient's end points are canvas coordinates, independent of the rectangle.
        /// </summary>
        public void FillRectangleWithLinearGradient(Rectangle2DF rectangle, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            SKColor[] colors = new SKColor[] { Convert(color1), Convert(color2) };
            var point1 = Convert(pixel1);
            var point2 = Convert(pixel2);
            var shader = SKShader.CreateLinearGradient(point1, point2, colors, null, SKShaderTileMode.Clamp);
            var paint = new SKPaint() { Style = SKPaintStyle.Fill, Shader = shader, IsAntialias = true };
            var rect = Convert(rectangle);
            _Canvas.DrawRect(rect, paint);
        }

        /// <summary>
        /// Outlines the inscribed oval. The stroke is centered on the outline, so half the width
        /// falls outside the rectangle.
        /// </summary>
        public void DrawEllipse(Rectangle2DF rectangle, GenColor color, float width = 1)
        {
            using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = Convert(color), StrokeWidth = width, IsAntialias = true })
            {
                var rect = Convert(rectangle);
                _Canvas.DrawOval(rect, paint);
            }
        }

        public void DrawCircle(Point2DF center, float radius, GenColor color, float width = 1)
        {
            Rectangle2DF rect = new Rectangle2DF(center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
            DrawEllipse(rect, color, width);
        }


        /// <summary>
        /// Strokes the rectangle's edges with a per-call paint. As with DrawEllipse, half the width
        /// lies outside the rectangle.
        /// </summary>
        public void DrawRectangle(Rectangle2DF rectangle, GenColor color, float width = 1)
        {
            using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = Convert(color), StrokeWidth = width, IsAntialias = true })
            {
                var rect = Convert(rectangle);
                _Canvas.DrawRect(rect, paint);
            }
        }

        #region Fonts Old API

        /// <summary>
        /// Cache key: two keys match only when font name, weight, slant and width all match. The
        /// hash combines the four fields with XOR.
        /// </summary>
        struct FontNameAndFaceStyle : IEquatable<FontNameAndFaceStyle>
        {
            public string FontName;
            public SKFontStyleWeight Weight;
            public SKFontStyleSlant Slant;
            public SKFontStyleWidth Width;

            public override bool Equals(object obj)
            {
                //Check for null and compare run-time types.
                if (obj == null) return false;
                if (!(obj is FontNameAndFaceStyle)) return false;
                return this.Equals((FontNameAndFaceStyle)obj);
            }

            public bool Equals(FontNameAndFaceStyle other)
            {
                return (Weight == other.Weight) && (Width == other.Width) && (FontName == other.FontName) && (Slant == other.Slant);
            }

            public override int GetHashCode()
            {
                return FontName.GetHashCode() ^ Weight.GetHashCode() ^ Slant.GetHashCode() ^ Width.GetHashCode();
            }
        }

        /// <summary>
        /// Static, and therefore shared by every GenGraphics; entries are never removed.
        /// </summary>
        static Dictionary<FontNameAndFaceStyle, SKTypeface> _TypeFaceCache = new Dictionary<FontNameAndFaceStyle, SKTypeface>();

        /// <summary>
        /// Looks the key up under the lock and, on a miss, creates the typeface outside it. Named
        /// families come from SKTypeface.FromFamilyName and are stored. A name starting with '#' is
        /// loaded from an embedded resource on each call, never cached, and yields null when the
        /// resource is absent. Because lookup and store take the lock separately, two threads
        /// missing at once may both create a typeface; the later store replaces the earlier.
        /// </summary>
        static SKTypeface CreateOfGetTypeFace(string fontName, SKFontStyleWeight weight = SKFontStyleWeight.Normal, SKFontStyleSlant slant = SKFontStyleSlant.Upright, SKFontStyleWidth width = SKFontStyleWidth.Normal)
        {
            SKTypeface cacheTypeface;
            FontNameAndFaceStyle fontNameAndFaceStyle = new FontNameAndFaceStyle
            {
                FontName = fontName,
                Slant = slant,
                Weight = weight,
                Width = width,
            };
            bool found;
            lock (_TypeFaceCache)
            {
                found = _TypeFaceCache.TryGetValue(fontNameAndFaceStyle, out cacheTypeface);
            }
            if (!found)
            {
                // Création

                if (fontName.StartsWith("#"))
                {
                    // #for le builtIn fonts

                    var assembly = Assembly.GetExecutingAssembly();
                    // Trim removes '#' from both ends, so '#Icons.ttf' gives the resource name
                    // Obviria.XamarinForms.Fonts.Icons.ttf.
                    var name = fontName.Trim('#');
                    Stream resource = assembly.GetManifestResourceStream("Obviria.XamarinForms.Fonts." + name);

                    if (resource == null) return null;

                    cacheTypeface = SKTypeface.FromStream(resource);
                    return cacheTypeface;
                }
                else
                {
                    cacheTypeface = SKTypeface.FromFamilyName(fontName, weight, width, slant);

                    // The cache is shared by every thread, so its reads and writes are locked.
                    lock (_TypeFaceCache)
                    {
                        _TypeFaceCache[fontNameAndFaceStyle] = cacheTypeface;
                    }
                }
            }
            return cacheTypeface;
        }

        /// <summary>
        /// Returns the ink bounds of the text relative to its origin on the baseline, at the same
        /// scaled size DrawText uses. Top is usually negative (above the baseline), and Left may
        /// differ from zero. The paint's color plays no part in the measurement.
        /// </summary>
        public Rectangle2DF MeasureStringRect(string text, string fontName, float fontSize, bool bold = false)
        {
            var fontNameStyle = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            var typeface = CreateOfGetTypeFace(fontName, fontNameStyle);
            SKRect textBounds1 = new SKRect();
            using (var paint = new SKPaint())
            {
                paint.TextSize = GetFontSize(fontSize);
                paint.IsAntialias = true;
                paint.Color = (SKColor)0xFFE6B89C;
                paint.Typeface = typeface;
                paint.MeasureText(text, ref textBounds1);
            }
            return new Rectangle2DF(textBounds1.Left, textBounds1.Top, textBounds1.Width, textBounds1.Height); // widtho != width > textes espacés
        }

        /// <summary>
        /// Keeps only the size of those bounds, which is the tight ink extent rather than the
        /// advance width.
        /// </summary>
        public Size2DF MeasureString(string text, string fontName, float fontSize, bool bold = false)
        {
            return MeasureStringRect(text, fontName, fontSize, bold).Size; // widtho != width > textes espacés
        }

        public Rectangle2DF MeasureString2(string text, string fontName, float fontSize, bool bold = false)
        {
            var fontNameStyle = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            var typeface = CreateOfGetTypeFace(fontName, fontNameStyle);
            SKRect textBounds1 = new SKRect();
            using (var paint = new SKPaint())
            {
                paint.TextSize = GetFontSize(fontSize);
                paint.IsAntialias = true;
                paint.Color = (SKColor)0xFFE6B89C;
                paint.Typeface = typeface;
                // The result is built as (Left, Top, …), the same as MeasureStringRect.
                paint.MeasureText(text, ref textBounds1);
            }
            return new Rectangle2DF(textBounds1.Left, textBounds1.Top, textBounds1.Width, textBounds1.Height); // widtho != width > textes espacés
        }
        #endregion

        #region Matrix

        /// <summary>
        /// Pushes the canvas state (clip and matrix) onto Skia's stack without changing the push
        /// count; RestoreState pops it. These calls share the stack with the Push and Pop transform
        /// calls, so nesting must stay balanced across both.
        /// </summary>
        public void SaveState()
        {
            _Canvas.Save();
        }

        public void RestoreState()
        {
            _Canvas.Restore();
        }

        #endregion

        /// <summary>
        /// Shared by all instances and never changed. The two differ only in filter quality, high
        /// or none, and draw with the paint's default opaque color.
        /// </summary>
        static SKPaint SKPaintFilterQualityHigh = new SKPaint() { FilterQuality = SKFilterQuality.High };
        static SKPaint SKPaintFilterQualityLow = new SKPaint() { FilterQuality = SKFilterQuality.None };

        public SKPaint PrecomputedBitmapPaint
        {
            get
            {
                return _HighQualityBitmapRendering ? SKPaintFilterQualityHigh : SKPaintFilterQualityLow;
            }
        }

        /// <summary>
        /// The region's clip applies only between Save and Restore, so it does not outlast the
        /// call. The bitmap is drawn at the origin with no paint, and the SKRegion is disposed
        /// afterwards.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, GenRegion region)
        {
            using (var skRegion = region.CreateSKRegion())
            {
                _Canvas.Save();
                _Canvas.ClipRegion(skRegion);
                _Canvas.DrawBitmap(bitmap.Image, SKPoint.Empty);
                _Canvas.Restore();
            }
        }

        public void DrawImage(GenImage image, GenRegion region)
        {
            using (var skRegion = region.CreateSKRegion())
            {
                _Canvas.Save();
                _Canvas.ClipRegion(skRegion);
                _Canvas.DrawImage(image.Image, SKPoint.Empty);
                _Canvas.Restore();
            }
        }

        // Utilisé pour fondu Drawer
        public void DrawImage(GenBitmap bitmap, double alpha01 = 1.0)
        {
            // An alpha of exactly 1.0 draws with no paint, and so with no filter setting.
            // Otherwise the default paint's alpha is replaced: 0.5 gives (byte)127.5, which is
            // 127.
            if (alpha01 == 1.0)
            {
                _Canvas.DrawBitmap(bitmap.Image, SKPoint.Empty);
                return;
            }

            using (var paint = new SKPaint())
            {
                {
                    paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                }
                {
                    var color = paint.Color;
                    paint.Color = color.WithAlpha((byte)(255.0 * alpha01));
                    _Canvas.DrawBitmap(bitmap.Image, SKPoint.Empty, paint);
                }
            }
        }

        // Utilisé pour fondu Drawer

        public void DrawOtherGraphics(GenGraphics sourceGraphics, double alpha01 = 1.0)
        {
            // Exactly 1.0 goes to the position overload at the origin, unfiltered and fully
            // opaque. Other values blend the source at the origin with that alpha, using the
            // source's bitmap when present and its surface otherwise.
            if (alpha01 == 1.0)
            {
                this.DrawOtherGraphics(sourceGraphics, Point2D.Empty);
                return;
            }

            using (var paint = new SKPaint())
            {
                {
                    var color = paint.Color;
                    paint.Color = color.WithAlpha((byte)(255.0 * alpha01));

                    paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                    if (sourceGraphics._Bitmap != null)
                        _Canvas.DrawBitmap(sourceGraphics._Bitmap, SKPoint.Empty, paint);
                    else if (sourceGraphics._Surface != null)
                        _Canvas.DrawSurface(sourceGraphics._Surface, SKPoint.Empty, paint);
                    else
                        throw new Exception("GenGraphics.DrawOtherGraphics : other graphics has bitmap & surface null");
                }
            }
        }

        /// <summary>
        /// The source's top-left corner lands on destinationPoint. A negative point moves the
        /// source up and left, which the SnapShot overloads use to cut out an area.
        /// </summary>
        public void DrawOtherGraphics(GenGraphics sourceGraphics, Point2D destinationPoint)
        {
            var skPoint = Convert(destinationPoint);

            if (sourceGraphics._Bitmap != null)
                _Canvas.DrawBitmap(sourceGraphics._Bitmap, skPoint);
            else if (sourceGraphics._Surface != null)
                _Canvas.DrawSurface(sourceGraphics._Surface, skPoint);
            else
                throw new Exception("GenGraphics.DrawOtherGraphics : other graphics has bitmap & surface null");
        }

        /// <summary>
        /// Filtering follows HighQualityBitmapRendering through the static paints.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, Point2DF point)
        {
            _Canvas.DrawBitmap(bitmap.Image, Convert(point), PrecomputedBitmapPaint);
        }

        public void DrawImage(GenImage image, Point2DF point)
        {
            _Canvas.DrawImage(image.Image, Convert(point), PrecomputedBitmapPaint);
        }

        // avec opacité
        public void DrawImage(GenBitmap bitmap, Point2DF point, float opacity)
        {
            // Opacity 1.0 takes the plain path above. Other values set the paint's alpha: 0.25
            // gives (byte)63.75, which is 63. This path filters at Low where
            // PrecomputedBitmapPaint uses None.
            if (opacity == 1.0F)
            {
                this.DrawImage(bitmap, point);
                return;
            }

            using (var paint = new SKPaint())
            {
                {
                    paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                    paint.Color = SKColors.Blue.WithAlpha((byte)(opacity * 255.0)); // 255 => opacité 1.0


                    _Canvas.DrawBitmap(bitmap.Image, Convert(point), paint);
                }
            }
        }

        // avec opacité
        public void DrawImage(GenImage image, Point2DF point, float opacity)
        {
            // Uses the same opacity rule as the bitmap overload, applied to an SKImage.
            if (opacity == 1.0F)
            {
                this.DrawImage(image, point);
                return;
            }

            using (var paint = new SKPaint())
            {
                {
                    paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;

                    paint.Color = SKColors.Blue.WithAlpha((byte)(opacity * 255.0)); // 255 => opacité 1.0
                    _Canvas.DrawImage(image.Image, Convert(point), paint);
                }
            }
        }

        /// <summary>
        /// Stretches the whole bitmap to fill the rectangle, ignoring its aspect ratio;
        /// DrawImageToFit keeps the ratio.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, Rectangle2DF destRectangle)
        {
            _Canvas.DrawBitmap(bitmap.Image, Convert(destRectangle), PrecomputedBitmapPaint);
        }

        public void DrawImage(SKSurface surface, Point2D pt)
        {
            // Draws the surface's current contents at the point with no paint.
            _Canvas.DrawSurface(surface, new SKPoint(pt.X, pt.Y));
        }

        // Les neumatiques sous la voiture (effet de masque)

        public void DrawBlurImage(SKSurface surface, Point2D pt, float maskSize)
        {
            // The blur sigma is maskSize on both axes. Clamp repeats the edge pixels when the blur
            // samples outside the image.
            using (var blurPaint = new SKPaint() { ImageFilter = SKImageFilter.CreateBlur(maskSize, maskSize, SKShaderTileMode.Clamp) })
            {
                _Canvas.DrawSurface(surface, new SKPoint(pt.X, pt.Y), blurPaint);
            }
        }

        public void DrawImageToFit(GenBitmap bitmap, Rectangle2DF destRectangle)
        {
            // same code as in xamarin forms

            var bitmapTargetAspectRatio = bitmap.AspectRatio;
            // Fits the whole bitmap inside the rectangle, centered and keeping its
            // width-over-height ratio. Example: a 200 by 100 bitmap (ratio 2) drawn into (0, 0,
            // 100, 100) (ratio 1) is wider, so it gets width 100, height 50 and top 25. A
            // relatively taller bitmap keeps the full height instead and is centered horizontally.
            var destTileTargetAspectRatio = destRectangle.Width / destRectangle.Height;

            Rectangle2DF newDestRectangle;

            if (bitmapTargetAspectRatio > destTileTargetAspectRatio)
            {
                var newWidthDest = destRectangle.Width;
                var newHeightDest = newWidthDest / bitmapTargetAspectRatio;
                var newTopDest = destRectangle.Top + (destRectangle.Height - newHeightDest) / 2;
                newDestRectangle = new Rectangle2DF(destRectangle.Left, newTopDest, newWidthDest, newHeightDest);
            }
            else
            {
                var newHeightDest = destRectangle.Height;
                var newWidthDest = newHeightDest * bitmapTargetAspectRatio;
                var newLeftDest = destRectangle.Left + (destRectangle.Width - newWidthDest) / 2;
                newDestRectangle = new Rectangle2DF(newLeftDest, destRectangle.Top, newWidthDest, newHeightDest);
            }
            _Canvas.DrawBitmap(bitmap.Image, Convert(newDestRectangle), PrecomputedBitmapPaint);
        }

        public void DrawImage(GenBitmap bitmap, Rectangle2DF destRectangle, Rectangle2DF sourceRectangle)
        {
            // Skia takes the source rectangle before the destination, the reverse of this method's
            // parameters. The source area is stretched onto the destination.
            _Canvas.DrawBitmap(bitmap.Image, Convert(sourceRectangle), Convert(destRectangle), PrecomputedBitmapPaint);
        }

        public void DrawImage(SKImage skImage, Rectangle2DF destRectangle, Rectangle2DF sourceRectangle)
        {
            _Canvas.DrawImage(skImage, Convert(sourceRectangle), Convert(destRectangle), PrecomputedBitmapPaint);
        }

        public void Clear(GenColor color)
        {
            // Replaces every pixel inside the current clip with the color, ignoring blending.
            _Canvas.Clear(Convert(color));
        }

        #region Methods

        internal static SKPoint Convert(Point2DF pt)
        {
            return new SKPoint(pt.X, pt.Y);
        }

        internal static SKPointI Convert(Point2D pt)
        {
            return new SKPointI(pt.X, pt.Y);
        }

        /// <summary>
        /// These rectangles store position plus size, while Skia's store edges: (10, 20, 30, 40)
        /// becomes left 10, top 20, right 40, bottom 60. The reverse overloads below recover width
        /// and height from the edges.
        /// </summary>
        internal static SKRectI Convert(Rectangle2D rect)
        {
            return new SKRectI(rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y);
        }

        internal static SKRect Convert(Rectangle2DF rect)
        {
            return new SKRect(rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y);
        }

        internal static Rectangle2D Convert(SKRectI rect)
        {
            return new Rectangle2D(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        internal static Rectangle2DF Convert(SKRect rect)
        {
            return new Rectangle2DF(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        internal static SKRect[] Convert(Rectangle2DF[] rects)
        {
            // Converts element by element into a new array of the same length; an empty array
            // gives an empty array.
            int n = rects.Length;
            var rs = new SKRect[n];
            for (int i = 0; i < n; i++)
            {
                rs[i] = Convert(rects[i]);
            }
            return rs;
        }

        internal static Rectangle2DF[] Convert(SKRect[] rects)
        {
            int n = rects.Length;
            var rs = new Rectangle2DF[n];
            for (int i = 0; i < n; i++)
            {
                rs[i] = Convert(rects[i]);
            }
            return rs;
        }

        internal static SKColor Convert(GenColor color)
        {
            // Copies the channels one by one in Skia's red, green, blue, alpha argument order.
            return new SKColor(color.R, color.G, color.B, color.A);
        }
        #endregion

        #region PushPop transformation

        // vs Push
        public void PushTransformTranslateScale(Point2DF translate, Point2DF scale)
        {
            // Skia applies the latest operation to drawn coordinates first, so shapes are scaled
            // and then moved. Example: translate (100, 50) with scale 2 maps (10, 10) to (120,
            // 70).
            this._NumberOfStackedMatrices++;

            _Canvas.Save();

            _Canvas.Translate(Convert(translate));
            _Canvas.Scale(Convert(scale));
        }

        // vs Push
        public void PushTransformTranslateScale(Point2DF translate, float scale)
        {
            this.PushTransformTranslateScale(translate, new Point2DF(scale, scale));
        }

        // vs Push
        public void PushTransformTranslateRotateScale(Point2DF translate, float rotateDegree, Point2DF scale)
        {
            // An empty scale is treated as no scaling. Drawn coordinates are scaled, then rotated
            // by the angle about the translated origin (clockwise on a y-down canvas), then
            // translated.
            if (scale.IsEmpty)
            {
                scale = new Point2DF(1, 1);
            }

            this._NumberOfStackedMatrices++;

            {
                this._Canvas.Save();

                this._Canvas.Translate(Convert(translate));
                this._Canvas.RotateDegrees(rotateDegree);
                this._Canvas.Scale(scale.X, scale.Y);
            }
        }

        // vs Push
        public void PushTransformTranslateRotateScaleTranslate(Point2DF translate, float rotateDegree, Point2DF scale)
        {
            // The closing opposite translation makes translate the pivot: p maps to translate +
            // rotation(scale(p - translate)). Example: pivot (100, 100), 90 degrees and scale 1
            // map (110, 100) to (100, 110).
            if (scale.IsEmpty)
            {
                scale = new Point2DF(1, 1);
            }

            this._NumberOfStackedMatrices++;

            {
                this._Canvas.Save();

                this._Canvas.Translate(Convert(translate));
                this._Canvas.RotateDegrees(rotateDegree);
                this._Canvas.Scale(scale.X, scale.Y);
                this._Canvas.Translate(Convert(new Point2DF(-translate.X, -translate.Y)));
            }
        }

        // vs Push
        public void PushTransformTranslateRotateScaleTranslateZob180(Point2DF translate, Point2DF translate2, float rotateDegree, Point2DF scale)
        {
            // Read the steps from the last one: p minus translate is scaled, turned 180 degrees,
            // moved by translate2, rotated by rotateDegree and moved back by translate. Example:
            // scale 1, rotateDegree 0, translate (100, 100) and a zero translate2 map (110, 100)
            // to (90, 100).
            if (scale.IsEmpty)
            {
                scale = new Point2DF(1, 1);
            }

            this._NumberOfStackedMatrices++;

            {
                this._Canvas.Save();

                this._Canvas.Translate(Convert(translate));

                this._Canvas.RotateDegrees(rotateDegree);
                this._Canvas.Translate(Convert(translate2));

                this._Canvas.RotateDegrees(180);
                this._Canvas.Scale(scale.X, scale.Y);
                this._Canvas.Translate(Convert(new Point2DF(-translate.X, -translate.Y)));
            }
        }
        #endregion

        /// <summary>
        /// Undoes the latest Push by restoring the canvas state saved there and lowering the count
        /// that Dispose checks. If a SaveState call is the latest on the stack, this pops that
        /// state instead, so the two kinds must not be interleaved out of order.
        /// </summary>
        public void PopTransform()
        {
            this._NumberOfStackedMatrices--;

            _Canvas.Restore();
        }
    }
}
