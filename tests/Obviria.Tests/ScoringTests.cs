using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;
using ReefExplorer;
using Xunit;

namespace Obviria.Tests
{
    // B1 surf score (Evaluateur) and B2 wind rating (VentCalculateur), for a spot whose offshore
    // wind blows towards 90° (a west-facing beach).
    public class ScoringTests
    {
        static readonly Angle Offshore = Angle.FromDeg(90);
        internal static readonly SuperDate Day = new SuperDate(2024, 6, 10, 0, 0, SuperTimeZone.Paris);

        /// <summary>One hourly sample per hour of the local day: hsAm until 12h, hsPm after.</summary>
        internal static SwellAndWind Conditions(float hsAm, float hsPm, float windHeading, float windMs, int windFromHour = 0, float tp = 10)
        {
            DateTime midnight = Day.LocalMidnight.UtcDate;
            var swell = new Swell(1, Swell.SwellType.Filtered, 0);
            var wind = new WindFlow();
            for (int h = 0; h < 24; h++)
            {
                DateTime date = midnight.AddHours(h);
                swell.Add(new SwellItem(h < 12 ? hsAm : hsPm, 270, tp, 0, 0, 0, 0, 0, midnight, date, 1));
                if (h >= windFromHour) wind.Add(new WindItem(windHeading, windMs, date));
            }
            return new SwellAndWind(swell, wind);
        }

        [Fact]
        public void B1_DayIsScoredFromSwellAndWindBands()
        {
            var evaluateur = new Evaluateur(Offshore, Evaluateur.EvaluateurStyle.Normal);

            // 1.5 m and a light offshore breeze (quality 0.95): above the 0.85 three-star limit.
            int stars = evaluateur.EvalueJourEtoiles(Day, Conditions(1.5f, 1.5f, 90, 2), out float mark, out float maxSwell, out EvaluateurInfo info);
            Assert.Equal(3, stars);
            Assert.Equal(3.10f, mark, 3);
            Assert.Equal(1.5f, maxSwell, 3);
            Assert.Equal(0.95f, info.QualiteVent, 3);

            // Light side-shore wind at 3 Bft (quality 0.4) gives one star, part way to two.
            stars = evaluateur.EvalueJourEtoiles(Day, Conditions(1.5f, 1.5f, 0, 4), out mark, out _, out _);
            Assert.Equal(1, stars);
            Assert.Equal(1 + 0.2f / 0.3f, mark, 3);

            // Onshore 5 Bft spoils it, and a big-wave rider wants more than 1.5 m.
            Assert.Equal(0, evaluateur.EvalueJourEtoiles(Day, Conditions(1.5f, 1.5f, 270, 10)));
            Assert.Equal(0, new Evaluateur(Offshore, Evaluateur.EvaluateurStyle.BigWaveRider).EvalueJourEtoiles(Day, Conditions(1.5f, 1.5f, 90, 2)));
        }

        [Fact]
        public void B1_MissingDataAndBadInputGiveZeroOrMinusOne()
        {
            var evaluateur = new Evaluateur(Offshore, Evaluateur.EvaluateurStyle.Normal);
            var good = Conditions(1.5f, 1.5f, 90, 2);

            Assert.Equal(0, evaluateur.EvalueJourEtoiles(Day, new SwellAndWind(good.Swell, null)));
            Assert.Equal(0, evaluateur.EvalueJourEtoiles(Day, new SwellAndWind(null, good.Wind)));
            // No swell sample in 8h-18h: no swell data.
            Assert.Equal(-1, evaluateur.EvalueJourEtoiles(Day, new SwellAndWind(new Swell(1, Swell.SwellType.Filtered, 0), good.Wind)));
            // A height above the last table row cannot be interpolated: the error is logged.
            Assert.Equal(-1, evaluateur.EvalueJourEtoiles(Day, Conditions(150, 150, 90, 2)));
            // A band with no wind sample drops out of the weighting: the onshore night is ignored
            // when the wind only starts at 8h, offshore.
            var lateWind = Conditions(1.5f, 1.5f, 90, 2, windFromHour: 8);
            Assert.Equal(3, evaluateur.EvalueJourEtoiles(Day, lateWind, out _, out _, out EvaluateurInfo info));
            Assert.Equal(-1, info.QualiteVentPreviousNight);
        }

