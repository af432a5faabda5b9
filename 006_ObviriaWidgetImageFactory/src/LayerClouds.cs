/*
 * Draws animated cloud sprites and falling rain streaks in the layer's background pass, one screen
 * column per weather item. DrawBackground walks the items, converts each UTC date into a screen
 * column and passes cloud cover and precipitation to one of two column renderers, chosen by
 * NouvelAlgo. The sprite renderer maps cover to a count and darkness of clouds, spreads them over
 * vertical bands, then calls DrawSingleNuage and DrawSinglePluie. Clouds wobble and drops fall
 * because both read Environment.TickCount, so each redraw shows a new frame. The shared generator
 * _Ran feeds band offsets, sizes, sprite variants and flips in a fixed order, so one seed always
 * gives one layout.
 */
namespace Obviria.WidgetImageFactory;

using System;
using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.Core;
using global::GenDrawing;
using Obviria.CoreGeo;
using Obviria.CoreUnits;

class LayerClouds : SurfoLayer
{
    WeatherItemFlow _Weather;
    /// <summary>
    /// Darkness levels in increasing order; the rain step in DrawCloudsOneDate relies on this
    /// order, since ++ moves one level darker.
    /// </summary>
    public enum TypeNuage { PasDeNuage = 0, NuageClair, NuageSombre, NuageNoir};
    /// <summary>
    /// Cloud count at 100 % cover in the sprite renderer, so 30 % gives 3 clouds; the bitmap
    /// renderer also multiplies its level index by it to build the file number.
    /// </summary>
    const int NB_MAX_CLOUDS = 10;
    /// <summary>
    /// Sprite scale runs from SIZE_MIN to SIZE_MIN + DELTA_SIZE, that is 0.8 to 1.2.
    /// </summary>
    const float SIZE_MIN = 0.8f;
    /// <summary>
    /// Millisecond divisors for the wobble cosines: a full swing takes 2π·5000 ≈ 31 s horizontally
    /// and 2π·6000 ≈ 38 s vertically.
    /// </summary>
    const float ANIM_INV_SPEED = 5000;
    const float ANIM_INV_SPEED2 = 6000;
    /// <summary>
    /// Wobble amplitude in pixels, so a cloud drifts at most 5 px from its slot on each axis.
    /// </summary>
    const float ANIM_SCALE = 5f;
    const float DELTA_SIZE = 0.4f;

    public bool NouvelAlgo { get; set; }
    /// <summary>
    /// When set, layouts keep drawing from one running generator instead of being reseeded per
    /// date.
    /// </summary>
    bool RandomizeCloud => _SurfoLayerGraphics.Options.Site == SurfometerOptions.SiteKinds.Clouds;
    /// <summary>
    /// Replaced in the constructor before any drawing.
    /// </summary>
    FastRandom _Ran = new FastRandom(0);

