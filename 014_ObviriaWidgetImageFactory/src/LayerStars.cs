/*
 * Paints the white header of the widget: the first date's label in the date bar and, when spot
 * data is present, a 0–3 star image for that day below it. Legends get only the white band. The
 * font size comes from CharteGraphique and shrinks when a sample label would be wider than 90% of
 * the client width. Errors are logged rather than rethrown.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.GenDrawing;
using Obviria.Core;
using static Obviria.Core.Data.Logger;

namespace Obviria.WidgetImageFactory
{
    internal class LayerStars : SurfoLayer
    {
        int _DateBarHeight;
        int _StarBarHeight;

        SurfSpotData _SurfSpotData;
        public LayerStars( SurfoLayerGraphics surfoCanvas, int dateBarHeight, int starBarHeight, SurfSpotData surfSpotData)
            : base(surfoCanvas)
        {
            _DateBarHeight = dateBarHeight;
            _StarBarHeight = starBarHeight;
            _SurfSpotData = surfSpotData;
        }

        public override void Draw()
        {
            try
            {
                GenGraphics gg = Graphics;
                // The white band covers both bars from the top, so anything drawn earlier in that
                // area is hidden.
                int height = _DateBarHeight + _StarBarHeight;
                Rectangle2DF ReDal = new Rectangle2DF(0, 0, Projection.ClientRectangle.Width, height);
                gg.FillRectangle(ReDal, GenColor.White);

                if (!IsLegend)
                {
                    // Date du jour

                    // Draw date on top(head !).
                    string date = Projection.FirstDate.Formatte(true);
                    string font = CharteGraphique.FontName;
                    float size = CharteGraphique.TextSizeDuJourModeWidget;
                    Size2DF sr = gg.MeasureString("Aujourd'hui 2", CharteGraphique.FontName,
                              size, true);
                    // The fit is judged on a fixed sample label, not on the date text itself. A
                    // 180 px sample in a 100 px wide client gives factor 2, cutting size 11 to
                    // 5.5.
                    float factor = sr.Width / (ReDal.Width * 0.9f);
                    if (factor > 1)
                        size /= factor;

                    Rectangle2DF bandeau = new Rectangle2DF(0, 0, Projection.ClientRectangle.Width, _DateBarHeight);
                    gg.DrawText(date, font, size, GenColor.Black, bandeau);

                    // The star area begins where the centred sample text would end inside the date
                    // bar, so it overlaps the bar's lower margin.
                    float offset = (bandeau.Height - sr.Height) / 2;
                    float yPosBandeauBleuBas = bandeau.Height - offset;

                    // Here is the code for paint the stars rating.
                    float remainingHeight = height - yPosBandeauBleuBas;
                    Rectangle2DF imageBounds = new Rectangle2DF(0, yPosBandeauBleuBas, Projection.ClientRectangle.Width, remainingHeight);

                    if (_SurfSpotData != null)
                    {
                        Evaluateur spotConditions = new Evaluateur(_SurfSpotData, _SurfSpotData.SurfSpot.OffshoreWindHeading);
                        float maxPercentConsensusMore12th, averageMorning;
                        // Only the star count picks the image; counts outside 1–3 show the
                        // zero-star image.
                        int nbStars = spotConditions.EvalueJourEtoiles(Projection.FirstDate, out maxPercentConsensusMore12th, out averageMorning);
                        string starsImageName;
                        switch (nbStars)
                        {
                            case 1: starsImageName = "1-Stars@2.png"; break;
                            case 2: starsImageName = "2-Stars@2.png"; break;
                            case 3: starsImageName = "3-Stars@2.png"; break;
                            case 0:
                            default: starsImageName = "0-Stars@2.png"; break;
                        }

                        GenBitmap imgStars = ResourceBitmaps.Get(starsImageName);
                        float ratio = imageBounds.Height / imgStars.Height;
                        float wd = imgStars.Width * ratio;
                        float halfRemainingWidth = (imageBounds.Width - wd) / 2;
                        Rectangle2DF plottingBounds = new Rectangle2DF(halfRemainingWidth, imageBounds.Top, wd, imageBounds.Height);



                        // From here ratio holds a width: 60% of the client width, with the height
                        // taken from the image's aspect ratio. If that height exceeds the star
                        // bar, both shrink to fit. For example, a width of 200 and a 400×100 image
                        // give 120×30; with a 20 px bar this becomes 80×20.
                        ratio = Projection.ClientRectangle.Width * 0.6f;
                        float height2 = ratio * imgStars.Height / imgStars.Width;
                        if (height2 > _StarBarHeight)
                        {
                            ratio *= _StarBarHeight / height2;
                            height2 = _StarBarHeight;
                        }
                        halfRemainingWidth = (Projection.ClientRectangle.Width - ratio) / 2;
                        // The image is centred horizontally in the client and vertically in the
                        // star area.
                        float halfRemainingY = imageBounds.Top + (imageBounds.Height - height2) / 2;

                        plottingBounds = new Rectangle2DF(halfRemainingWidth, halfRemainingY, ratio, height2);
                        // Grows the box by 1/40 of the image's pixel size on each side, e.g. 10 px
                        // for a 400 px wide image, regardless of the drawn size.
                        plottingBounds.Inflate(imgStars.Width / 40f, imgStars.Height / 40f);
                        gg.DrawImage(imgStars, plottingBounds);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged through the static Logger.Error.
                Error(e);
            }
        }
    }
}
