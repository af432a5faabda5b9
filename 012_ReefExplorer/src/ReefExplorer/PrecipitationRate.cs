using System;
using System.Diagnostics;
using Obviria.Core;

namespace ReefExplorer
{
    /// <summary>
    /// 1 kg of water over 1 m² is 1 mm deep, so kg/m²/s × 3600 gives mm/h.
    /// </summary>
    [DebuggerDisplay("{FormatteForHuman()}")]
    public struct PrecipitationRate
    {
        public float ValueKgPerM2PerS;

        private PrecipitationRate(float valueKgPerM2PerS)
        {
            this.ValueKgPerM2PerS = valueKgPerM2PerS;
        }

        public static PrecipitationRate FromKgPerM2PerS(float valueKgPerM2PerS)
        {
            return new PrecipitationRate(valueKgPerM2PerS);
        }

        public enum Kinds
        {
            None = 0, //            0 mm/h - 0.1 mm/h
            Light,    //        0.1 mm/h - 2.5 mm/h
            Moderate, //        2.5 mm/h - 7.6 mm/h
            Heavy,    //        7.6 mm/h - 15 mm/h
            Intense,  //         15 mm/h - 30 mm/h
            Torrential//           > 30 mm/h
        }

        public Kinds Kind
        {
            get
            {
                /* Précipitations intenses sur le court terme (fiches)
                 * fiche 11 : Précipitations intenses sur le court terme
                * fiche 12 : Pluies intenses à l’échelle d’une journée
                * https://meteofrance.com/sites/default/files/2023-07/livret_aux_elus_-_fiches_4_a_12.pdf
                * 
                * http://www.meteofrance.fr/files/live/sites/meteofr/files/imagesContenu/5.2.3_liste_niv_vigilance-pluie-inondation.png
                * Des pluies faibles à modérées	Pluies courantes et généralisées pouvant provoquer un cumul significatif sur 1 heure de 2,5 à 7,6 mm.
                * Des pluies fortes	Pluies importantes provoquant des intensités théoriques d’averses localement violentes (7,6 à 15 mm/h).
                * Des pluies très fortes à forte intensité	Pluies géographiquement diffuses et à très forte intensité pour des cumuls locaux en 1 à 3 heures supérieurs à 15 mm (soit des valeurs très exceptionnelles en 1 heure supérieures à 30 mm voire supérieures à 50 mm sur certaines zones et certains massifs).
                * 
                * For accuracy:
                * from 0         to 0.099999   --> nothing
                * from 0.1 mm/h  to 2.499999   --> light rain
                * from 2.5 mm/h  to 7.599999   --> moderate rain
                * from 7.6 mm/h  to 14.999999  --> heavy rain
                * from 15 mm/h   to 29.999999  --> intense rain
                * from 30 mm/h                --> torrential rain
                */
                Kinds kind;
                var precipitationMmH = MillimeterPerHour;
                // Each lower bound is inclusive: exactly 2.5 mm/h is Moderate, and exactly 30 is
                // Torrential.
                if (precipitationMmH < 0.1) // moins de 0,1mm/h en moyenne sur l'heure = pas de pluie
                    kind = Kinds.None;
                else if (precipitationMmH < 2.5)
                    kind = Kinds.Light;
                else if (precipitationMmH < 7.6)
                    kind = Kinds.Moderate;
                else if (precipitationMmH < 15)
                    kind = Kinds.Heavy;
                else if (precipitationMmH < 30)
                    kind = Kinds.Intense;
                else
                    kind = Kinds.Torrential;

                return kind;
            }
        }

        /// <summary>
        /// Maps 0.1 to 30.1 mm/h linearly onto 0 to 1, clamped at both ends. For example, 15.1 mm/h
        /// gives 0.5.
        /// </summary>
        public Percent Intensity
        {
            get
            {
                // 30 étant quasi la valeur max
                float valueEntre01 = (this.MillimeterPerHour - 0.1f) / 30; 
                if (valueEntre01 < 0) valueEntre01 = 0;
                if (valueEntre01 > 1) valueEntre01 = 1;
                return Percent.FromPercent01(valueEntre01);
            }
        }

        public float MillimeterPerDay
        {
            get
            {
                // 0.0001 kg/m²/s gives 8.64 mm per day, or 0.36 mm/h.
                return (ValueKgPerM2PerS * 86400); // 24 h * 60 m/h  * 60 s/m)
            }
        }

        public float MillimeterPerHour {
            get
            {
                return ValueKgPerM2PerS * 3600; // 60 m/h * 60 s/m
            }
        }

        public string FormatteForHuman() {
            // The no-data marker is tested before zero, so it prints "-" rather than a number. The
            // decimal mark follows the current culture.
            if (DataMatrix.IsNoData(this.ValueKgPerM2PerS))
                return "-";
            if (this.ValueKgPerM2PerS == 0)
                return "0"; // pas de pluie
            return String.Format("{0:0.00}mm/hour", this.MillimeterPerHour);
        }
    }
}
