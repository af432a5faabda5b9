using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.BusinessObjects;
using ReefExplorer;
using Xunit;

namespace Obviria.Tests
{
    // B4: swell time-series tools and swell trains, and the SwellPolar they apply.
    public class SwellToolsTests
    {
        static readonly DateTime T0 = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc);

        static SwellItem Item(int hour, float hs, float tp = 12, float dir = 270) =>
            new SwellItem(hs, dir, tp, 0, 0, 0, 0, 0, T0, T0.AddHours(hour), 3);

        static Swell Series(params SwellItem[] items)
        {
            var swell = new Swell(3, Swell.SwellType.Raw, 0);
            swell.AddRange(items);
            return swell;
        }

        /// <summary>
        /// Runs made with a 2 m offshore swell, every 90°: at 10 s the spot gets 0.2/0.4/0.6/1.0 m
        /// from N/E/S/W, at 14 s it gets 2 m from the west only.
        /// </summary>
        internal static SwellPolar Polar()
        {
            var items = new List<SwellPolarItem>();
            float[] at10 = { 0.2f, 0.4f, 0.6f, 1.0f }, at14 = { 0, 0, 0, 2.0f };
            for (int i = 0; i < 4; i++)
            {
                items.Add(new SwellPolarItem { OutsideSwellDirection = Angle.FromDeg(90 * i), OutsideSwellHeight = 2, SwellPeriod = 14, SwellHeightPercentage = at14[i] });
                items.Add(new SwellPolarItem { OutsideSwellDirection = Angle.FromDeg(90 * i), OutsideSwellHeight = 2, SwellPeriod = 10, SwellHeightPercentage = at10[i] });
            }
            return new SwellPolar(5, 3, Obviria.Core.LatLon.Empty, 2, Angle.FromDeg(90), items);
        }

        [Fact]
        public void B4_MergeSmoothAndCutWithThePolar()
        {
            Swell merged = Swell.Merge(Series(Item(0, 1), Item(2, 1), Item(4, 1)), Series(Item(1, 2), Item(2, 2), Item(5, 2)));
            Assert.Equal(new[] { 0, 1, 2, 4, 5 }, merged.Select(i => (i.Date - T0).Hours));
            Assert.Equal(new[] { 1f, 2f, 1f, 1f, 2f }, merged.Select(i => i.Hs));

            // Triangular weights 1-2-1, cut short at the ends; Dir stays the centre item's.
            Swell smooth = Series(Item(0, 0, 10, 10), Item(1, 4, 14, 20), Item(2, 0, 10, 30), Item(3, 0, 10, 40)).Smooth(1);
            Assert.Equal(new[] { 4 / 3f, 2f, 1f, 0f }, smooth.Select(i => i.Hs));
            Assert.Equal(12f, smooth[1].Tp, 4);
            Assert.Equal(20f, smooth[1].Dir);

            // 3-hourly swell with gaps: pieces split at gaps over 6 h, refilled hourly, and the
            // one-item tail is dropped. 12 s lies half-way between the 10 s and 14 s polars.
            Swell swell = Series(Item(0, 2), Item(3, 2), Item(6, 2), Item(24, 2), Item(27, 2), Item(30, 2), Item(60, 2));
            SwellList pieces = swell.CutIntoSeparateSwellsAndFilter(Polar(), TimeSpan.FromHours(6), 3);
            Assert.Equal(2, pieces.Count);
            Assert.Equal(Enumerable.Range(0, 7), pieces[0].Select(i => (i.Date - T0).Hours));
            Assert.Equal(Enumerable.Range(24, 7), pieces[1].Select(i => (int)(i.Date - T0).TotalHours));
            Assert.All(pieces.SelectMany(p => p), i => { Assert.Equal(1.5f, i.Hs, 4); Assert.Equal(0.75f, i.Mc, 4); });
            Assert.Equal(3, pieces[0].DataModelFID);
            Assert.Equal(2f, swell[0].Hs);

            // Without a polar the heights are kept.
            Assert.Equal(2f, swell.CutIntoSeparateSwellsAndFilter(null, TimeSpan.FromHours(6), 3)[1][0].Hs);

            // A day-long gap under the delay is refilled; a gap right after a cut cuts again.
            pieces = Series(Item(0, 2), Item(1, 2), Item(28, 2), Item(29, 2), Item(80, 2), Item(200, 2)).CutIntoSeparateSwellsAndFilter(null, TimeSpan.FromHours(30), 1);
            Assert.Equal(new[] { 30, 1, 1 }, pieces.Select(p => p.Count));

            // Split by model: the first model's piece ends on the second model's first item.
            Swell models = Series(Item(0, 1), Item(1, 1), Item(2, 2));
            models[2].DataModelFID = 4;
            Assert.Equal(new[] { 0, 1, 2 }, models.CutAccordingToType()[0].Select(i => (i.Date - T0).Hours));
        }

