/*
 * Draws the sky's weather for each forecast item. DrawCouldOneDate turns the item's cloud cover
 * into a count and darkness of small cloud images, stacks them in vertical bands at the item's
 * screen X, and adds a white rain streak under the clouds when there is precipitation. FastRandom
 * supplies the jitter from a fixed shared table, so within a process a given seed yields the same
 * sequence. LayerClouds reseeds it per date unless the site randomizes clouds. The generator is
 * consumed in a set order: band offset, then scale, then image choice and mirroring inside
 * DrawSingleNuage, so reordering those calls changes every later cloud. Environment.TickCount
 * drives small wobbles and the rain animation phase, so successive renders of the same data differ
 * slightly.
 */
using Obviria.BusinessObjects;
using Obviria.GenDrawing;
using Obviria.Core;
using ReefExplorer;
using static Obviria.Core.Data.Logger;
using System;
using System.Collections.Generic;

namespace Obviria.WidgetImageFactory
{
    /// <summary>
    /// Cheap repeatable pseudo-random source: every instance reads the same 1000-value table, and
    /// the seed only chooses where reading starts.
    /// </summary>
    public class FastRandom
    {
        /// <summary>
        /// Le nombre de nombres aléatoire généré
        /// </summary>
        const int NB_RAND = 1000;
        /// <summary>
        /// La suite de nombres aléatoires
        /// </summary>
        static double[] _Rans = new double[NB_RAND];
        /// <summary>
        /// Une position dans la suite de nb aléatoires
        /// </summary>
        int _Index = 0;
        /// <summary>
        /// Génère une suite de nombres aléatoires, dont l'index pourra ensuite être modéré avec la Seed.
        /// </summary>
        static FastRandom()
        {
            // Seed 0 fixes the table, so instances built with the same seed return identical
            // sequences for the life of the process.
            Random r = new Random(0);
            for (int i = 0; i < NB_RAND; i++)
            {
                _Rans[i] = r.NextDouble();
            }
        }
        /// <summary>
        /// Construit un nouveau nombre aléatoire à partir d'une Seed.
        /// </summary>
        public FastRandom(int seed = 0)
        {
            // Only the remainder matters: seeds 5 and 1005 start at the same place, and a negative
            // seed uses its absolute value.
            _Index = Math.Abs(seed) % NB_RAND;
        }
        /// <summary>
        /// Génère le nombre aléatoire suivant.
        /// </summary>
        public double NextDouble()
        {
            // The index advances before the read, so seed 0 first returns the table's second
            // entry; after index 999 it wraps to 0, and the sequence repeats every 1000 calls.
            _Index = (_Index + 1) % NB_RAND;
            return _Rans[_Index];
        }


    }
    /// <summary>
    /// Draws the clouds and the rain of each forecast date.
    /// </summary>
    internal class LayerClouds : SurfoLayer
    {
        /// <summary>
        /// Darkness levels in increasing order; the drawing code adds 1 to make a cloud one level
        /// darker, so the numeric order of the members matters.
        /// </summary>
        public enum TypeNuage
        {
            PasDeNuage = 0,
            NuageClair = 1,
            NuageSombre,
            NuageNoir
        }

        /// <summary>
        /// Data of All weather 
        /// </summary>
        private WeatherItemFlow _Weather;

        /// <summary>
        /// La Seed utilisée dans le calcul des positions des nuages.
        /// </summary>
        private FastRandom _Ran = new FastRandom(0);

        /// <summary>
        /// When true, DrawBackground uses DrawCouldOneDateNouvelAlgo instead of DrawCouldOneDate
        /// for every item.
        /// </summary>
        bool _NouvelAlgo = false;
        public bool NouvelAlgo
        {
            get { return _NouvelAlgo; }
        }

        /// <summary>
        /// On the MeteoSurfAccueil site clouds are not reseeded per date, so their layout changes
        /// with each render instead of being tied to the date.
        /// </summary>
        bool RandomizeCloud => _SurfoLayerGraphics.Options.Site == SurfometerOptions.SiteKinds.MeteoSurfAccueil;


