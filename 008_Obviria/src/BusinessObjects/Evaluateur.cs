/*
 * Rates one day at a surf spot as 0 to 3 stars plus a fractional mark, from swell height and how
 * the wind suits the spot's offshore heading. The constructor takes the filtered mixed swell and
 * the wind of the mixed weather from a SurfSpotData. EvalueJourEtoiles scores four wind windows
 * with EvalueWindFlow, blends them by weight and averages the swell from 10h to 18h. GetNote then
 * interpolates a Bareme row of wind thresholds for that height and compares the wind score against
 * it.
 */
using ReefExplorer;
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.BusinessObjects
{
    public class Evaluateur
    {
        Swell _Swell;
        WindFlow _Wind;
        Angle _OffshoreWindHeading;

        /// <summary>
        /// Throws InvalidOperationException when allData is null; swell and wind are derived once
        /// here and reused by every EvalueJourEtoiles call.
        /// </summary>
        public Evaluateur(SurfSpotData allData,  Angle offshoreWindHeading)
        {
            if (allData == null)
            {
                throw new InvalidOperationException("allData is null in Evaluateur ctor");
            }

            _Swell = allData.MixedSwellFiltered;
            _Wind = allData.MixedWeather.ExtractWind();
  
            _OffshoreWindHeading = offshoreWindHeading;
        }

        /// <summary>
        /// Returns the stars, 0 when the wind, a wind window or the swell is missing, and -1 when
        /// the mean daytime swell is 0 or an exception was logged. mark and maxSwell start at 0 so
        /// early returns leave them defined; maxSwell receives the mean Hs, not the maximum.
        /// </summary>
        public int EvalueJourEtoiles(SuperDate leJour, out float mark, out float maxSwell)
        {
            mark = 0;
            maxSwell = 0;
            int etoiles = -1;
            try
            {
                UnfinishedCode.DatesUtcLocal("J'ai décalé tout le monde de 2 heures pour la note, histoire que la limite de 14h soit pas à 16h");
                DateTime midnight = leJour.LocalMidnight.UtcDate;
                DateTime a7 = midnight + new TimeSpan(7, 0, 0);
                
                DateTime a10 = midnight + new TimeSpan(10, 0, 0);
                
                DateTime a12 = midnight + new TimeSpan(12, 0, 0);
                
                DateTime a18 = midnight + new TimeSpan(18, 0, 0);
                
                DateTime a21 = midnight + new TimeSpan(21, 0, 0);

                if (_Wind == null)
                {
                    return 0;
                }

                // Windows run midnight to 7h, 7h to 12h, 12h to 18h and 18h to 21h, counted from
                // the local midnight taken in UTC; wind after 21h is not scored.
                WindFlow windMatinBeforeSunrise = _Wind.Clip(midnight, a7, true);
                WindFlow windApresSunrise = _Wind.Clip(a7, a12, true);
                WindFlow windApreMidi = _Wind.Clip(a12, a18, true);
                WindFlow windDinerSunset = _Wind.Clip(a18, a21, true);

                if (windMatinBeforeSunrise == null ||
                    windApresSunrise == null ||
                    windApreMidi == null ||
                    windDinerSunset == null)
                {
                    return 0;
                }

                if(_Swell == null)
                {
                    return 0;
                }
                
                 Swell swellJournée = _Swell.Clip(a10, a18);
                maxSwell = swellJournée.GetSwellHeightMedium();
                if (maxSwell == 0)
                {
                    return -1;
                }

                // EvalueWindFlow gives -1 for an empty window, and the checks below leave such
                // windows out of both the sum and the weights.
                float qualiteVentWindApresSunrise = EvalueWindFlow(windApresSunrise);
                float qualiteVentWindApreMidi = EvalueWindFlow(windApreMidi);
                float qualiteVentWindApresMatinBeforeSunrise = EvalueWindFlow(windMatinBeforeSunrise);
                float qualiteVentWindApresDinerSunset = EvalueWindFlow(windDinerSunset);

                float sommePoids = 0;
                float qualiteVentPonderee = 0;

                
                // Weights 7, 3, 2, 2 favour 7h to 12h. Example: 0.8 there, 0.5 before 7h, -1 in
                // the afternoon (skipped) and 0.6 in the evening give (5.6 + 1.5 + 1.2) / 12 =
                // 0.69.
                if (qualiteVentWindApresSunrise != -1)
                {
                    sommePoids += 7;
                    qualiteVentPonderee += 7*qualiteVentWindApresSunrise;
                }
                if (qualiteVentWindApresMatinBeforeSunrise != -1)
                {
                    sommePoids += 3;
                    qualiteVentPonderee += 3*qualiteVentWindApresMatinBeforeSunrise;
                }
                if (qualiteVentWindApreMidi != -1)
                {
                    sommePoids += 2;
                    qualiteVentPonderee += 2*qualiteVentWindApreMidi;
                }
                if (qualiteVentWindApresDinerSunset != -1)
                {
                    sommePoids += 2;
                    qualiteVentPonderee += 2*qualiteVentWindApresDinerSunset;
                }
                qualiteVentPonderee /= sommePoids;

                
 
                etoiles = GetNote(maxSwell, qualiteVentPonderee, out mark);
            }
            catch (Exception ex)
            {
                // etoiles is still -1 here because only the last statement of the try block
                // assigns it; maxSwell may already hold the mean swell.
                Logger.Error("Evaluateur.EvalueJourEtoiles", ex);
            }
            return etoiles;
        }

        /// <summary>
        /// Mean quality of the window's items, each scored by a new VentCalculateur against the
        /// offshore heading with Force read as metres per second; dividing each term by Count
        /// equals summing then dividing.
        /// </summary>
        private float EvalueWindFlow(WindFlow flow)
        {
            VentCalculateur ventCalculateur = new VentCalculateur(_OffshoreWindHeading);
            if (flow.Count == 0)
            {
                return -1;
            }
            float somme = 0;
            foreach (WindItem item in flow)
            {
                float qualite = ventCalculateur.GetWindQuality(item.WindHeading, CoreUnits.WindSpeed.FromMeterPerSecond(item.Force));
                somme += qualite / flow.Count;
            }
            return somme;
        }

        /// <summary>
        /// Rows must stay in ascending TailleVague order: the loop stops at the first row higher
        /// than the height and interpolates with the row before it. Example: 1.2 m lies between the
        /// 1 and 1.5 rows, range 0.4, giving thresholds 0.44, 0.71 and 0.93. A negative height
        /// leaves k at 0 and 100 or more leaves k at Count; either index throws.
        /// </summary>
        private static Bareme GetBaremePourUneTaille(float tailleVague)
        {

            List<Bareme> baremes = new List<Bareme>();

            baremes.Add(new Bareme(0, 1f, 1, 1f));//0

            

            baremes.Add(new Bareme(0.5f, 0.9f, 1f, 1f));//0.5
            baremes.Add(new Bareme(0.7f, 0.75f, 0.9f, 1f));//0.7            
            baremes.Add(new Bareme(1, 0.6f, 0.85f, 0.98f));//1
            baremes.Add(new Bareme(1.5f, 0.2f, 0.5f, 0.85f));//1.5

            baremes.Add(new Bareme(2, 0.2f, 0.5f, 0.9f));//2

            baremes.Add(new Bareme(2.5f, 0.4f, 0.7f, 0.95f)); //2.5

            baremes.Add(new Bareme(5, 1, 1, 1f));//5
            baremes.Add(new Bareme(100, 1, 1, 1));//Max

            // k ==> trouve l'intervalle
            int k = 0;
            for (k = 0; k < baremes.Count; k++)
            {
                if (baremes[k].TailleVague > tailleVague)
                {
                    break;
                }
            }
            return Bareme.Interpole(tailleVague, baremes[k - 1], baremes[k]);


        }

        /// <summary>
        /// Wind quality is scaled by 1.106 and capped at 1. Continuing with 1.2 m and 0.69: 0.765
        /// beats 0.71 but not 0.93, so 2 stars, and mark = 2 + 0.055 / 0.22 ≈ 2.25.
        /// </summary>
        private static int GetNote(float tailleVague, float qualiteVent, out float mark)
        {

            Bareme bareme = GetBaremePourUneTaille(tailleVague);
            float coef = 1.106f;
            float qualiteVentFinal = qualiteVent * coef;
            if(qualiteVentFinal > 1)
            {
                qualiteVentFinal = 1;
            }
            int etoiles = bareme.GetNote(qualiteVentFinal);
            mark = bareme.GetNoteFloat(qualiteVentFinal);
            return etoiles;
        }

    }

    /// <summary>
    /// One scale row: a wave height and the wind qualities to strictly exceed for one, two and
    /// three stars. Where all three are 1, as from 5 m up, the cap at 1 in GetNote makes any star
    /// impossible.
    /// </summary>
    internal struct Bareme
    {
        internal float TailleVague;
        internal float UneEtoile;
        internal float DeuxEtoiles;
        internal float TroisEtoiles;

        public Bareme(float tailleVague, float uneEtoile, float deuxEtoiles, float troisEtoiles)
        {
            TailleVague = tailleVague;
            UneEtoile = uneEtoile;
            DeuxEtoiles = deuxEtoiles;
            TroisEtoiles = troisEtoiles;
        }
        /// <summary>
        /// range is 0 at bareme1's height and 1 at bareme2's, so the two heights must differ.
        /// </summary>
        public static Bareme Interpole(float tailleVague, Bareme bareme1, Bareme bareme2)
        {
            float range = ((tailleVague - bareme1.TailleVague) / (bareme2.TailleVague - bareme1.TailleVague));
            float inverseRange = 1 - range;
            return new Bareme(tailleVague,
                bareme1.UneEtoile * inverseRange + bareme2.UneEtoile * range,
                bareme1.DeuxEtoiles * inverseRange + bareme2.DeuxEtoiles * range,
                bareme1.TroisEtoiles * inverseRange + bareme2.TroisEtoiles * range);
        }

        public int GetNote(float qualiteVent)
        {

            if (qualiteVent > TroisEtoiles)
            {
                return 3;
            }
            else if (qualiteVent > DeuxEtoiles)
            {
                return 2;
            }
            else if (qualiteVent > UneEtoile)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Inside a band the mark is the linear position between its thresholds; above TroisEtoiles
        /// it is 3 plus the excess; below UneEtoile it is qualiteVent / UneEtoile.
        /// </summary>
        public float GetNoteFloat(float qualiteVent)
        {
            float demi = 0;
            if (qualiteVent > TroisEtoiles)
            {
                demi = 3 + (qualiteVent - TroisEtoiles);
            }
            else if (qualiteVent > DeuxEtoiles)
            {
                float rangeToThree = (qualiteVent - DeuxEtoiles) / (TroisEtoiles - DeuxEtoiles);
                demi = 2 + rangeToThree;
            }
            else if (qualiteVent > UneEtoile)
            {
                float rangeToTwo = (qualiteVent - UneEtoile) / (DeuxEtoiles - UneEtoile);
                demi = 1 + rangeToTwo;
            }
            else
            {
                float rangeToOne = qualiteVent/UneEtoile;
                demi = 0 + rangeToOne;
            }
            return demi;
        }
    }
}
