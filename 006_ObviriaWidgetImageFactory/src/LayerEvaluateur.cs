/*
 * Prints a text breakdown of one day's evaluation: a wind-quality percentage for each part of the
 * day, the total and the final mark. Draw asks the evaluator about the projection's first date and
 * writes one line per returned value.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using GenDrawing;
using Obviria.Core.Data;
using Obviria.CoreGeo;

namespace Obviria.WidgetImageFactory;

class LayerEvaluateur : SurfoLayer
{
    Evaluateur _Evaluateur;
    SwellAndWind _SwellAndWind;
    int _DateBarHeight;
    int _StarBarHeight;
    public LayerEvaluateur(SurfoLayerGraphics surfoCanvas, int dateBarHeight, int starBarHeight, Evaluateur evaluateur, SwellAndWind swellAndWind) : base(surfoCanvas)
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
            // Only the mark and the breakdown are used; the second out value is discarded.
            _Evaluateur.EvalueJourEtoiles(Projection.FirstDate, _SwellAndWind, out var note, out var _, out var joursEval);

            var gr = Graphics;

            // Lines start at y 100 and advance size + 2 = 10 px, with an extra 10 px gap before
            // the total; x stays at 10.
            int y = 100;
            int size = 8;
            // Shares are multiplied by 100 and truncated by the int cast, so 0.876 prints as 87%.
            gr.DrawText($"Night:  {(int)(joursEval.QualiteVentPreviousNight * 100)}%", "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            gr.DrawText($"EarlyMorning:  {(int)(joursEval.QualiteVentEarlyMorning * 100)}%", "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            gr.DrawText($"LateMorning:  {(int)(joursEval.QualiteVentLateMorning * 100)}%", "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            gr.DrawText($"Afternoon:  {(int)(joursEval.QualiteVentAfternoon * 100)}%",      "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            gr.DrawText($"Ego:  {(int)(joursEval.QualiteVentEgo * 100)}%",                 "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            y += 10;
            gr.DrawText($"Total:  {(int)(joursEval.QualiteVent * 100)}%",                  "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
            // The mark prints with two decimals, 3.5 as 3.50.
            gr.DrawText($"Mark:  {note:0.00}",                                             "", size, GenColor.Black, new Point2DF(10, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
            y += size + 2;
        }
        catch (Exception ex)
        {
            // A failure is logged and leaves any lines already drawn in place.
            Logger.Error(ex);
        }
    }
}
