/*
 * Paints a widget header: a white strip holding the first shown date as a title and, below it, a
 * star or flame rating image for that day. The title font shrinks to fit the width, the rating
 * area starts where the title text ends, and the image is sized to fit the star bar height. In
 * legend mode only the white strip is drawn, and any exception is logged.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using GenDrawing;
using Obviria.CoreGeo;

namespace Obviria.WidgetImageFactory
{
    class LayerStars : SurfoLayer
    {
        int _DateBarHeight;
        int _StarBarHeight;
        SwellAndWind _SwellAndWind;
        Evaluateur _Evaluateur;

        public LayerStars( SurfoLayerGraphics surfoCanvas, int dateBarHeight, int starBarHeight, Evaluateur evaluateur, SwellAndWind swellAndWind) : base(surfoCanvas)
        {
            _DateBarHeight = dateBarHeight;
            _StarBarHeight = starBarHeight;
            _SwellAndWind = swellAndWind;
            _Evaluateur = evaluateur;
        }
        public override void Draw()
        {
            try
            {
                var gr = Graphics;

                var date = Projection.FirstDate;

                // The white band spans both bars from the top of the client area.
                var totalBarHeight = _DateBarHeight + _StarBarHeight;

                Rectangle2DF rectBackground = new Rectangle2DF(0, 0, Projection.ClientRectangle.Width, totalBarHeight);
                gr.FillRectangle(rectBackground, GenColor.White);

                if (!IsLegend)
                {
                    string titre;
                        titre = date.Formatte(true, false);

                    var police = CharteGraphique.FontName;
                    float size = CharteGraphique.TextSizeDuJourModeWidget;

                    // The font is sized against a fixed sample string, so every title gets the
                    // same size whatever its own length.
                    Size2DF mesureTitreDuJourAvecAujourdhui = gr.MeasureString("Aujourd'hui 2", CharteGraphique.FontName, size, true);

                    // Shrink when the sample exceeds 90 % of the width: 270 px against 200 × 0.9 =
                    // 180 gives ratio 1.5 and size divided by 1.5.
                    float ratio = ((mesureTitreDuJourAvecAujourdhui.Width) / (rectBackground.Width*0.9f));
                    if (ratio > 1) size /= ratio;

                    Rectangle2DF rectTitle = new Rectangle2DF(0, 0, Projection.ClientRectangle.Width, _DateBarHeight);

                    gr.DrawText(titre, police, size, GenColor.Black, rectTitle, false, GenStringAlignment.Center, GenStringAlignment.Center, true);


                    // With the sample centered in the date bar, yTop is its bottom edge: a 40 px
                    // bar and 20 px text give deltaY 10 and yTop 30; the rating area runs from
                    // there to the bottom of both bars.
                    float deltaY = (rectTitle.Height - mesureTitreDuJourAvecAujourdhui.Height) / 2f;

                    float yTop = (rectTitle.Height) - deltaY;

                    float hTotal = totalBarHeight - yTop;

                    Rectangle2DF rect = new Rectangle2DF(0, yTop, Projection.ClientRectangle.Width, hTotal);

                    if (_SwellAndWind != null && _Evaluateur != null)
                    {
                        int note = _Evaluateur.EvalueJourEtoiles(date, _SwellAndWind, out var _, out var _, out var _);
                        // -1 means the day has no rating, so no image is drawn.
                        if (note != -1)
                        {
                            var resStarStyle = _Evaluateur.Style == Evaluateur.EvaluateurStyle.Flame ? "Flame" : "Stars";
                            string name = $"{note}-{resStarStyle}@2.png";
                            GenBitmap img = ResourceBitmaps.Get(name);

                            if (img != null)
                            {
                                float scale = rect.Height / img.Height;

                                float newSizeW = img.Width * scale;


                                float x = (rect.Width - newSizeW) / 2;

                                Rectangle2DF rectClip = new Rectangle2DF(x, rect.Top, newSizeW, rect.Height);
                                {
                                    // This block sets the final box: 60 % of the client width,
                                    // height by aspect ratio, capped at _StarBarHeight with the
                                    // width scaled to match. Width 200 and a 400×80 image give
                                    // 120×24, then 100×20 under a 20 px bar, at x 50 and centered
                                    // vertically in rect.
                                    float sizeW = Projection.ClientRectangle.Width * 0.6f;
                                    float sizeH = sizeW * img.Height / img.Width;
                                    if (sizeH > _StarBarHeight)
                                    {
                                        sizeW *= _StarBarHeight / sizeH;
                                        sizeH = _StarBarHeight;
                                    }
                                    x = (Projection.ClientRectangle.Width - sizeW) / 2;
                                    float y = rect.Top + (rect.Height - sizeH) / 2;
                                    rectClip = new Rectangle2DF(x, y, sizeW, sizeH);
                                    // Grows the box by 1/40 of the image's pixel size, 10 and 2
                                    // for a 400×80 image.
                                    rectClip.Inflate(img.Width / 40f, img.Height / 40f);
                                }
                                gr.DrawImage(img, rectClip);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
