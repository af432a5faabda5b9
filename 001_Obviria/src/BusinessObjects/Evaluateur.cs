/*
 * Scores a surf day and writes a French text forecast for one spot, from its offshore wind heading
 * and a style that picks a wave-size table. EvalueJourEtoiles clips the day's wind into five
 * windows and averages VentCalculateur qualities in each. It merges them with fixed weights, then
 * looks up the morning and afternoon mean swell heights in the table to get two notes and keeps
 * the higher. Text builds sentences from the swell near 10h and 18h and the wind between 7h and
 * 21h, then prefixes a one-line verdict from GetConditions. Both public methods log and swallow
 * exceptions.
 */
using ReefExplorer;
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects
{
    public class Evaluateur
    {
        /// <summary>
        /// Chooses the wave-size table built in the constructor; Flame has no table.
        /// </summary>
        public enum EvaluateurStyle
        {
            Normal,
            BigWaveRider,
            Flame
        }

        /// <summary>
        /// Heading handed to every VentCalculateur this class creates, so all wind qualities and
        /// classes are relative to it.
        /// </summary>
        private Angle _OffshoreWindHeading;
        private readonly EvaluateurStyle _Style;
        public EvaluateurStyle Style { get { return _Style; } }
        /// <summary>
        /// Rows kept in ascending wave-size order; GetBaremePourUneTaille depends on that order to
        /// find the two rows around a size.
        /// </summary>
        private readonly List<Bareme> _Baremes;

        /// <summary>
        /// Fills _Baremes for the chosen style. The first values rise from 0 to 100 for Normal and
        /// from 0 to 20 for BigWaveRider, keeping the list sorted for the lookup. Flame, or any
        /// other value, throws NotImplementedException, so no instance exists for it.
        /// </summary>
        public Evaluateur(Angle offshoreWindHeading, EvaluateurStyle style)
        {
            _OffshoreWindHeading = offshoreWindHeading;
            _Style = style;
            _Baremes = new List<Bareme>();
            switch (style)
            {
                case EvaluateurStyle.Normal:
                    {
                        _Baremes.Add(new Bareme(0.00f, 1.0f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(0.35f, 1.0f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(0.50f, 0.95f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(0.70f, 0.75f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(1.00f, 0.60f, 0.95f, 1.0f));
                        _Baremes.Add(new Bareme(1.20f, 0.40f, 0.70f, 0.90f));
                        _Baremes.Add(new Bareme(1.50f, 0.20f, 0.50f, 0.85f));
                        _Baremes.Add(new Bareme(1.80f, 0.20f, 0.50f, 0.90f));
                        _Baremes.Add(new Bareme(2.10f, 0.40f, 0.70f, 0.95f));
                        _Baremes.Add(new Bareme(3.00f, 1.0f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(100.0f, 1.0f, 1.0f, 1.0f));
                    }
                    break;
                case EvaluateurStyle.BigWaveRider:
                    {
                        _Baremes.Add(new Bareme(0.00f, 1.0f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(2.25f, 1.0f, 1.0f, 1.0f));
                        _Baremes.Add(new Bareme(2.50f, 0.8f, 0.95f, 1));
                        _Baremes.Add(new Bareme(3.00f, 0.5f, 0.85f, 0.9f));
                        _Baremes.Add(new Bareme(4.00f, 0.2f, 0.5f, 0.7f));
                        _Baremes.Add(new Bareme(20.00f, 0.2f, 0.5f, 0.8f));
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Convenience overload that returns only the note and discards mark, peak swell and info.
        /// </summary>
        public int EvalueJourEtoiles(SuperDate leJour, SwellAndWind swellAndWind)
        {
            return EvalueJourEtoiles(leJour, swellAndWind, out var fakeMark, out var fakeMaxSwell, out var fakeInfo);
        }

        /// <summary>
        /// Returns 0 when wind or swell is missing or any of four required wind windows clips to
        /// null. Returns -1 when both mean swell heights are 0, and also when an exception is
        /// logged before a note is set. Otherwise note and mark come from whichever of morning and
        /// afternoon scores higher. maxSwell and info are filled along the way.
        /// </summary>
        public int EvalueJourEtoiles(SuperDate leJour, SwellAndWind swellAndWind, out float mark, out float maxSwell, out EvaluateurInfo info)
        {
            mark = 0;
            maxSwell = 0;
            info = new EvaluateurInfo();
            int note = -1;
            try
            {
                UnfinishedCode.DatesUtcLocal("J'ai décalé tout le monde de 2 heures pour la note, histoire que la limite de 14h soit pas à 16h");
                // Windows are offsets from the UTC instant of the spot's local midnight, so h8 is
                // eight hours after local midnight.
                DateTime jour = leJour.LocalMidnight.UtcDate;
                DateTime h4 = jour + new TimeSpan(4, 0, 0);
                DateTime h8 = jour + new TimeSpan(8, 0, 0);
                DateTime h12 = jour + new TimeSpan(12, 0, 0);
                DateTime h15 = jour + new TimeSpan(15, 0, 0);
                DateTime h18 = jour + new TimeSpan(18, 0, 0);
                DateTime h21 = jour + new TimeSpan(21, 0, 0);


                if (swellAndWind.Wind == null)
                    return 0;
                WindFlow daPreviousNight = swellAndWind.Wind.Clip(h4, h8, true);
                WindFlow da8to11 = swellAndWind.Wind.Clip(h8, h12, true);
                WindFlow da12to14 = swellAndWind.Wind.Clip(h12, h15, true);
                WindFlow da15to18 = swellAndWind.Wind.Clip(h15, h18, true);
                WindFlow da18to21 = swellAndWind.Wind.Clip(h18, h21, true);

                if (daPreviousNight == null || da8to11 == null || da15to18 == null || da18to21 == null)
                    return 0;

                if (swellAndWind.Swell == null)
                    return 0;
                // Morning uses 8 to 12h and afternoon 12 to 18h; each takes the clip's
                // GetSwellHeightMedium value, and the larger becomes maxSwell.
                float maxSwellAM = swellAndWind.Swell.Clip(h8, h12).GetSwellHeightMedium();
                float maxSwellPM = swellAndWind.Swell.Clip(h12, h18).GetSwellHeightMedium();
                maxSwell = Math.Max(maxSwellAM, maxSwellPM);
                if (maxSwell == 0)
                {
                    // Pas de donnée de houle
                    return -1;
                }

                // Each window quality is the mean quality of its wind items, or -1 for an empty
                // window. Empty windows are left out of the weighted mean below.
                float qualiteVentPreviousNight = EvalueWindFlow(daPreviousNight);
                float qualiteVentEarlyMorning = EvalueWindFlow(da8to11);
                float qualiteVentLateMorning = EvalueWindFlow(da12to14);
                float qualiteVentAfternoon = EvalueWindFlow(da15to18);
                float qualiteVentEgo = EvalueWindFlow(da18to21);
                // Weights 4, 7, 3, 2 and 2 favour the windows before 14h. Example: qualities 1, 1,
                // 0.5, 0, 0 give (4+7+1.5)/18 ≈ 0.69. If the 12 to 15h window is empty, the
                // divisor drops to 15 and the mean becomes 11/15 ≈ 0.73.
                float noteTotaleVent = 0;
                float coeffTotalVent = 0;
                if (qualiteVentPreviousNight != -1)
                {
                    coeffTotalVent += 4; //fact off avant la limite du surf 14 heures
                    noteTotaleVent += 4 * qualiteVentPreviousNight;
                }
                if (qualiteVentEarlyMorning != -1)
                {
                    coeffTotalVent += 7; //fact off avant la limite du surf 14 heures
                    noteTotaleVent += 7 * qualiteVentEarlyMorning;
                }
                if (qualiteVentLateMorning != -1)
                {
                    coeffTotalVent += 3;
                    noteTotaleVent += 3 * qualiteVentLateMorning;
                }
                if (qualiteVentAfternoon != -1)
                {
                    coeffTotalVent += 2; //fact off apres 14 heures
                    noteTotaleVent += 2 * qualiteVentAfternoon;
                }
                if (qualiteVentEgo != -1)
                {
                    coeffTotalVent += 2; //fact off apres 14 heures
                    noteTotaleVent += 2 * qualiteVentEgo;
                }
                noteTotaleVent /= coeffTotalVent;
                // info is replaced only here, so the early returns above leave it as a fresh
                // EvaluateurInfo with every value 0.
                info = new EvaluateurInfo
                {
                    QualiteVent = noteTotaleVent,
                    QualiteVentAfternoon = qualiteVentAfternoon,
                    QualiteVentEarlyMorning = qualiteVentEarlyMorning,
                    QualiteVentEgo = qualiteVentEgo,
                    QualiteVentLateMorning = qualiteVentLateMorning,
                    QualiteVentPreviousNight = qualiteVentPreviousNight
                };
                // Note de la houle AM
                int noteAM = GetNote(maxSwellAM, noteTotaleVent, out float markAM);
                // Note de la houle PM
                int notePM = GetNote(maxSwellPM, noteTotaleVent, out float markPM);

                // The strict comparison keeps the afternoon note and mark when both notes are
                // equal.
                if (noteAM > notePM)
                {
                    note = noteAM;
                    mark = markAM;
                }
                else
                {
                    note = notePM;
                    mark = markPM;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; note stays -1 if the failure came before it was set, and
                // the outputs keep whatever was assigned earlier.
                Logger.Error($"{nameof(Evaluateur)}.{nameof(EvalueJourEtoiles)}", ex, nameof(EvalueJourEtoiles));
            }
            return note;
        }

        /// <summary>
        /// Creates a new VentCalculateur per call and converts each item's Force from metres per
        /// second. It averages by adding quality/Count per item, so three items of 0.9, 0.6 and 0.3
        /// give 0.6. An empty flow returns -1, the no-data marker the caller tests for.
        /// </summary>
        private float EvalueWindFlow(WindFlow flow)
        {
            VentCalculateur ventCalc = new VentCalculateur(_OffshoreWindHeading);
            if (flow.Count == 0)
                return -1;
            float result = 0;
            foreach (var wind in flow)
            {
                float windQuality = ventCalc.GetWindQuality(wind.WindHeading, WindSpeed.FromMeterPerSecond(wind.Force));
                result = result + (windQuality / flow.Count);
            }
            return result;
        }

        /// <summary>
        /// Scans for the first row whose TailleVague exceeds the size, then passes that row and the
        /// one before it to Bareme.Interpole. With the Normal table, 1.1 stops at the 1.20 row and
        /// uses rows 1.00 and 1.20. A size of 0 stops at 0.35 and uses rows 0 and 0.35. The size
        /// must be at least 0 and below the last row's TailleVague for both neighbours to exist.
        /// </summary>
        private Bareme GetBaremePourUneTaille(float tailleVague)
        {
            int i = 0;
            for (i = 0; i < _Baremes.Count; i++)
            {
                if (_Baremes[i].TailleVague > tailleVague)
                    break;
            }
            return Bareme.Interpole(tailleVague, _Baremes[i - 1], _Baremes[i]);
        }

        /// <summary>
        /// Resolves the interpolated row for the wave size, then asks that one row for both the
        /// integer note and the float mark at the same wind quality.
        /// </summary>
        private int GetNote(float tailleVague, float qualiteVent, out float mark)
        {
            Bareme bareme = GetBaremePourUneTaille(tailleVague);
            var note = bareme.GetNote(qualiteVent);
            mark = bareme.GetNoteFloat(qualiteVent);
            return note;
        }

        /// <summary>
        /// Returns the GetConditions verdict, a blank line, then a swell sentence and a wind
        /// sentence. It returns an empty string if swell or wind is missing or an exception is
        /// logged. When no swell item is found near 10h or 18h, only the empty verdict and the
        /// blank line remain.
        /// </summary>
        public string Text(SuperDate leJour, SwellAndWind swellAndWind)
        {
            string result = "";
            try
            {
                DateTime jour = leJour.LocalMidnight.UtcDate;
                VentCalculateur ventCalc = new VentCalculateur(_OffshoreWindHeading);

                if (swellAndWind.Swell == null)
                {
                    return "";
                }
                if (swellAndWind.Wind == null)
                {
                    return "";
                }
                DateTime h7 = jour + new TimeSpan(7, 0, 0);
                DateTime h21 = jour + new TimeSpan(21, 0, 0);
                DateTime h10 = jour + new TimeSpan(10, 0, 0);
                DateTime h18 = jour + new TimeSpan(18, 0, 0);
                // Swell is taken with GetNearDate at 10h and 18h with a 3-hour TimeSpan, and wind
                // with FindFromDate at the same hours. These four items feed both the sentences
                // below and GetConditions.
                var swellMatinItem = swellAndWind.Swell.GetNearDate(h10, new TimeSpan(3, 0, 0));
                var swellSoirItem = swellAndWind.Swell.GetNearDate(h18, new TimeSpan(3, 0, 0));
                var windMatinItem = swellAndWind.Wind.FindFromDate(h10);
                var windSoirItem = swellAndWind.Wind.FindFromDate(h18);

                // Both swell items are needed for the trend, while period and height come from the
                // morning item alone.
                if (swellMatinItem != null && swellSoirItem != null)
                {
                    // Period qualifier from the morning Tp: under 7 is short, over 15 very long,
                    // over 12 long, and 7 to 12 inclusive adds nothing.
                    float tp = swellMatinItem.Tp;
                    string prolongattionHoule = "";
                    if (tp < 7)
                    {
                        prolongattionHoule = "courte ";
                    }
                    else if (tp > 15)
                    {
                        prolongattionHoule = "très longue ";
                    }
                    else if (tp > 12)
                    {
                        prolongattionHoule = "longue ";
                    }

                    // Height bands on the morning Hs have exclusive upper limits: 1.2 falls in
                    // [1.15, 1.40) and reads '1m à 1m50'. 11.5 and above takes the final phrase.
                    float hs = swellMatinItem.Hs;
                    if (hs < 0.3)
                    {
                        result = "Houle ridicule";
                    }
                    else if (hs < 0.5)
                    {
                        result = "Petite houle " + prolongattionHoule + " de moins de 50cm";
                    }
                    else if (hs < 0.7)
                    {
                        result = "Petite houle " + prolongattionHoule + " de 50cm";
                    }
                    else if (hs < 0.9)
                    {
                        result = "Houle " + prolongattionHoule + " de 50cm à 1m";
                    }
                    else if (hs < 1.15)
                    {
                        result = "Houle " + prolongattionHoule + " de 1m";
                    }
                    else if (hs < 1.40)
                    {
                        result = "Houle " + prolongattionHoule + " de 1m à 1m50";
                    }
                    else if (hs < 1.6)
                    {
                        result = "Houle " + prolongattionHoule + " de 1m50";
                    }
                    else if (hs < 1.85)
                    {
                        result = "Houle " + prolongattionHoule + " de 1m50/2m";
                    }
                    else if (hs < 2.15)
                    {
                        result = "Houle " + prolongattionHoule + " de 2m";
                    }
                    else if (hs < 2.4)
                    {
                        result = "Houle " + prolongattionHoule + " de 2m à 2m50";
                    }
                    else if (hs < 2.6)
                    {
                        result = "Houle " + prolongattionHoule + " de 2m50";
                    }
                    else if (hs < 2.85)
                    {
                        result = "Houle " + prolongattionHoule + " de 2m50/3m";
                    }
                    else if (hs < 3.25)
                    {
                        result = "Houle " + prolongattionHoule + " de 3m";
                    }
                    else if (hs < 3.75)
                    {
                        result = "Houle " + prolongattionHoule + " de 3m/3m50";
                    }
                    else if (hs < 4.25)
                    {
                        result = "Houle " + prolongattionHoule + " de 4m";
                    }
                    else if (hs < 4.75)
                    {
                        result = "Houle " + prolongattionHoule + " de 4m/4m50";
                    }
                    else if (hs < 5.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 5m";
                    }
                    else if (hs < 6.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 6m";
                    }
                    else if (hs < 7.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 7m";
                    }
                    else if (hs < 8.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 8m";
                    }
                    else if (hs < 9.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 9m";
                    }
                    else if (hs < 10.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 10m";
                    }
                    else if (hs < 11.5)
                    {
                        result = "Houle " + prolongattionHoule + " de 11m";
                    }
                    else
                    {
                        result = "Houle tsuanmyèsque";
                    }
                    // Adding 2 to both heights damps the ratio for small swells. Morning 1.0 and
                    // evening 1.5 give 3.5/3 ≈ 1.17, 'en augmentation', while 0.2 to 0.4 gives
                    // 2.4/2.2 ≈ 1.09 rather than a doubling. Ratios from 0.94 to 1.06 inclusive
                    // add no trend.
                    float houleProg = (2 + swellSoirItem.Hs) / (2 + swellMatinItem.Hs);
                    if (houleProg > 1.2f)
                    {
                        result += " en forte augmentation";
                    }
                    else if (houleProg > 1.06f)
                    {
                        result += " en augmentation";
                    }
                    else if (houleProg < 0.83f)
                    {
                        result += " en forte atténuation";
                    }
                    else if (houleProg < 0.94f)
                    {
                        result += " en atténuation";
                    }
                    result += ".\n";

                    string ventText = "";

                    // Only the 7 to 21h wind is used here; with one item or none, the wind
                    // sentence stays empty.
                    WindFlow awindFlow = swellAndWind.Wind.Clip(h7, h21, true);
                    if (awindFlow.Count > 1)
                    {
                        // Scans for the first later item whose class differs from the first
                        // item's; h7Triggered holds it, or stays null if the class never changes.
                        var first = awindFlow[0];
                        SuperWindOffShore wind1rst = ventCalc.GetWindSuperOffShore(first.WindHeading, WindSpeed.FromMeterPerSecond(first.Force));
                        WindItem h7Triggered = null;
                        for (int i = 1; i < awindFlow.Count; i++)
                        {
                            WindItem awindItem = awindFlow[i];
                            SuperWindOffShore windState = ventCalc.GetWindSuperOffShore(awindItem.WindHeading, WindSpeed.FromMeterPerSecond(awindItem.Force));
                            // Changes that keep the same class, such as a small shift in heading,
                            // do not count.
                            if (windState != wind1rst)
                            {
                                h7Triggered = awindItem;
                                break;
                            }
                        }
                        // An offshore start is described by when the class changes, using that
                        // item's ForecastTime hour: before 10, before 13, before 16, or later.
                        if (wind1rst == SuperWindOffShore.OffShore)
                        {
                            if (h7Triggered == null)
                            {
                                ventText = "Vent offshore toute la journée.";
                            }
                            else
                            {
                                int hour = h7Triggered.ForecastTime.Hour;
                                if (hour < 10)
                                {
                                    ventText = "Vent offshore tôt le matin, tournant rapidement.";
                                }
                                else if (hour < 13)
                                {
                                    ventText = "Vent offshore le matin, tournant en milieu de journée";
                                }
                                else if (hour < 16)
                                {
                                    ventText = "Vent offshore le matin, tournant en début d'après midi";
                                }
                                else
                                {
                                    ventText = "Vent offshore le matin, tournant dans l'après midi";
                                }
                            }
                        }
                        else
                        {
                            // A non-offshore start is described instead by comparing the classes
                            // of the 10h and 18h wind items, not by the scan above.
                            var h10Strong = ventCalc.GetWindSuperOffShore(windMatinItem.WindHeading, WindSpeed.FromMeterPerSecond(windMatinItem.Force));
                            var h18Strong = ventCalc.GetWindSuperOffShore(windSoirItem.WindHeading, WindSpeed.FromMeterPerSecond(windSoirItem.Force));

                            // Equal classes give a short 'Vent <label>' sentence. Different
                            // classes look up a phrase in the nested switch by morning class, then
                            // evening class.
                            if (h10Strong != h18Strong)
                            {
                                switch (h10Strong)
                                {
                                    case SuperWindOffShore.OffShore:
                                        {
                                            switch (h18Strong)
                                            {
                                                case SuperWindOffShore.OffShore:
                                                    ventText = "Vent offshore toute la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFaible:
                                                    ventText = "Vent offshore le matin, tournant side-shore faible dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFort:
                                                    ventText = "Vent offshore le matin, forcissant en tournant on-shore dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFort:
                                                    ventText = "Vent offshore le matin, forcissant en passant side-shore dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFaible:
                                                    ventText = "Vent offshore le matin, faiblissant en s'orientant on-shore faible dans la journée";
                                                    break;
                                            }
                                            break;
                                        }
                                    case SuperWindOffShore.SideShoreFaible:
                                        {
                                            switch (h18Strong)
                                            {
                                                case SuperWindOffShore.OffShore:
                                                    ventText = "Vent side-shore faible le matin, tournant offshore dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFort:
                                                    ventText = "Vent side-shore faible le matin, forcissant en tournant on-shore dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFort:
                                                    ventText = "Vent side-shore faible le matin, forcissant dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFaible:
                                                    ventText = "Vent side-shore faible le matin, faiblissant en s'orientant on-shore dans la journée";
                                                    break;
                                            }
                                            break;
                                        }
                                    case SuperWindOffShore.SideShoreFort:
                                        {
                                            switch (h18Strong)
                                            {
                                                case SuperWindOffShore.OffShore:
                                                    ventText = "Vent side-shore soutenu le matin, tournant offshore dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFaible:
                                                    ventText = "Vent side-shore soutenu le matin, faiblissant dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFort:
                                                    ventText = "Vent side-shore soutenu le matin, tournant on-shore dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFaible:
                                                    ventText = "Vent side-shore soutenu le matin, faiblissant dans la journée";
                                                    break;
                                            }
                                            break;
                                        }
                                    case SuperWindOffShore.OnShoreFaible:
                                        {
                                            switch (h18Strong)
                                            {
                                                case SuperWindOffShore.OffShore:
                                                    ventText = "Vent on-shore faible le matin, passant offshore dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFaible:
                                                    ventText = "Vent on-shore faible le matin, passant side-shore dans la journée";
                                                    break;
                                                case SuperWindOffShore.OnShoreFort:
                                                    ventText = "Vent on-shore faible le matin, forcissant dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFort:
                                                    ventText = "Vent on-shore faible le matin, forcissant en tournant SideShore dans la journée";
                                                    break;
                                            }
                                            break;
                                        }
                                    case SuperWindOffShore.OnShoreFort:
                                        {
                                            switch (h18Strong)
                                            {
                                                case SuperWindOffShore.OffShore:
                                                    ventText = "Vent OnShore soutenu le matin, passant offshore dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFaible:
                                                case SuperWindOffShore.OnShoreFaible:
                                                    ventText = "Vent OnShore soutenu le matin, faiblissant dans la journée";
                                                    break;
                                                case SuperWindOffShore.SideShoreFort:
                                                    ventText = "Vent OnShore soutenu le matin, passant SideShore dans la journée";
                                                    break;
                                            }
                                            break;
                                        }
                                }
                                // Any class pair the switch leaves unset gets a generic sentence
                                // built from the two GlobalizeWind labels.
                                if (ventText.Length == 0)
                                {
                                    ventText = "Vent " + GlobalizeWind(h10Strong) + " passant " + GlobalizeWind(h18Strong) + " dans l'après midi";
                                }

                            }
                            else
                            {
                                ventText = "Vent " + GlobalizeWind(h10Strong);
                            }
                        }
                    }

                    result += ventText;
                }

                // The verdict is computed from the same four items even when the description was
                // skipped, and it is placed first.
                result = GetConditions(ventCalc, windMatinItem, windSoirItem, swellMatinItem, swellSoirItem) + "\n\n" + result;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the whole text becomes empty.
                Logger.Error(nameof(Evaluateur), ex, nameof(Text));
                result = "";
            }
            return result;
        }

        /// <summary>
        /// French label for a wind class; a value not listed gives an empty string.
        /// </summary>
        private string GlobalizeWind(SuperWindOffShore wind)
        {
            string str = "";
            switch (wind)
            {
                case SuperWindOffShore.OffShore:
                    str = "offshore";
                    break;
                case SuperWindOffShore.SideShoreFaible:
                    str = "side-shore faible";
                    break;
                case SuperWindOffShore.SideShoreFort:
                    str = "side-shore soutenu";
                    break;
                case SuperWindOffShore.OnShoreFaible:
                    str = "on-shore faible";
                    break;
                case SuperWindOffShore.OnShoreFort:
                    str = "on-shore soutenu";
                    break;

            }
            return str;
        }

        /// <summary>
        /// The strong classes are the on-shore and side-shore 'Fort' ones. Offshore counts as
        /// neither strong nor weak, so it reaches the clean phrases in GetConditions.
        /// </summary>
        private bool IsVentFort(SuperWindOffShore swo)
        {
            if (swo == SuperWindOffShore.OnShoreFort || swo == SuperWindOffShore.SideShoreFort)
            {
                return true;
            }
            return false;
        }

        private bool IsVentFaible(SuperWindOffShore swo)
        {
            if (swo == SuperWindOffShore.OnShoreFaible || swo == SuperWindOffShore.SideShoreFaible)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a one-line verdict by morning Hs band: above 5, 3, 2, 1.5, 1, 0.6, 0.35, else
        /// flat. Within a band it tests strong morning wind first, then weak morning wind, then
        /// strong evening wind, and otherwise uses the clean phrase. Above 5 only strong morning
        /// wind matters, and above 3 the evening wind is not checked. Example: Hs 1.8 with an
        /// offshore morning and an OnShoreFort evening gives 'Bonnes conditions consistantes le
        /// matin.' Returns empty when either wind item or the morning swell is null.
        /// </summary>
        private string GetConditions(VentCalculateur calculateur, WindItem morningWind, WindItem eveningWind, SwellItem morningSwell, SwellItem unused_eveningSwell)
        {
            string result = "";
            if (morningWind == null)
                return result;

            if (eveningWind == null)
                return result;

            if (morningSwell == null)
                return result;

            SuperWindOffShore windMatin = calculateur.GetWindSuperOffShore(morningWind.WindHeading, WindSpeed.FromMeterPerSecond(morningWind.Force));
            SuperWindOffShore windSoir = calculateur.GetWindSuperOffShore(eveningWind.WindHeading, WindSpeed.FromMeterPerSecond(eveningWind.Force));
            if (morningSwell.Hs > 5)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Conditions énormes et désastreuses.";
                }
                else
                {
                    result = "Surf monstrueux sur les spots de gros.";
                }
            }
            else if (morningSwell.Hs > 3)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Conditions énormes et moisies.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Conditions énormes.";
                }
                else
                {
                    result = "Surf énorme pour les chargeurs.";
                }
            }
            else if (morningSwell.Hs > 2)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Grosse houle en chantier.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Grosses conditions pas très propres.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Gros surf solide avant que le vent ne tourne.";
                }
                else
                {
                    result = "Gros surf solide et lisse.";
                }
            }
            else if (morningSwell.Hs > 1.5)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Houle consistante hachée par le vent.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Houle consistante, surfable pour les plus motivés.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Bonnes conditions consistantes le matin.";
                }
                else
                {
                    result = "Y'a bon!";
                }
            }
            else if (morningSwell.Hs > 1)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Houle moyenne gachée par le vent.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Surfable mais pas très propre.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Bonnes conditions le matin.";
                }
                else
                {
                    result = "Bonnes conditions toute la journée!";
                }
            }
            else if (morningSwell.Hs > 0.6)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Petite Houle bien moisie.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Petit surf un peu agité.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Petit surf ridé.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Petit surf sympa le matin.";
                }
                else
                {
                    result = "Petit surf lisse toute la journée!";
                }
            }
            else if (morningSwell.Hs > 0.35)
            {
                if (IsVentFort(windMatin))
                {
                    result = "Pas de vague.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "micro-surf même pas lisse.";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Micro-surf ridé, longboard only.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Tout petit surf pour longboard, lisse le matin.";
                }
                else
                {
                    result = "Micro-surf lisse toute la journée, sortez les longboards!";
                }
            }
            else
            {
                if (IsVentFort(windMatin))
                {
                    result = "Pas de vague!";
                }
                else if (IsVentFaible(windMatin))
                {
                    result = "Flat et ridé.";
                }
                else if (IsVentFort(windSoir))
                {
                    result = "Complètement flat";
                }
                else
                {
                    result = "Désespérement flat";
                }
            }
            return result;
        }
    }
}