        /// <summary>
        /// Build a new clouds plotter
        /// </summary>
        /// <param name="weather">Weather data to plot</param>
        /// <param name="surfoCanvas">The container of all graphics</param>
        public LayerClouds(WeatherItemFlow weather, SurfoLayerGraphics surfoCanvas)
            : base(surfoCanvas)
        {
            _Weather = weather;
            // A randomized site, or a missing projection with no first date to seed from, seeds
            // from the tick count modulo 20000, and FastRandom removes the sign. Otherwise the
            // seed is the day of month of the first displayed local midnight, so the same start
            // day gives the same starting layout.
            if (RandomizeCloud || _SurfoLayerGraphics.SurfProjection == null)
            {

                _Ran = new FastRandom(Environment.TickCount % 20000);
            }
            else
                _Ran = new FastRandom(_SurfoLayerGraphics.SurfProjection.FirstDate.LocalMidnight.LocalDate.Day);

        }

        /// <summary>
        /// Nothing is drawn in the foreground.
        /// </summary>
        public override void Draw()
        {
        }
        /// <summary>
        /// Draws the clouds and rain of every weather item.
        /// </summary>
        public override void DrawBackground()
        {
            // Nothing is drawn without weather data, and legends show no clouds.
            if (_Weather == null)
                return;
            if (_SurfoLayerGraphics.IsLegend) return;

            // One try wraps the whole loop, so an exception on any item silently ends drawing for
            // that item and all later ones.
            try
            {
                foreach (Obviria.BusinessObjects.WeatherItem weather in _Weather.Items)
                {
                    // Converts the item's UTC date into the projection's time zone before
                    // ToScreenX maps it to a pixel column.
                    Obviria.Core.SuperDate date = SuperDate.FromUtcDate(_SurfoLayerGraphics.SurfProjection.TimeZoneInfo, weather.Date);

                    float valeurPluie = (float)weather.Precipitation;

                    float pourcentNuagesTotal = (float)weather.CloudCover;

                    if (_NouvelAlgo)
                    {
                        DrawCouldOneDateNouvelAlgo(pourcentNuagesTotal, valeurPluie, date);
                    }
                    else
                    {
                        DrawCouldOneDate(pourcentNuagesTotal, valeurPluie, date);
                    }
                }
            }
            catch
            {
            }
        }
        // Plus point X Y aleatoires.
        /// <summary>
        /// Dessine les nuages et la pluie d'une date.
        /// </summary>
        /// <param name="pourcentNuagesTotal">Couverture nuageuse en pourcentage</param>
        /// <param name="valeurPluie">Précipitations en kg/m²/s</param>
        /// <param name="date">Date à dessiner</param>
        private void DrawCouldOneDate(float pourcentNuagesTotal, float valeurPluie, SuperDate date)
        {
            float forme;

            // Dates on a multiple-of-three UTC hour draw at full opacity. Other hours use (ZoomX -
            // 1) / 2: ZoomX 3 also gives 1, and ZoomX 1 gives 0, which skips the date.
            if (date.UtcDate.Hour % 3 == 0)
                forme = 1;
            else 
                forme = (ZoomX - 1) / 2;
            if (forme == 0)
                return;

            // Reseeding from the date's ticks puts each date's clouds in the same place on every
            // render. The int cast keeps only the low 32 bits of the ticks, and FastRandom uses
            // only their remainder modulo 1000.
            if (!RandomizeCloud)
                _Ran = new FastRandom((int)date.UtcDate.Ticks);

            // No-data precipitation counts as no rain.
            if (DataMatrix.IsNoData(valeurPluie))
                valeurPluie = 0;

            PrecipitationRate pluieIntensity = PrecipitationRate.FromKgPerM2PerS(valeurPluie);

            float positionX = (float) _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
            // A 100-pixel margin on both sides keeps dates just off screen, since their cloud
            // images can still reach into the visible area.
            if (positionX  < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left - 100)
                return;
            if (positionX > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right + 100)
                return;

            
            try
            {
                bool isRainy = pluieIntensity.Kind != PrecipitationRate.Kinds.NoRain;
                // Cover is bucketed by 20%: 0–19 gives none, 20–39 gives 10, 40–59 gives 20, 60–79
                // gives 30 dark, 80–99 gives 50 dark, 100–119 gives 100 black. 120 or more falls
                // to the default and draws nothing.
                int divPourcent = (int)(pourcentNuagesTotal / 20);
                TypeNuage typeNuage = TypeNuage.NuageClair;
                float pourcentNuageEffectif = 0;
                switch (divPourcent)
                {
                    case 0: pourcentNuageEffectif = 0; break;   // Pas de nuage
                    case 1:
                        pourcentNuageEffectif =  10f; break;    // Petit nuage gris clair
                    case 2: pourcentNuageEffectif = 20; break;  // moyen
                    case 3: pourcentNuageEffectif = 30;
                        typeNuage = TypeNuage.NuageSombre;
                        break;  // moyen sombre
                    case 4: pourcentNuageEffectif = 50;
                        typeNuage = TypeNuage.NuageSombre;
                        break;  // moyen sombre 
                    case 5: pourcentNuageEffectif = 100;
                        typeNuage = TypeNuage.NuageNoir;
                        break; // 100 noirs
                    default:
                        pourcentNuageEffectif = 0;
                        break;
                }

                // Rain darkens the cloud one level, light to dark and dark to black; black stays
                // black. For example, 65% cover with rain gives 3 black clouds.
                if(isRainy && typeNuage != TypeNuage.NuageNoir)
                    typeNuage = (TypeNuage)((int)typeNuage) + 1;
                

                // The effective percent becomes a cloud count out of ten: 10 gives 1, 30 gives 3,
                // 100 gives 10. The loop runs while j is below it.
                float nbNuagesEffectif = 10f * pourcentNuageEffectif / 100;
                // Despite its name, this holds the client area's bottom edge, used as the full
                // height that is divided into bands.
                int top = _SurfoLayerGraphics.SurfProjection.ClientRectangle.Bottom;

                // Collects rain start points; after each cloud, every point collected so far is
                // passed to DrawSinglePluie.
                List<Point2DF> pluvies=new List<Point2DF>(); 
                
                for (int j = 0; j < nbNuagesEffectif; j++)
                {
                    float localX = _SurfoLayerGraphics.SurfProjection.ToScreenX(date);

                    // Each cloud gets its own horizontal band. With a bottom of 300 and 3 clouds,
                    // each band is 100 px, and cloud 1 lands at 100 plus a random fraction of 100.
                    float tailleDeMosaiqueY = top / (float)nbNuagesEffectif;
                    double deltaPosAlea = _Ran.NextDouble() ;
                    float localY = j * tailleDeMosaiqueY + (float)(deltaPosAlea * tailleDeMosaiqueY);


                    // Random scale between 0.8 and 1.2, applied equally on both axes.
                    float scaling = 0.8f + (float)(_Ran.NextDouble() * 0.4f);

                    double tick = Environment.TickCount;

                    float baseVarX = localX;
                    // baseVarX is replaced by the date's epoch value scaled down, so the wobble
                    // phase depends on the date rather than on the screen column.
                    baseVarX = (float)(date.ToEpoch() / 1000000f);

                    float basePositionNuage = 1423.145f * baseVarX + 164.64f * (float)localY;
                    // Offsets of up to ±5 px drift with TickCount over periods of several seconds,
                    // so clouds move slightly between renders.
                    float offsetX = 5 * (float)Math.Cos((basePositionNuage + tick / 5000));
                    float offsetY = 5 * (float)Math.Cos((basePositionNuage / 123 + tick / 6000));

                    float incrementScaleX = 0;

                    Point2DF CenterNuage = new Point2DF(localX + offsetX, localY + offsetY);
                    // DrawSingleNuage reads _Ran again, so it must stay after the scale draw to
                    // keep the sequence order.
                    DrawSingleNuage(_SurfoLayerGraphics.GenGraphics, CenterNuage, typeNuage, new Point2DF(scaling + incrementScaleX, scaling + incrementScaleX), _Ran, forme);
                    // Rain starts at the cloud's position without the wobble offsets.
                    if(isRainy)
                    {
                        float basePositionNuagePluie = 1423.145f * localX + 164.64f * localY;
                        for (int i = 0; i < 1; i++)
                        {
                            basePositionNuagePluie += i * 1523.42f;
                            Point2DF centerPluie = new Point2DF(localX , localY   );

                            pluvies.Add(centerPluie);
                                
                        }
                    }

                    // le nuage de pluie doit etre du  même type que le nuage de pluie en cours (donc si pluie = 0 pas de nuage, sinon nuage sombre + de pluie)
                    int iwe = 0;
                    // Each streak's cloudConstant is shifted by a growing multiple of 1523.42, so
                    // streaks in the list get different animation phases and scatter.
                    float basePositionNuagePluie2 = 1423.145f * baseVarX + 164.64f * localY;
                    foreach (Point2DF CenterPluie in pluvies)
                    {
                        basePositionNuagePluie2 += iwe * 1523.42f;
                        iwe++;
                        // Rain uses the same scale as its cloud, the darkened cloud type, and the
                        // date's opacity factor.
                        DrawSinglePluie(_SurfoLayerGraphics.GenGraphics, CenterPluie, typeNuage, new Point2DF(scaling, scaling), basePositionNuagePluie2, pluieIntensity, forme);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Alternative path: it draws a full-height strip cut from a prepared cloud bitmap chosen
        /// by cover, fading part of the strip in through the alpha channel.
        /// </summary>
        private unsafe void DrawCouldOneDateNouvelAlgo(float pourcentNuagesTotal, float valeurPluie, SuperDate date)
        {

            float positionX = (float)_SurfoLayerGraphics.SurfProjection.ToScreenX(date);
            if (positionX < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left - 100)
                return;
            if (positionX > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right + 100)
                return;
            float localX = (float) _SurfoLayerGraphics.SurfProjection.ToScreenX(date);
            try
            {
                // Cover is bucketed by 12%: 50% gives 4, which selects the file with suffix 40.
                int i = (int)(pourcentNuagesTotal / 12);

                string bitmapPath = @"F:\ALEX\Meteo Surf\NuagesCreator\bin\Debug\clouds_";
                int q = (int)(i * 10);
                using (GenBitmap gbI = GenBitmap.FromFile(bitmapPath + q.ToString() + ".bmp"))
                {
                    int screenWidth = ((int)localX - (int)positionX);
                    int cloudsWidth = (screenWidth * 2);
                    // recYOnly is the on-screen strip at positionX covering the full height;
                    // recOld is the same size at the origin of the temporary bitmap.
                    Rectangle2DF recYOnly = new Rectangle2DF((int)positionX, 0, cloudsWidth, _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height);
                    Rectangle2DF recOld = new Rectangle2DF(0, 0, cloudsWidth, _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height);

                    using (GenBitmap temp = GenBitmap.FromSize(new Size2D(cloudsWidth, _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height),
                        GenPixelFormat.Format32bppArgb))
                    {
                        using (GenGraphics g = GenGraphics.FromImage(temp))
                        {
                            // Copies the strip into a temporary ARGB bitmap so its pixels can be
                            // edited.
                            g.DrawImage(gbI, recOld, recYOnly);
                        }

                        int step;
                        // Bytes come four per pixel in BGRA order, and step is the row length in
                        // bytes used to find each row's start.
                        byte[] imageBytes = temp.GetBytesBGRA(out step);
                        fixed (byte* pixelBase = imageBytes)
                        {
                            for (int y = 0; y < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height; y++)
                            {
                                    byte* pixelPointer = pixelBase + y * step;

                                    for (int x = 0; x < screenWidth/2; x++)
                                    {
                                        // Alpha rises linearly from 0 at the left edge toward 255
                                        // at the half-width column; offset 3 is the alpha byte.
                                        // For example, with a half width of 50, x = 25 gives 127.
                                        byte alpha = (byte)(((float)x) / (((float)screenWidth / 2)) * 255);
                                        pixelPointer[3] = alpha;
                                        pixelPointer += 4;
                                }
                                }
                        }

                        // Writes the edited bytes back; without this the fade would not appear in
                        // the drawn image.
                        temp.SetBytesBGRA(imageBytes, step);
                        _SurfoLayerGraphics.GenGraphics.DrawImage(temp, recYOnly, recOld);
                    }
                }
            }
            catch
            {
            }


        }

        /// <summary>
        /// Dessine un nuage seul
        /// </summary>
        /// <param name="genGraphics"> Où le dessiner </param>
        /// <param name="center"> Où ? </param>
        /// <param name="typeNuage"> De quel type </param>
        /// <param name="scaling"> Echelle ?</param>
        /// <param name="random"> Choix de l'image et du sens </param>
        /// <param name="cloudsOpacityDueToZooming"> Opacité </param>
        public void DrawSingleNuage(GenGraphics genGraphics, Point2DF center, TypeNuage typeNuage, Point2DF scaling, FastRandom random, float cloudsOpacityDueToZooming)
        {
            // The first random draw picks between the two images of each type and the second picks
            // mirroring. A drawn cloud therefore consumes two values, while a type with no image
            // consumes one and returns.
            bool secondPicture = false;
            if (random.NextDouble() > 0.5)
                secondPicture = true;

            // Load correct cloud
            GenImage gi;
            switch (typeNuage)
            {
                case TypeNuage.NuageClair: if (secondPicture)
                        gi = ResourceBitmaps.GetImage("petit_nuage.png");
                    else
                        gi = ResourceBitmaps.GetImage("petit_nuage_2.png");
                    break;
                case TypeNuage.NuageSombre: if (secondPicture)
                        gi = ResourceBitmaps.GetImage("petit_nuage_sombre.png");
                    else
                        gi = ResourceBitmaps.GetImage("petit_nuage_sombre_2.png");
                    break;
                case TypeNuage.NuageNoir: if (secondPicture)
                        gi = ResourceBitmaps.GetImage("petit_nuage_noir.png");
                    else
                        gi = ResourceBitmaps.GetImage("petit_nuage_noir_2.png");
                    break;
                default:
                    gi = null;
                    break;
            }
            // PasDeNuage has no image and is skipped.
            if (gi == null) return;
            float sens = random.NextDouble() > 0.5 ? -1 : 1;

            try
            {
                // Compute size of the cloud
                float x = gi.Size.Width * scaling.X;
                // The rectangle is anchored so that center is the bottom middle of the cloud: a
                // 40×20 image at scale 1 with center (100, 50) gives a rectangle starting at (80,
                // 30).
                float y = gi.Size.Height * scaling.Y;
                float localX = center.X - x / 2;
                float localY = center.Y - y;

                Rectangle2DF r = new Rectangle2DF(localX, localY, x, y);

                // Do not draw it, if not viewed.

                if (center.X + Math.Abs(x / 2) < _SurfoLayerGraphics.SurfProjection.ClientRectangle.Left)
                    return;
                // Skips clouds entirely outside the horizontal client range; the vertical extent
                // is not checked.
                if (center.X - Math.Abs(x / 2) > _SurfoLayerGraphics.SurfProjection.ClientRectangle.Right)
                    return;
                // Save and Restore bracket the translate and mirror so that later drawing uses the
                // unmodified canvas. Restore sits outside the inner try, so it still runs when
                // DrawImage fails.
                genGraphics.Canvas.Save();
                genGraphics.Canvas.Translate(r.X + r.Width / 2, r.Y + r.Height / 2);
                // A scale of -1 on X mirrors the cloud around its centre.
                genGraphics.Canvas.Scale(sens, 1);
                try
                {
                    // Drawn at the image's own size around the translated origin: scaling moves
                    // the centre but does not resize the image. The last argument is the opacity.
                    genGraphics.DrawImage(gi, new Point2DF( - gi.Size.Width / 2f , - gi.Size.Height / 2f), cloudsOpacityDueToZooming);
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
        /// Dessine une seule pluie
        /// </summary>
        /// <param name="genGraphics"></param>
        /// <param name="positionInitial"></param>
        /// <param name="typeNuage"></param>
        /// <param name="scaling"></param>
        public void DrawSinglePluie(GenGraphics genGraphics, Point2DF positionInitial, TypeNuage typeNuage, Point2DF scaling, float cloudConstant, PrecipitationRate pluieIntensity, float cloudsOpacityDueToZooming)
        {
            // Zero rain must not reach here. The exception is caught by DrawCouldOneDate's catch,
            // which ends drawing for that date.
            if (pluieIntensity.MillimeterPerHour == 0f)
            {
                throw new Exception("Inutile : dessiner de la pluie nulle");
            }

            // Free sky below the rain's start point, capped at two thirds of the client height.
            float heightFreeSky = _SurfoLayerGraphics.SurfProjection.ClientRectangle.Bottom - positionInitial.Y;

            float hauteurMaxPluie = _SurfoLayerGraphics.SurfProjection.ClientRectangle.Height / 1.5f;
            if (heightFreeSky > hauteurMaxPluie)
                heightFreeSky = hauteurMaxPluie;

            float inclinaison = 0.1f; // Un peu de vent.
            // The tilt stays between 0.09 and 0.11, varying with position.
            inclinaison += (float)(Math.Cos(positionInitial.Y + positionInitial.X) * 0.01f);

            // Animation phase in [0, 1) with a 2000 ms cycle. C#'s % keeps the dividend's sign, so
            // a negative result is shifted up by 1.
            float nbFPS = (cloudConstant + Environment.TickCount) % 2000 / 2000;
            if (nbFPS < 0)
                nbFPS += 1;
            // Squaring the phase makes the drop accelerate: at phase 0.5 it has fallen a quarter
            // of the free sky, and at 0.9 about 81%.
            float tempsMax = (nbFPS) * (nbFPS);
            float height = tempsMax * heightFreeSky;
            float incrementX = height * inclinaison;


            // Fixed scatter of up to ±20 px on each axis, derived from cloudConstant alone, so it
            // does not change between frames.
            float hazard2 = (float)(Math.Cos(cloudConstant) * 20);
            float hazard3 = (float)(Math.Cos(cloudConstant * 543242.23) * 20);

            Point2DF pointFinale = new Point2DF(positionInitial.X + hazard2 + incrementX,
                                   positionInitial.Y + height + hazard3);


            Point2DF scalling2 = new Point2DF(scaling.X / 2, scaling.Y / 2);

            try
            {

                // Streak length in pixels: 10 plus 15 times the intensity fraction.
                float speedX = (float)(10 + pluieIntensity.Intensity.Percent01 * 15);
                float transparency = 1;
                // on recentre le "departs" des traits de facon à lisser les départs et fins de traits
                float moinsXPourCentrer = 0;
                // In the first and last fifth of the cycle the streak shortens and fades. At phase
                // 0.1 the factor is 0.5, so the length halves and transparency is 0.5 before the
                // general halving.
                if (nbFPS < 0.2)
                {
                    moinsXPourCentrer = nbFPS * 5;
                    speedX = moinsXPourCentrer * speedX;
                    transparency = moinsXPourCentrer;
                }
                else if (nbFPS > 0.8f)
                {
                    moinsXPourCentrer = (1 - nbFPS) * 5;
                    speedX = moinsXPourCentrer * speedX;
                    transparency = moinsXPourCentrer;
                }
                // Every streak is at most half opaque; the zoom opacity then scales it further,
                // and the alpha byte is transparency × 255.
                transparency /= 2;
                Point2DF pointFinale2 = new Point2DF(pointFinale.X + speedX * inclinaison, pointFinale.Y + speedX);
                // Culling uses this layer's client rectangle rather than the projection's.
                if (pointFinale2.X < ClientRectangle.Left)
                    return;

                if (pointFinale.X > ClientRectangle.Right)
                    return;
                transparency *= cloudsOpacityDueToZooming;

                genGraphics.DrawLine(pointFinale, pointFinale2, GenColor.FromArgb((byte)(transparency * 255), GenColor.White), 2, false, false);
            }
            catch
            {
            }
        }

    }
}