        [Fact]
        public void B1_BetterOfMorningAndAfternoonIsKept()
        {
            var evaluateur = new Evaluateur(Offshore, Evaluateur.EvaluateurStyle.Normal);
            // Flat morning (0.3 m gives no star whatever the wind), 1.5 m afternoon.
            Assert.Equal(3, evaluateur.EvalueJourEtoiles(Day, Conditions(0.3f, 1.5f, 90, 2)));
            Assert.Equal(3, evaluateur.EvalueJourEtoiles(Day, Conditions(1.5f, 0.3f, 90, 2)));
            Assert.Equal(0, evaluateur.EvalueJourEtoiles(Day, Conditions(0.3f, 0.3f, 90, 2)));
        }

        [Fact]
        public void B1_TextDescribesTheDayInFrench()
        {
            var evaluateur = new Evaluateur(Offshore, Evaluateur.EvaluateurStyle.Normal);
            string text = evaluateur.Text(Day, Conditions(1.5f, 1.5f, 90, 2));
            Assert.Equal("Bonnes conditions toute la journée!\n\nHoule  de 1m50.\nVent offshore toute la journée.", text);

            // Growing long-period swell, strong onshore wind.
            text = evaluateur.Text(Day, Conditions(1.0f, 2.0f, 270, 10, tp: 14));
            Assert.Equal("Petite Houle bien moisie.\n\nHoule longue  de 1m en forte augmentation.\nVent on-shore soutenu", text);

            Assert.Equal("", evaluateur.Text(Day, new SwellAndWind(null, null)));
        }

        [Fact]
        public void B2_WindIsRatedAgainstTheOffshoreHeading()
        {
            var calc = new VentCalculateur(Offshore);
            WindSpeed light = WindSpeed.FromMeterPerSecond(2), strong = WindSpeed.FromMeterPerSecond(10);

            Assert.Equal(WindOffShore.OffShore, calc.GetWindOffShore(Angle.FromDeg(120)));
            Assert.Equal(WindOffShore.SideShore, calc.GetWindOffShore(Angle.FromDeg(0)));
            Assert.Equal(WindOffShore.OnShore, calc.GetWindOffShore(Angle.FromDeg(250)));

            Assert.Equal(VentCalculateur.WindColor.Yellow, calc.GetWindColor(Angle.FromDeg(90), strong));
            Assert.Equal(VentCalculateur.WindColor.Orange, calc.GetWindColor(Angle.FromDeg(0), WindSpeed.FromMeterPerSecond(4)));
            Assert.Equal(VentCalculateur.WindColor.Red, calc.GetWindColor(Angle.FromDeg(270), strong));
            Assert.Equal(global::GenDrawing.GenColor.FromArgb(255, 252, 27, 43), VentCalculateur.WindColorToWindColor(VentCalculateur.WindColor.Red));

            Assert.Equal(SuperWindOffShore.OffShore, calc.GetWindSuperOffShore(Angle.FromDeg(90), strong));
            Assert.Equal(SuperWindOffShore.SideShoreFaible, calc.GetWindSuperOffShore(Angle.FromDeg(0), light));
            Assert.Equal(SuperWindOffShore.SideShoreFort, calc.GetWindSuperOffShore(Angle.FromDeg(0), strong));
            Assert.Equal(SuperWindOffShore.OnShoreFort, calc.GetWindSuperOffShore(Angle.FromDeg(270), strong));
        }

        [Fact]
        public void B2_QualityStepsWithBeaufortInEachSector()
        {
            var calc = new VentCalculateur(Offshore);
            float[] off = { 0.95f, 0.95f, 0.95f, 0.95f, 1f }, side = { 0.8f, 0.8f, 0.6f, 0.4f, 0.2f }, on = { 0.7f, 0.6f, 0.5f, 0.2f, 0.0f };
            float[] speedForBft = { 0.1f, 1f, 3f, 5f, 8f };
            for (int bft = 0; bft <= 4; bft++)
            {
                var speed = WindSpeed.FromMeterPerSecond(speedForBft[bft]);
                Assert.Equal(bft, speed.Beaufort);
                Assert.Equal(off[bft], calc.GetWindQuality(Angle.FromDeg(90), speed));
                Assert.Equal(side[bft], calc.GetWindQuality(Angle.FromDeg(0), speed));
                Assert.Equal(on[bft], calc.GetWindQuality(Angle.FromDeg(270), speed));
            }
        }
    }
}