    public LayerClouds(WeatherItemFlow weather, SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
    {
        _Weather = weather;
        // Random mode seeds from the tick count, so each run differs; otherwise the seed is the
        // day of month of the first shown date, and DrawCloudsOneDate reseeds per column anyway.
        if (RandomizeCloud || _SurfoLayerGraphics.SurfProjection == null)
            _Ran = new FastRandom(Environment.TickCount % 20000);
        else
            _Ran = new FastRandom(_SurfoLayerGraphics.SurfProjection.FirstDate.LocalMidnight.LocalDate.Day);
    }

    /// <summary>
    /// Clouds are painted only in the background pass.
    /// </summary>
    public override void Draw()
    {
    }

    public override void DrawBackground()
    {
        // Nothing is drawn without weather data or in legend mode.
        if (_Weather == null) return;
        if (_SurfoLayerGraphics.IsLegend) return;

        // An exception in one item silently ends the loop for all later items.
        try
        {
            foreach (var item in _Weather.Items)
            {
                // The UTC item date is placed in the projection's time zone before being mapped to
                // a screen column.
                var date = SuperDate.FromUtcDate(_SurfoLayerGraphics.SurfProjection.TimeZoneInfo, item.Date);
                float valeurPluie = item.Precipitation;
                float nuages = item.CloudCover;

                if (NouvelAlgo)
                    DrawCloudsOneDateNouvelAlgo(nuages, valeurPluie, date);
                else
                    DrawCloudsOneDate(nuages, valeurPluie, date);
            }
        }
        catch
        {
        }

    }
    /// <summary>
    /// Draws the sprite clouds for one column, plus rain streaks under them when precipitation is
    /// reported.
    /// </summary>
    void DrawCloudsOneDate(float pourcentNuagesTotal, float valeurPluie, SuperDate date)
    {
        float alpha;
        // Columns on a 3-hour step are fully opaque; others fade in with zoom, so ZoomX 2 gives
        // 0.5 and ZoomX 1 gives 0, which skips the column.
        if (date.UtcDate.Hour % 3 == 0)
            alpha = 1f;
        else
            alpha = (ZoomX - 1) / 2.0f;
        if (alpha == 0) return;

        // Reseeding from the date's ticks, cast to int, makes the same date give the same layout
        // on every redraw.
        if (!RandomizeCloud)
            _Ran = new FastRandom((int)(date.UtcDate.Ticks));

        // Missing precipitation counts as no rain.
        if (DataMatrix.IsNoData(valeurPluie)) valeurPluie = 0f;
        var pluieIntensity = ReefExplorer.PrecipitationRate.FromKgPerM2PerS(valeurPluie);

        float xEcran = _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
        // A 100 px margin keeps columns just off-screen, whose sprites can still reach into view.
        if (xEcran < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left - 100) return;
        if (xEcran > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right + 100) return;

        try
        {
            bool pleut = pluieIntensity.Kind != ReefExplorer.PrecipitationRate.Kinds.None ? true : false;
            
            // Cover falls into 20 % buckets: 0 to 19 gives 0, 65 gives 3, 100 gives 5; 120 or more
            // reaches default and draws nothing.
            int indValeurNuage = (int)(pourcentNuagesTotal/ 20f);

            var typeNuage = TypeNuage.NuageClair;
            float pourcent = 0;
            switch (indValeurNuage)
            {
                case 0:
                    pourcent = 0;
                    break;
                case 1:
                    pourcent = 10f;
                    break;
                case 2:
                    pourcent = 20f;
                    break;
                case 3:
                    pourcent = 30f;
                    typeNuage = TypeNuage.NuageSombre;
                    break;
                case 4:
                    pourcent = 50f;
                    typeNuage = TypeNuage.NuageSombre;
                    break;
                case 5:
                    pourcent = 100f;
                    typeNuage = TypeNuage.NuageNoir;
                    break;
                default:
                    pourcent = 0;
                    break;
            }
            // Rain darkens clouds one level, clear to dark and dark to black; black stays black.
            if (pleut && typeNuage!=TypeNuage.NuageNoir)
                typeNuage++;

            // Bucket 3 gives 3.0, so the loop draws 3 clouds; bucket 0 draws none, and then no
            // rain either.
            float nbClouds = (pourcent / 100f) * NB_MAX_CLOUDS;

            var yMax = _SurfoLayerGraphics.SurfProjection.ClientRectangle.Bottom;

            List<Point2DF> origPluie = new List<Point2DF>();

            // Height is split into nbClouds bands and each cloud lands at a random spot in its own
            // band: yMax 300 and 3 clouds put cloud 1 in [100, 200). These two draws precede the
            // two in DrawSingleNuage, keeping a seeded layout repeatable.
            for (int i = 0; i < nbClouds; i++)
            {
                float yEcran = _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
                float height = yMax / nbClouds;
                var delta = _Ran.NextDouble();
                float y = height * i + (float)(delta * height);
                float scale = SIZE_MIN + (float)(_Ran.NextDouble() * DELTA_SIZE);

                double millis = Environment.TickCount;

                float x2;
                // The date in epoch units over 1e6, mixed with the band position, sets a per-cloud
                // phase so clouds drift out of step.
                x2 = (float)((double)date.ToEpoch() / 1e6f);
                float anim1 = 1423.145f * x2 + 164.64f * y;
                float deltaX = ANIM_SCALE * (float)(Math.Cos(anim1 + (millis) / (double)ANIM_INV_SPEED));
                float deltaY = ANIM_SCALE * (float)(Math.Cos((anim1 / 123f) + (millis) / (double)ANIM_INV_SPEED2));
                
                float deltaSize = 0f;

                // DrawSingleNuage treats Y as the sprite's bottom edge, so the cloud hangs above
                // y.
                Point2DF center = new Point2DF(xEcran + deltaX, y + deltaY);
                DrawSingleNuage(_SurfoLayerGraphics.GenGraphics, center, typeNuage, new Point2DF(scale + deltaSize, scale + deltaSize), _Ran,alpha);

                // Rain starts at the cloud's base (xEcran, y) without the wobble offsets.
                if (pleut)
                {
                    float xDrop = 1423.145f * xEcran + 164.64f * y;
                    for (int j = 0; j < 1; j++)
                    {
                        xDrop += j * 1523.42f;
                        Point2DF origin = new Point2DF(xEcran, y);
                        origPluie.Add(origin);

                    }

                }

                int ct = 0;
                // x starts at the cloud's phase and grows by 1523.42 per origin, giving each drop
                // its own timing and jitter in DrawSinglePluie.
                float x = 1423.145f * x2 + 164.64f * y;
                foreach (var dropOrigin in origPluie)
                {
                    x += ct * 1523.42f; ct++;
                    DrawSinglePluie(_SurfoLayerGraphics.GenGraphics, dropOrigin, typeNuage, new Point2DF(scale, scale), x, pluieIntensity, alpha);

                }
            }

        }
        catch
        {
		}
    }
    /// <summary>
    /// Alternative column renderer: blits a pre-rendered cloud bitmap picked by cover level and
    /// fades its left part in through the alpha channel.
    /// </summary>
    unsafe void DrawCloudsOneDateNouvelAlgo(float pourcentNuagesTotal, float valeurPluie, SuperDate date)
    {
        float xEcran = _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
        if (xEcran < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left - 100) return;
        if (xEcran > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right + 100) return;

        float xEcranlogo = _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
        try
        {
            // Cover falls into 12 % buckets, scaled by NB_MAX_CLOUDS into the bitmap number: 60 %
            // gives 5, then 50.
            int indValeurNuage = (int)(pourcentNuagesTotal / 12.0f);
            string sFile = "F:\\UserA\\Meteo Surf\\NuagesCreator\\bin\\Debug\\clouds_";
            int num = indValeurNuage * NB_MAX_CLOUDS;
            using GenBitmap cachedImage = GenBitmap.FromFile(sFile + num.ToString() + ".bmp");
            {
                int widthMask = (int)xEcranlogo - (int)xEcran;
                int width2 = widthMask * 2;
                Rectangle2DF rectDest = new Rectangle2DF((int)(xEcran), 0, width2, _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height);
                Rectangle2DF rectSource= new Rectangle2DF(0, 0, width2, _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height);

                // The copy is 32-bit ARGB, so each pixel has an alpha byte to rewrite.
                using (var cachedImageMasked = GenBitmap.FromSize(new Size2D(width2,_SurfoLayerGraphics.SurfProjection.ClientRectangle.Height), GenPixelFormat.Format32bppArgb) )
                {
                    int stride2;
                    using (var gr2 = GenGraphics.FromImage(cachedImageMasked))
                    {
                        gr2.DrawImage(cachedImage, rectSource, rectDest);
                    }
                    // Pixels come back as BGRA rows of stride2 bytes; fixed pins the array so the
                    // pointers stay valid.
                    var bytes = cachedImageMasked.GetBytesBGRA(out stride2);
                    fixed (byte* pB = bytes)
                    {
                        for (int line = 0; line < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height; line++)
                        {
                            // Offset 3 is the first pixel's alpha byte; stepping 4 bytes reaches
                            // the next pixel's alpha.
                            byte* pAlpha = pB + line * stride2 + 3;
                            for (int columnAlpha = 0; columnAlpha < widthMask/2; columnAlpha++)
                            {
                                // Alpha ramps linearly from 0 over the first widthMask/2 columns:
                                // with 20 columns, column 10 gets 127. Later columns keep the
                                // alpha of the drawn bitmap.
                                byte value = (byte)((float)columnAlpha / (widthMask/2f) * 255);
                                *pAlpha = value;
                                pAlpha += 4;
                            }
                        }
                    }
                    // The edited bytes must be written back before drawing, or the ramp would not
                    // show.
                    cachedImageMasked.SetBytesBGRA(bytes, stride2);

                    {
                        _SurfoLayerGraphics.GenGraphics.DrawImage(cachedImageMasked, rectDest, rectSource);
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws one cloud sprite anchored at its bottom center; it takes two draws from random, first
    /// the sprite variant, then the mirror flip.
    /// </summary>
    public void DrawSingleNuage(GenGraphics genGraphics, Point2DF center, TypeNuage typeNuage, Point2DF scaling, FastRandom random, float cloudsOpacityDueToZooming)
    {
        bool bord_aplati = false;
        if (random.NextDouble() > 0.5) bord_aplati = true;

        GenImage img;
        switch (typeNuage)
        {
            case TypeNuage.NuageClair:
                if (bord_aplati)
                    img = ResourceBitmaps.GetImage("petit_nuage.png");
                else
                    img = ResourceBitmaps.GetImage("petit_nuage_2.png");
                break;
            case TypeNuage.NuageSombre:
                if (bord_aplati)
                    img = ResourceBitmaps.GetImage("petit_nuage_sombre.png");
                else
                    img = ResourceBitmaps.GetImage("petit_nuage_sombre_2.png");
                break;
            case TypeNuage.NuageNoir:
                if (bord_aplati)
                    img = ResourceBitmaps.GetImage("petit_nuage_noir.png");
                else
                    img = ResourceBitmaps.GetImage("petit_nuage_noir_2.png");
                break;
            // No image here, so the method returns after only the variant draw.
            case TypeNuage.PasDeNuage:
            default:
                img = null;
                break;
        }

        if (img == null) return;

        var flip = random.NextDouble() > 0.5 ? - 1 : 1;
        try
        {
            float newsizeW = img.Size.Width * scaling.X;
            float newsizeH = img.Size.Height * scaling.Y;
            // Anchor is bottom center: center.Y minus the scaled height gives the top edge.
            float newXTopLeft = center.X- newsizeW/2;
            float newYTopLeft = center.Y-newsizeH;

            Rectangle2DF rectdest = new Rectangle2DF(newXTopLeft, newYTopLeft, newsizeW, newsizeH);

            // Sprites wholly left or right of the client area are skipped.
            if (center.X + Math.Abs(newsizeW/2) <  _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left) return;
            if (center.X - Math.Abs(newsizeW / 2) > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right) return;
            // Save and Restore bracket the translate and flip; Restore sits outside the inner try
            // so it runs even when DrawImage throws.
            genGraphics.Canvas.Save();
            genGraphics.Canvas.Translate(rectdest.X + rectdest.Width / 2, rectdest.Y + rectdest.Height / 2);

            // A -1 x scale mirrors the sprite around its center.
            genGraphics.Canvas.Scale(flip, 1f);  
            
            try
            {
                // The offset uses the unscaled image size to center it on the origin; scaling
                // enters only through rectdest, which sets that origin and the culling bounds.
                genGraphics.DrawImage(img, new Point2DF(-img.Size.Width/2f, -img.Size.Height/2f), cloudsOpacityDueToZooming);
            }
            catch
            {
			}

			genGraphics.Canvas.Restore();
		}
		catch
        {
		}
	}
    /// <summary>
    /// Draws one animated rain streak below a cloud; cloudConstant fixes its phase and its sideways
    /// offset.
    /// </summary>
    public void DrawSinglePluie(GenGraphics genGraphics, Point2DF positionInitial, TypeNuage typeNuage, Point2DF scaling, 
        float cloudConstant, ReefExplorer.PrecipitationRate pluieIntensity, float cloudsOpacityDueToZooming)
    {
        // Callers must pass only nonzero rain; the throw lands in DrawCloudsOneDate's catch and
        // ends that column.
        if (pluieIntensity.MillimeterPerHour == 0)
            throw new Exception("Inutile : dessiner de la pluie nulle");

        // Fall distance to the bottom, capped at two thirds of the client height: height 300 and
        // origin y 50 give 250, capped to 200.
        float hauteurTombee = (_SurfoLayerGraphics.SurfProjection.ClientRectangle.Bottom - positionInitial.Y);
        if (hauteurTombee > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height / 1.5f)
            hauteurTombee = (_SurfoLayerGraphics.SurfProjection.ClientRectangle.Height / 1.5f);

        float pente = 0.1f;
        // Slope of 0.1 horizontal pixel per vertical pixel, nudged by up to ±0.01 by position.
        pente += (float)((Math.Cos(positionInitial.Y + positionInitial.X)) * 0.01f);
        // t is the phase within a 2-second cycle, in [0, 1); % keeps the sign of a negative sum,
        // so 1 is added back.
        float t = ((cloudConstant + Environment.TickCount) % 2000) / 2000;
        if (t < 0)
            t += 1;
        // Squaring t makes the drop accelerate: t 0.5 over a 200 px fall gives 50 px down and 5 px
        // sideways.
        float distTombee = t * t * hauteurTombee;
        float distHorizontale = distTombee * pente;
        // Fixed offsets of up to ±20 px spread drops sharing an origin.
        float jitterX = (float)(Math.Cos(cloudConstant) * 20);
        float jitterY = (float)(Math.Cos(cloudConstant * 543242.23) * 20);
        Point2DF xyTarget = new Point2DF(positionInitial.X + jitterX + distHorizontale, positionInitial.Y + distTombee + jitterY);

        try
        {
            // Length is 10 px plus 15 times the intensity fraction.
            float longueur = 10 + (float)(pluieIntensity.Intensity.Percent01 * 15);
            float opacity = 1;
            // In the first and last 20 % of the cycle length and opacity ramp together: t 0.1
            // gives half length and opacity 0.5, halved to 0.25 below.
            if (t < 0.2)
            {
                float tLocal = t * 5f;
                longueur = tLocal * longueur;
                opacity = tLocal;
            }
            else if (t > 1 - 0.2f)
            {
                float tLocal = (1 - t) * 5f;
                longueur = tLocal * longueur;
                opacity = tLocal;
            }
            opacity /= 2;
            Point2DF xyFin = new Point2DF(xyTarget.X + longueur * pente, xyTarget.Y + longueur);

            // Skipped when the streak ends left of the client area or starts right of it.
            if (xyFin.X < ClientRectangle.Left) return;
            if (xyTarget.X > ClientRectangle.Right) return;

            opacity *= cloudsOpacityDueToZooming;
            genGraphics.DrawLine(xyTarget, xyFin,
                GenColor.FromArgb((byte)(opacity*255), GenColor.White), 2f);
        }
        catch
        {
        }

    }

}
