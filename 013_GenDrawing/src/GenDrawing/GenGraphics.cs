/*
 * Wraps a Skia canvas behind an API for lines, polylines, text, ellipses, rectangles, polygons,
 * gradients and bitmaps, and turns the library's point, rectangle and color types into Skia ones
 * through the static Convert overloads. An instance draws on a canvas taken from a bitmap, a
 * surface or a canvas the caller supplies, and three ownership flags decide which of these Dispose
 * releases. Each instance keeps several paints and overwrites them on every call, while the bitmap
 * paints and loaded typefaces are static and shared by all instances. Transform pushes and pops
 * use the canvas save stack and are counted, so Dispose can notice when they do not balance.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using Obviria.Core;

namespace GenDrawing
{
    public class GenGraphics : IDisposable
    {
        /// <summary>
        /// Each _Owns flag is true only when this instance must dispose the matching object; the
        /// constructors and CreateHardwareAcceleratedOpenGL set them.
        /// </summary>
        private bool _OwnsCanvas;
        private SKCanvas _Canvas;
        private bool _OwnsBitmap;
        private SKBitmap _Bitmap;
        private bool _OwnsSurface;
        private SKSurface _Surface;
        /// <summary>
        /// Counts PushTransform calls minus PopTransform calls. SaveState and RestoreState leave it
        /// unchanged, so the count does not see saves made through them.
        /// </summary>
        private int _NumberOfStackedMatrices;
        /// <summary>
        /// When true, GetFontSize enlarges each requested font size; all three constructors set it
        /// to true.
        /// </summary>
        private bool _TextGDIMode;
        private Size2D _Size;

        /// <summary>
        /// Behaves the same as FromImage: it draws into the bitmap with high-quality bitmap
        /// filtering, and the bitmap stays owned by the caller.
        /// </summary>
        public static GenGraphics FromBitmap(GenBitmap bmp)
        {
            return new GenGraphics(bmp, true);
        }

        /// <summary>
        /// Returns the wrapped SKSurface typed as object. It is null when the instance was built
        /// from a bitmap or a bare canvas, or after Dispose.
        /// </summary>
        public object Surface
        {
            get
            {
                return _Surface;
            }
        }


        /// <summary>
        /// Makes a surface of the given pixel size, GPU-backed when a context object is passed and
        /// a raster surface otherwise. The context is passed as object and cast to GRContext with
        /// as.
        /// </summary>
        public static GenGraphics CreateHardwareAcceleratedOpenGL(Size2D size, object grContextUnTyped)
        {
            var imageInfo = new SKImageInfo(size.Width, size.Height);
            
            SKSurface surface;

            if (grContextUnTyped != null)
            {
                // Create hardware accelerated drawing surface here
                surface = SKSurface.Create(grContextUnTyped as GRContext, false, imageInfo);
            }
            else
            {
                // Raster surface: its pixels live in CPU memory.
                surface = SKSurface.Create(imageInfo);
            }
            // The object initializer runs after the surface constructor, so it overwrites that
            // constructor's _OwnsSurface = false and Dispose frees this surface. Bitmap draws use
            // low-quality filtering.
            return new GenGraphics(surface, size)
            {
                HighQualityBitmapRendering = false,
                _OwnsSurface = true
            };
        }

        /// <summary>
        /// Draws into the bitmap's SKBitmap through a canvas created here. This instance owns that
        /// canvas and disposes it, while the bitmap stays with the caller.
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
        /// Draws on the surface's own canvas. By default this instance owns neither the surface nor
        /// the canvas, because the canvas belongs to the surface and is released with it.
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

        /// <summary>
        /// Sets pixels to fully transparent, replacing what is there instead of blending over it.
        /// </summary>
        public void ClearTransparent()
        {
            _Canvas.Clear(SKColors.Transparent);
        }

        /// <summary>
        /// Wraps a canvas the caller keeps owning. With no bitmap or surface behind it, this
        /// instance cannot be the source of the alpha or point DrawOtherGraphics overloads, which
        /// throw for it. HighQualityBitmapRendering keeps its field default of true.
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

        public static GenGraphics FromImage(GenBitmap bitmap)
        {
            return new GenGraphics(bitmap, true);
        }


        public bool TextGDIMode
        {
            get { return _TextGDIMode; }
            set
            {
                _TextGDIMode = value;
            }
        }


        /// <summary>
        /// Gives direct access to the underlying canvas; drawing through it shares the same save
        /// stack, transform and clip as the wrapper's methods.
        /// </summary>
        public SKCanvas Canvas
        {
            get
            {
                return _Canvas;
            }
        }

        /// <summary>
        /// Write-only. PrecomputedBitmapPaint and the alpha and opacity draw overloads read the
        /// backing field to choose high or low filter quality.
        /// </summary>
        public bool HighQualityBitmapRendering
        {
            set
            {
                _HighQualityBitmapRendering = value;
            }
        }

        /// <summary>
        /// Releases only the objects the ownership flags mark as owned, then nulls all three
        /// references, so any drawing call afterwards throws on the null canvas.
        /// </summary>
        public void Dispose()
        {
            // Pushes and pops are meant to pair up; a nonzero count calls Debugger.Break before
            // the cleanup goes on.
            if (_NumberOfStackedMatrices != 0)
            {
                System.Diagnostics.Debugger.Break();
            }
            if (_Bitmap != null && _OwnsBitmap)
            {
                _Bitmap.Dispose();
            }
            _Bitmap = null;
            if (_Surface != null && _OwnsSurface)
            {
                _Surface.Dispose();
            }
            _Surface = null;
            if (_Canvas != null && _OwnsCanvas)
            {
                _Canvas.Dispose();
            }
            _Canvas = null;
            _OwnsBitmap = false;
            _OwnsSurface = false;
        }



        /// <summary>
        /// These per-instance paints are reused across calls. Each drawing method resets the
        /// properties it relies on, such as color, width, typeface or path effect, before it draws.
        /// </summary>
        private SKPaint _LinePaint = new SKPaint
        {
            IsAntialias = true
        };

        private SKPaint _LinesPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true
        };

        private SKPaint _TextPaint = new SKPaint
        {
            IsAntialias = true
        };

        private SKPaint _EllipsePaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        private SKPaint _PolygonSKPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        /// <summary>
        /// Strokes one segment. With dash, the pattern is 2 × width drawn and then 3 × width blank,
        /// starting at phase 0; a width of 2 gives 4 on and 6 off.
        /// </summary>
        public void DrawLine(Point2DF pointA, Point2DF pointB, GenColor color,
            float width = 1, bool dash = false, bool arrow = false)
        {
            _LinePaint.Color = Convert(color);
            _LinePaint.StrokeWidth = width;
            if (dash)
            {
                _LinePaint.PathEffect = SKPathEffect.CreateDash(new float[] { width * 2, width * 3 }, 0);
            }
            else
            {
                _LinePaint.PathEffect = null;
            }
            _Canvas.DrawLine(Convert(pointA), Convert(pointB), _LinePaint);
        }

        /// <summary>
        /// Builds an open path through the points in order, strokes it, and disposes the path
        /// afterwards.
        /// </summary>
        public void DrawLines(Point2DF[] points, GenColor color, float width = 1, bool dash = false)
        {
            using (var genPath = new GenPath(points, false))
            {
                DrawLines(genPath, color, width, dash);
            }
        }

        /// <summary>
        /// Owns an SKPath built from a point array. Disposing it frees the path and sets Path to
        /// null, so a disposed GenPath passed to a draw method hands a null path to the canvas.
        /// </summary>
        public class GenPath : IDisposable
        {
            internal SKPath Path { get; private set; }

            /// <summary>
            /// The first point starts the figure with MoveTo and each later point adds a straight
            /// segment. An empty array gives an empty path and a single point gives a figure with
            /// no segments; closeIt adds the segment back to the first point.
            /// </summary>
            public GenPath(Point2DF[] points, bool closeIt)
            {
                var path = new SKPath();
                bool first = true;
                foreach (var point in points)
                {
                    var pt = Convert(point);
                    if (first)
                    {
                        path.MoveTo(pt);
                    }
                    else
                    {
                        path.LineTo(pt);
                    }
                    first = false;
                }
                if (closeIt)
                {
                    path.Close();
                }
                this.Path = path;
            }

            public void Dispose()
            {
                if (this.Path != null)
                {
                    this.Path.Dispose();
                    this.Path = null;
                }
            }
        }

        /// <summary>
        /// Strokes the whole path with the shared stroke paint. Unlike DrawLine, the dash starts at
        /// phase 4, which shifts the pattern 4 units along the path.
        /// </summary>
        public void DrawLines(GenPath path, GenColor color, float width = 1, bool dash = false)
        {

            _LinesPaint.Color = Convert(color);
            _LinesPaint.StrokeWidth = width;

            if (dash)
            {
                _LinesPaint.PathEffect = SKPathEffect.CreateDash(new float[] { width * 2, width * 3 }, 4);
            }
            else
            {
                _LinesPaint.PathEffect = null;
            }

            _Canvas.DrawPath(path.Path, _LinesPaint);
        }

        /// <summary>
        /// In TextGDIMode the requested size is multiplied by 1.3888888, so 12 becomes about 16.67;
        /// otherwise the size comes back unchanged. DrawText and MeasureString both use this, so
        /// measured and drawn sizes match.
        /// </summary>
        private float GetFontSize(float userFontSize)
        {
            if (TextGDIMode)
            {
                userFontSize *= 1.3888888f;
            }
            return userFontSize;
        }

        /// <summary>
        /// Draws one line of text anchored at point. Horizontal alignment goes to Skia's TextAlign,
        /// so x marks the left edge, the centre or the right edge of the text. Vertical alignment
        /// works by moving the baseline, because Skia treats y as the baseline.
        /// </summary>
        public void DrawText(string text, string fontName, float fontSize,
            GenColor color, Point2DF point, bool bold = false, 
            GenStringAlignment horizontalAlignment = GenStringAlignment.Near,
            GenStringAlignment verticalAlignment = GenStringAlignment.Near)
        {
            var weight = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            // The weight follows the bold argument, as in MeasureString.
            var typeFace = CreateOfGetTypeFace(fontName, weight);
            SKTextAlign skTextAlign;
            switch (horizontalAlignment)
            {
                case GenStringAlignment.Center:
                    skTextAlign = SKTextAlign.Center;
                    break;
                case GenStringAlignment.Far:
                    skTextAlign = SKTextAlign.Right;
                    break;
                case GenStringAlignment.Near:
                default:
                    skTextAlign = SKTextAlign.Left;
                    break;
            }

            _TextPaint.TextSize = GetFontSize(fontSize);
            _TextPaint.Color = Convert(color);
            _TextPaint.Typeface = typeFace;
            _TextPaint.TextAlign = skTextAlign;
            // Near moves the baseline down by the full GetTextHeight, so point acts as the top of
            // the text. Center moves it down by half that height, and Far keeps point as the
            // baseline.
            float shiftYByFontHeightHalf;
            switch (verticalAlignment)
            {
                case GenStringAlignment.Center:
                    shiftYByFontHeightHalf = GetTextHeight(_TextPaint) / 2;
                    break;
                case GenStringAlignment.Far:
                    shiftYByFontHeightHalf = 0;
                    break;
                case GenStringAlignment.Near:
                default:
                    shiftYByFontHeightHalf = GetTextHeight(_TextPaint);
                    break;
            }
            if (shiftYByFontHeightHalf != 0)
            {
                point = new Point2DF(point.X, point.Y + shiftYByFontHeightHalf);
            }

            this._Canvas.DrawText(
                text,
                Convert(point),
                _TextPaint);
        }

        /// <summary>
        /// Estimates a line height from the font metrics. Ascent is negative above the baseline, so
        /// Bottom - Ascent is the full span, which is then scaled by 2/3.27. With Ascent -16 and
        /// Bottom 4 the span is 20 and the result is about 12.23.
        /// </summary>
        public float GetTextHeight(SKPaint paint)
        {
            var m = paint.FontMetrics;
            var size = (m.Bottom - m.Ascent) * 2f / 3.27f;
            return size;
        }



        /// <summary>
        /// Picks an anchor point in the rectangle from the same two alignments, then calls the
        /// point overload, which applies TextAlign and the baseline shift around that anchor. For a
        /// rectangle with left 10 and width 100 under Center, the anchor x is 60 and the text is
        /// centred on it.
        /// </summary>
        public void DrawText(string text, string fontName, float fontSize,
            GenColor color, Rectangle2DF rectangle, bool bold = false,
            GenStringAlignment horizontalAlignment = GenStringAlignment.Near, 
            GenStringAlignment verticalAlignment = GenStringAlignment.Near, bool clipTextToRectangle = true)
        {
            var weight = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            weight = SKFontStyleWeight.Thin;
            var typeFace = CreateOfGetTypeFace(fontName, weight);

            float left;
            switch (horizontalAlignment)
            {
                case GenStringAlignment.Center:
                    left = ((rectangle.Right + rectangle.Left)/ 2f);
                    break;
                case GenStringAlignment.Far:
                    left = (rectangle.Right);
                    break;
                case GenStringAlignment.Near:
                default:
                    left = (rectangle.Left);
                    break;
            }
            // Far anchors at Bottom, where the point overload leaves the baseline where it is, so
            // the text sits on the rectangle's bottom edge.
            float top;
            switch (verticalAlignment)
            {
                case GenStringAlignment.Center:
                    top = ((rectangle.Top + rectangle.Bottom) / 2f);
                    break;
                case GenStringAlignment.Far:
                    top = (rectangle.Bottom);
                    break;
                case GenStringAlignment.Near:
                default:
                    top = (rectangle.Top);
                    break;
            }

            var pt = new Point2DF(left, top);

            this.DrawText(text, fontName, fontSize, color, pt, bold, horizontalAlignment, verticalAlignment);
        }

        /// <summary>
        /// Fills the oval inscribed in the rectangle, after converting position and size to left,
        /// top, right and bottom.
        /// </summary>
        public void FillEllipse(Rectangle2DF rectangle, GenColor color)
        {
            _EllipsePaint.Color = Convert(color);
            var rect = Convert(rectangle);
            _Canvas.DrawOval(rect, _EllipsePaint);
        }

        /// <summary>
        /// Uses the circle's bounding square: centre (10,10) with radius 5 gives x 5, y 5, width 10
        /// and height 10.
        /// </summary>
        public void FillCircle(Point2DF center, float radius, GenColor color)
        {

            var rect = new Rectangle2DF(
                center.X - radius, center.Y - radius, 
                2 * radius, 2 * radius);
            FillEllipse(rect, color);
        }

        /// <summary>
        /// Widens the integer rectangle to floats and fills it through the float overload.
        /// </summary>
        public void FillRectangle(Rectangle2D rectangle, GenColor color)
        {
            var r = new Rectangle2DF(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            FillRectangle(r, color);
        }

        /// <summary>
        /// Makes a fresh paint for each call and disposes it afterwards, instead of using one of
        /// the shared paints.
        /// </summary>
        public void FillRectangle(Rectangle2DF rectangle, GenColor color)
        {
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                paint.Color = Convert(color);
                paint.IsAntialias = true;
                var rect = Convert(rectangle);
                _Canvas.DrawRect(rect, paint);
            }
        }

        /// <summary>
        /// Intersects the current clip with the rectangle. The clip stays in force until a Restore
        /// pops a save made before this call, such as RestoreState or PopTransform.
        /// </summary>
        public void Clip(Rectangle2D rectangle)
        {
            var rect = Convert(rectangle);
            _Canvas.ClipRect(rect);
        }


        /// <summary>
        /// Holds an SKShader for FillPolygon. The fill methods only assign it to a temporary paint,
        /// so the caller must dispose it after use.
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
                if (this.Shader != null)
                {
                    this.Shader.Dispose();
                    this.Shader = null;
                }
            }
        }

        /// <summary>
        /// In FillPolygon, Alternate maps to Skia's even-odd rule, while Windings leaves the path's
        /// rule as it is.
        /// </summary>
        public enum FillType
        {
            Alternate = 0,
            Windings = 1,
        }


        /// <summary>
        /// Samples the bitmap in clamp mode on both axes, so the edge pixels are stretched outward
        /// past the bitmap. The bitmap's top-left sits at the origin of the current canvas
        /// coordinates.
        /// </summary>
        public GenSkShader CreateSKShaderBitmap(GenBitmap bitmap)
        {
            return new GenSkShader(SKShader.CreateBitmap(bitmap.Image, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp));
        }


        /// <summary>
        /// Builds a closed path from the points and fills it with the shader.
        /// </summary>
        public void FillPolygon(Point2DF[] points, GenSkShader shader)
        {
            using (var genPath = new GenPath(points, true))
            {
                this.FillPolygon(genPath, shader);
            }
        }

        public void FillPolygon(GenPath path, GenSkShader shader)
        {
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;
                paint.Shader = shader.Shader;
                _Canvas.DrawPath(path.Path, paint);
            }
        }

        public void FillPolygon(Point2DF[] points, GenColor color, FillType fillType = FillType.Windings)
        {
            using (var genPath = new GenPath(points, true))
            {
                this.FillPolygon(genPath, color, fillType);
            }
        }

        /// <summary>
        /// Setting EvenOdd changes the GenPath's own SKPath, so the rule stays on that path for
        /// later draws; Windings does not set it back. Under even-odd, an area covered twice, such
        /// as where a figure crosses itself, is left unfilled.
        /// </summary>
        public void FillPolygon(GenPath path, GenColor color, FillType fillType = FillType.Windings)
        {
            if (fillType == FillType.Alternate)
            {
                path.Path.FillType = SKPathFillType.EvenOdd;
            }

            _PolygonSKPaint.Color = Convert(color);
            _Canvas.DrawPath(path.Path, _PolygonSKPaint);
        }

        public void FillPolygonWithLinearGradient(Point2DF[] points, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            using (var genPath = new GenPath(points, true))
            {
                this.FillPolygonWithLinearGradient(genPath, pixel1, color1, pixel2, color2);
            }
        }
        /// <summary>
        /// The gradient runs from color1 at pixel1 to color2 at pixel2 along the line between them.
        /// Null positions spread the two colors evenly, and clamp mode holds the end colors beyond
        /// either point.
        /// </summary>
        public void FillPolygonWithLinearGradient(GenPath path, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            var skColors = new SKColor[]
            {
                Convert(color1),
                Convert(color2),
            };

            var pixel1sk = Convert(pixel1);
            var pixel2sk = Convert(pixel2);

            var shader = SKShader.CreateLinearGradient(pixel1sk, pixel2sk, skColors, null, SKShaderTileMode.Clamp);
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;
                paint.Shader = shader;
                _Canvas.DrawPath(path.Path, paint);
            }
        }

        /// <summary>
        /// Applies the same two-color clamped gradient as the polygon version, but to a rectangle.
        /// </summary>
        public void FillRectangleWithLinearGradient(Rectangle2DF rectangle, Point2DF pixel1, GenColor color1, Point2DF pixel2, GenColor color2)
        {
            var skColors = new SKColor[]
            {
                Convert(color1),
                Convert(color2),
            };

            var pixel1sk = Convert(pixel1);
            var pixel2sk = Convert(pixel2);

            var shader = SKShader.CreateLinearGradient(pixel1sk, pixel2sk, skColors, null, SKShaderTileMode.Clamp);
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Shader = shader,
                IsAntialias = true
            };
            var rect = Convert(rectangle);
            _Canvas.DrawRect(rect, paint);
        }

        /// <summary>
        /// Strokes the outline of the oval. The stroke is centred on the oval's edge, so half the
        /// width falls outside the rectangle.
        /// </summary>
        public void DrawEllipse(Rectangle2DF rectangle, GenColor color, float width = 1)
        {
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = Convert(color);
                paint.StrokeWidth = width;
                paint.IsAntialias = true;
                var rect = Convert(rectangle);
                _Canvas.DrawOval(rect, paint);
            }
        }

        /// <summary>
        /// Outlines the circle through its bounding square, as FillCircle does.
        /// </summary>
        public void DrawCircle(Point2DF center, float radius, GenColor color, float width = 1)
        {
            var rect = new Rectangle2DF(
                center.X - radius, center.Y - radius,
                2 * radius, 2 * radius);
            DrawEllipse(rect, color, width);
        }

        /// <summary>
        /// Shared by every instance; reads and writes are both done under the lock.
        /// </summary>
        private static Dictionary<FontNameAndFaceStyle, SKTypeface> _TypeFaceCache =
            new Dictionary<FontNameAndFaceStyle, SKTypeface>();
        private bool _HighQualityBitmapRendering = true;

        /// <summary>
        /// These static paints are shared by every instance and returned by PrecomputedBitmapPaint,
        /// so a change made to them through that property affects all instances.
        /// </summary>
        private static SKPaint SKPaintFilterQualityHigh = new SKPaint
        {
            FilterQuality = SKFilterQuality.High
        };

        private static SKPaint SKPaintFilterQualityLow = new SKPaint
        {
            FilterQuality = SKFilterQuality.Low
        };

        /// <summary>
        /// Returns a typeface for the name and style, taken from the shared cache when present. A
        /// name starting with # loads from an embedded resource of this assembly: leading and
        /// trailing # are trimmed and the rest added after a fixed resource prefix, and null comes
        /// back when no such resource exists. These resource typefaces are not stored, so each call
        /// loads the stream again. Other names go through FromFamilyName and are cached under the
        /// full key.
        /// </summary>
        private static SKTypeface CreateOfGetTypeFace(string fontName, SKFontStyleWeight weight = SKFontStyleWeight.Normal, SKFontStyleSlant slant = SKFontStyleSlant.Upright, SKFontStyleWidth width = SKFontStyleWidth.Normal)
        {
            SKTypeface typeFace;

            var key = new FontNameAndFaceStyle
            {
                FontName = fontName,
                Slant = slant,
                Weight=weight,
                Width=width
            };
            bool found;
            lock (_TypeFaceCache)
            {
                found = _TypeFaceCache.TryGetValue(key, out typeFace);
            }
            if (!found)
            {
                if (fontName.StartsWith("#"))
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    var resourceId = fontName.Trim(new char[] { '#' });
                    var stream = assembly.GetManifestResourceStream($"Obviria.XamarinForms.Fonts.{resourceId}");
                    var names = assembly.GetManifestResourceNames();
                    if (stream == null)
                    {
                        return null;
                    }
                    typeFace = SKTypeface.FromStream(stream);
                    return typeFace;
                }
                typeFace = SkiaSharp.SKTypeface.FromFamilyName(fontName, weight, width, slant);
                lock (_TypeFaceCache)
                {
                    _TypeFaceCache[key] = typeFace;
                }
            }

            return typeFace;
        }

        /// <summary>
        /// Cache key: two keys are equal only when name, weight, slant and width all match, and the
        /// names are compared by ordinal, case-sensitive string equality.
        /// </summary>
        private struct FontNameAndFaceStyle : IEquatable<FontNameAndFaceStyle>
        {
            public string FontName;
            public SKFontStyleWeight Weight;
            public SKFontStyleSlant Slant;
            public SKFontStyleWidth Width;

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                return (obj is FontNameAndFaceStyle) && Equals((FontNameAndFaceStyle)obj);
            }

            public bool Equals(FontNameAndFaceStyle other)
            {
                return Weight == other.Weight &&
                       Width == other.Width &&
                       FontName == other.FontName &&
                       Slant == other.Slant;
            }

            /// <summary>
            /// XORs the four field hashes, so equal keys give equal hashes as Equals requires.
            /// </summary>
            public override int GetHashCode()
            {
                return FontName.GetHashCode() ^ Weight.GetHashCode() ^ Slant.GetHashCode() ^ Width.GetHashCode();
            }
        }

        /// <summary>
        /// Measures with the same typeface lookup and size scaling as DrawText. It returns the
        /// width and height of the glyph bounds that MeasureText fills in, not the advance width it
        /// returns.
        /// </summary>
        public Size2DF MeasureString(string text, string fontName, float fontSize, bool bold = false)
        {
            SKRect skRectFromMeasureText;
            var weight = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            var typeFace = CreateOfGetTypeFace(fontName, weight);
            using (var paint = new SKPaint())
            {
                paint.TextSize = GetFontSize(fontSize); ;
                paint.IsAntialias = true;
                paint.Color = (SKColor)0xFFE6B89C;
                paint.Typeface = typeFace;
                skRectFromMeasureText = new SKRect();
                paint.MeasureText(text, ref skRectFromMeasureText);
            }
            var size = new Size2DF(skRectFromMeasureText.Width, skRectFromMeasureText.Height);
            return size;
        }

        /// <summary>
        /// Pushes onto the canvas save stack without touching the transform counter; pair it with
        /// RestoreState.
        /// </summary>
        public void SaveState()
        {
            _Canvas.Save();
        }

        public void RestoreState()
        {
            _Canvas.Restore();
        }

        /// <summary>
        /// Clips to the region for this one draw: the save before and the restore after keep the
        /// clip from reaching later drawing. The bitmap is drawn unscaled at the canvas origin.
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

        /// <summary>
        /// Picks the shared low- or high-quality filter paint according to
        /// HighQualityBitmapRendering.
        /// </summary>
        public SKPaint PrecomputedBitmapPaint
        {
            get
            {
                if (!_HighQualityBitmapRendering)
                {
                    return SKPaintFilterQualityLow;
                }
                return SKPaintFilterQualityHigh;
            }
        }

        /// <summary>
        /// When alpha01 is exactly 1, the bitmap is drawn with no paint. Otherwise alpha is cut to
        /// a byte, so 0.5 gives 127, and the paint carries that alpha together with the filter
        /// quality.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, double alpha01=1)
        {
            if (alpha01 == 1)
            {
                _Canvas.DrawBitmap(bitmap.Image, SKPoint.Empty);
                return;
            }

            using (var paint = new SKPaint())
            {
                paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                paint.Color = paint.Color.WithAlpha((Byte)(255 * alpha01));
                _Canvas.DrawBitmap(bitmap.Image, SKPoint.Empty, paint);
            }
        }

        /// <summary>
        /// Composites another instance's bitmap at the origin, or its surface when it has no
        /// bitmap. A source that wraps only a canvas has neither and throws.
        /// </summary>
        public void DrawOtherGraphics(GenGraphics sourceGraphics, double alpha01=1)
        {
            if (alpha01 == 1)
            {
                DrawOtherGraphics(sourceGraphics, Point2D.Empty);
                return;
            }

            using (var paint=new SKPaint())
            {
                paint.Color = paint.Color.WithAlpha((Byte)(255 * alpha01));
                paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                if (sourceGraphics._Bitmap != null)
                {
                    _Canvas.DrawBitmap(sourceGraphics._Bitmap, SKPoint.Empty, paint);
                }
                else if (sourceGraphics._Surface != null)
                {
                    _Canvas.DrawSurface(sourceGraphics._Surface, SKPoint.Empty, paint);
                }
                else
                {
                    throw new Exception("GenGraphics.DrawOtherGraphics : other graphics has bitmap & surface null");
                }
            }
        }

        /// <summary>
        /// Draws at the given integer point without a paint, so no filter quality or alpha applies.
        /// </summary>
        public void DrawOtherGraphics(GenGraphics sourceGraphics, Point2D destinationPoint)
        {
            var destinationPointSKPoint = Convert(destinationPoint);
            if (sourceGraphics._Bitmap != null)
            {
                _Canvas.DrawBitmap(sourceGraphics._Bitmap, destinationPointSKPoint);
            }
            else if (sourceGraphics._Surface != null)
            {
                _Canvas.DrawSurface(sourceGraphics._Surface, destinationPointSKPoint);
            }
            else
            {
                throw new Exception("GenGraphics.DrawOtherGraphics : other graphics has bitmap & surface null");
            }
        }

        /// <summary>
        /// Draws the bitmap unscaled at point using the shared filter paint.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, Point2DF point)
        {
            _Canvas.DrawBitmap(bitmap.Image, Convert(point), PrecomputedBitmapPaint);
        }
        
        public void DrawImage(GenImage image, Point2DF point)
        {
            _Canvas.DrawImage(image.Image, Convert(point), PrecomputedBitmapPaint);
        }

        /// <summary>
        /// Opacity 1 goes to the plain overload. Otherwise alpha is opacity × 255 cut to a byte, so
        /// 0.25 gives 63, and the paint color carries it.
        /// </summary>
        public void DrawImage(GenImage image, Point2DF point, float opacity)
        {
            if (opacity == 1)
            {
                DrawImage(image, point);
                return;
            }
            using (var paint = new SKPaint())
            {
                paint.FilterQuality = _HighQualityBitmapRendering ? SKFilterQuality.High : SKFilterQuality.Low;
                paint.Color = SKColors.Blue.WithAlpha((byte)(opacity * 255));
                _Canvas.DrawImage(image.Image, Convert(point),
                    paint);
            }
        }
        /// <summary>
        /// Stretches the whole bitmap to fill the rectangle without keeping its aspect ratio;
        /// DrawImageToFit keeps it.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, Rectangle2DF destRectangle)
        {
            _Canvas.DrawBitmap(bitmap.Image, Convert(destRectangle), PrecomputedBitmapPaint);
        }

        /// <summary>
        /// Draws the surface's current contents at pt with a Gaussian blur whose sigma is maskSize
        /// on both axes; clamp mode repeats edge pixels when sampling past the border.
        /// </summary>
        public void DrawBlurImage(SKSurface surface, Point2D pt,float maskSize)
        {
            using (var paint = new SKPaint())
            {
                paint.ImageFilter = SKImageFilter.CreateBlur(maskSize, maskSize, SKShaderTileMode.Clamp);
                _Canvas.DrawSurface(surface, new SKPoint(pt.X,pt.Y),paint);
            }
        }
        /// <summary>
        /// Scales the bitmap to the largest size that fits the rectangle with its aspect ratio
        /// kept, and centres it along the axis with space left over. AspectRatio is compared with
        /// the rectangle's width divided by its height.
        /// </summary>
        public void DrawImageToFit(GenBitmap bitmap, Rectangle2DF destRectangle)
        {
            float aspectBitmap = bitmap.AspectRatio;
            float aspectRect = destRectangle.Width / destRectangle.Height;
            Rectangle2DF destRectangleFinal;
            // When the bitmap is relatively wider, it takes the full width and a reduced height,
            // centred vertically. A bitmap of aspect 2 in a 100 by 100 rectangle becomes 100 by
            // 50, with its top moved down 25. Equal ratios take the else branch and fill the
            // rectangle exactly.
            if (aspectBitmap > aspectRect)
            {
                float destWidthFinal = destRectangle.Width;
                float destHeightFinal = destWidthFinal / aspectBitmap;
                float destTop = destRectangle.Top + (destRectangle.Height - destHeightFinal) / 2;
                destRectangleFinal = new Rectangle2DF(
                    destRectangle.Left, destTop,
                    destWidthFinal, destHeightFinal);
            }
            else
            {
                float destHeightFinal = destRectangle.Height;
                float destWidthFinal = destHeightFinal * aspectBitmap;
                float destLeft = destRectangle.Left + (destRectangle.Width - destWidthFinal) / 2;
                destRectangleFinal = new Rectangle2DF(
                    destLeft, destRectangle.Top,
                    destWidthFinal, destHeightFinal);
            }
            _Canvas.DrawBitmap(bitmap.Image, Convert(destRectangleFinal), PrecomputedBitmapPaint);
        }

        /// <summary>
        /// Skia takes the source rectangle before the destination, the reverse of this method's
        /// parameter order; the source part is scaled to fill the destination.
        /// </summary>
        public void DrawImage(GenBitmap bitmap, Rectangle2DF destRectangle, Rectangle2DF sourceRectangle)
        {
            _Canvas.DrawBitmap(bitmap.Image, Convert(sourceRectangle),Convert(destRectangle), PrecomputedBitmapPaint);
        }

        public void Clear(GenColor color)
        {
            _Canvas.Clear(Convert(color));
        }

        internal static SKPoint Convert(Point2DF pt)
        {
            return new SKPoint(pt.X, pt.Y);
        }

        internal static SKPointI Convert(Point2D pt)
        {
            return new SKPointI(pt.X, pt.Y);
        }

        /// <summary>
        /// Converts position and size to Skia's left, top, right and bottom: X 10, Y 20, width 30
        /// and height 40 give 10, 20, 40, 60.
        /// </summary>
        internal static SKRectI Convert(Rectangle2D rect)
        {
            return new SKRectI(rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y);
        }

        internal static SKRect Convert(Rectangle2DF rect)
        {
            return new SKRect(rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y);
        }

        /// <summary>
        /// Skia's constructor takes alpha last, after red, green and blue.
        /// </summary>
        internal static SKColor Convert(GenColor color)
        {
            return new SKColor(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Save comes first, so PopTransform's Restore undoes both this transform and any clip set
        /// after it. Translate is applied before scale, so a drawn point p lands at translate +
        /// scale × p: with translate (100,50) and scale 2, the point (3,4) lands at (106,58).
        /// </summary>
        public void PushTransformTranslateScale(Point2DF translate, Point2DF scale)
        {
            _NumberOfStackedMatrices++;
            _Canvas.Save();
            _Canvas.Translate(Convert(translate));
            _Canvas.Scale(Convert(scale));
        }

        /// <summary>
        /// Scales both axes by the same factor.
        /// </summary>
        public void PushTransformTranslateScale(Point2DF translate, float scale)
        {
            PushTransformTranslateScale(translate, new Point2DF(scale, scale));
        }

        /// <summary>
        /// Drawn points are scaled first, then rotated by rotateDegree about the translated origin,
        /// then translated.
        /// </summary>
        public void PushTransformTranslateRotateScale(Point2DF translate, float rotateDegree, Point2DF scale)
        {
            _NumberOfStackedMatrices++;
            _Canvas.Save();
            _Canvas.Translate(Convert(translate));
            _Canvas.RotateDegrees(rotateDegree);
            _Canvas.Scale(scale.X, scale.Y);
        }

        /// <summary>
        /// Restores the most recent canvas save, which is the last push only if every SaveState
        /// made after that push has been closed.
        /// </summary>
        public void PopTransform()
        {
            _NumberOfStackedMatrices--;
            _Canvas.Restore();
        }
    }
}