        [Fact]
        public void B4_InterpolationInTimeAndSpaceAndExtremums()
        {
            Swell swell = Series(Item(0, 1), Item(3, 4), Item(6, 1), Item(9, 3), Item(12, 2));
            SwellItem at1 = swell.GetInterpolated(T0.AddHours(1));
            Assert.Equal(2f, at1.Hs, 4);
            Assert.Equal(T0.AddHours(1), at1.Date, TimeSpan.FromSeconds(1));
            Assert.Null(swell.GetInterpolated(T0.AddHours(-1)));
            Assert.Null(swell.GetInterpolated(T0.AddHours(12)));
            // Directions blend the short way across north, and a missing sub-swell stays missing.
            Swell north = Series(Item(0, 1, 12, 350), Item(2, 1, 12, 10));
            north[1].Hs1 = Obviria.Core.DataMatrix.NoData;
            SwellItem atNorth = north.GetInterpolated(T0.AddHours(1));
            Assert.Equal(0f, atNorth.Dir % 360, 3);
            Assert.Equal(Obviria.Core.DataMatrix.NoData, atNorth.Hs1);
            Assert.Equal(new[] { 4f, 3f }, swell.GetLocalSwellHeightExtremums(1, Obviria.Core.MinOrMax.Maximum).Select(i => i.Hs));
            Assert.Equal(new[] { 1f, 1f, 2f }, swell.GetLocalSwellHeightExtremums(1, Obviria.Core.MinOrMax.Minimum).Select(i => i.Hs));

            // Spatial mean of two grid points: heights by weight, direction pulled by the longer
            // period, and a sub-swell missing at one point taken from the other.
            SwellItem a = Item(0, 1, 12, 90), b = Item(0, 3, 4, 0);
            a.Hs1 = 0.5f; b.Hs1 = Obviria.Core.DataMatrix.NoData;
            SwellItem mean = SwellItem.Interpolate(new List<(SwellItem, float)> { (a, 1), (b, 1) });
            Assert.Equal(2f, mean.Hs, 4);
            Assert.Equal(8f, mean.Tp, 4);
            Assert.Equal(71.57f, mean.Dir, 2);
            Assert.Equal(0.5f, mean.Hs1, 4);
        }

        static Swell WindSea(Func<int, float> hsW, Func<int, float> tpW)
        {
            var swell = new Swell(3, Swell.SwellType.Filtered, 0);
            for (int h = 0; h < 10; h++)
            {
                SwellItem item = Item(h, 2);
                item.Hs1 = item.Hs2 = item.Hs3 = 9999;               // missing components
                item.HsW = hsW(h); item.TpW = tpW(h); item.DirW = 270;
                swell.Add(item);
            }
            return swell;
        }

        [Fact]
        public void B4_SwellTrainsAreSplitAndStitched()
        {
            // The wind sea is missing at 5h: split there, then the 2 h gap is bridged.
            MultiSwellTrain trains = MultiSwellTrain.AnalyseSwell(WindSea(h => h == 5 ? 9999 : 1, h => 8));
            Assert.Equal(2, trains.Count);
            Assert.Equal(10, trains[0].Count);                      // main swell, whole series
            Assert.Equal(9, trains[1].Count);
            Assert.Equal(-1, trains[1].Index);

            // A period drop from 8 s to 4.2 s starts a new train; the end samples are 47.5 apart
            // (under MAX_DISTANCE 50), so the last 1 h pass stitches it back.
            trains = MultiSwellTrain.AnalyseSwell(WindSea(h => 1, h => h < 5 ? 8 : 4.2f));
            Assert.Equal(2, trains.Count);
            // Dropping to 3 s it stays separate.
            trains = MultiSwellTrain.AnalyseSwell(WindSea(h => 1, h => h < 5 ? 8 : 3));
            Assert.Equal(3, trains.Count);
            Assert.Equal(new[] { 10, 5, 5 }, trains.Select(t => t.Count));
        }
    }
}
