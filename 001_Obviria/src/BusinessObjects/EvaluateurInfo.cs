/*
 * Holds the five window wind qualities from Evaluateur.EvalueJourEtoiles and their weighted mean;
 * a window without wind items holds -1.
 */
namespace Obviria.BusinessObjects
{
    public class EvaluateurInfo
    {
        public float QualiteVentPreviousNight { get; set; }
        public float QualiteVentEarlyMorning { get; set; }
        public float QualiteVentLateMorning { get; set; }
        public float QualiteVentAfternoon { get; set; }
        public float QualiteVentEgo { get; set; }
        public float QualiteVent { get; set; }
    }
}
