/*
 * Covers the SWAN set-up and the swell polar. It checks the nested zone grids centred on a spot
 * and the dialog view model's edits to the run parameters. It also checks how the boundary swell
 * is reduced near land and the clockwise order of boundary points. The polar, built from a
 * synthetic 360° analysis, and the analysis key's round trip are tested last.
 */
using System;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using ReefExplorer;
using Xunit;

namespace Obviria.Tests
{
    // B5 SWAN run set-up and B6 the spot's swell polar from a 360° analysis.
    public class SwanTests
    {
        /// <summary>
        /// Degrees of latitude per kilometre: 60 nautical miles of 1852 m each make 111120 m per
        /// degree.
        /// </summary>
        const double OneKmLat = 1000.0 / 111120.0;

        [Fact]
        public void B5_ZonesAreNestedGridsDoublingAroundTheSpot()
        {
            // A 101 × 101 grid centred on the Labenne ocean point.
            var factory = new SwanZoneFactory(LatLon.LabenneOcean, new Size2D(101, 101));
            Assert.Equal(11, factory.Zones.Count);
            for (var level = SwanZoneLevel.Km001; level <= SwanZoneLevel.Km1000; level++)
            {
                BoundingBox bb = factory.CreateSurfZone(level).GridDefinition.BoundingBox;
                // The latitude span is `OneKmLat` shifted left by the level's integer value, so
                // each level doubles the one before.
                Assert.Equal(OneKmLat * (1 << (int)level), bb.SizeLatitude, 9);
                // The longitude span is stretched by 1 / cos(latitude), which keeps each box
                // square in kilometres.
                Assert.Equal(bb.SizeLatitude / Math.Cos(LatLon.LabenneOcean.Latitude * Math.PI / 180), bb.SizeLongitude, 9);
                Assert.Equal(LatLon.LabenneOcean.Latitude, bb.Center.Latitude, 9);
                Assert.Equal(LatLon.LabenneOcean.Longitude, bb.Center.Longitude, 9);
            }

            // The largest zone still inside the box; a box smaller than every zone gives Km001.
            Assert.Equal(SwanZoneLevel.Km008, SwanZoneFactory.CreateFromBB(BoundingBox.FromSinglePositionAndSize(LatLon.LabenneOcean, 0.1), new Size2D(101, 101)).Level);
            // 0.001° is about 111 m, smaller than every zone, and the result falls back to the
            // smallest level.
            Assert.Equal(SwanZoneLevel.Km001, SwanZoneFactory.CreateFromBB(BoundingBox.FromSinglePositionAndSize(LatLon.LabenneOcean, 0.001), new Size2D(101, 101)).Level);
        }

        [Fact]
        public void B5_DialogEditsTheRunParameters()
        {
            var vm = new SwanDialogViewModel();
            Assert.Equal(-1, vm.CoastInfluenceMeter);                                   // no distance set
            Assert.True(vm.ContainsType(DataTypeAlternatives.GlobalWaveHeight.Name));
            Assert.False(vm.ContainsType("nothing"));

            // A swell setter changes one field of the definition; the direction reads back through Degree180.
            vm.InputParameters.SwellDefinition = new SwellDefinition(2, 12, Angle.FromDeg(280), 20, 0);
            // Only the height changes. Period 12, spreading 20 and the last field 0 are kept from
            // the definition set just above.
            vm.SwellHeight = 3;
            vm.SwellDirection = 270;
            Assert.Equal(new SwellDefinition(3, 12, Angle.FromDeg(270), 20, 0), vm.InputParameters.SwellDefinition);
            // 270° maps into the −180..180 range of `Degree180` as −90.
            Assert.Equal(-90, vm.SwellDirection, 3);

            // Each zone flag adds or removes its level in `SwanLevels`. After `Zone004` is
            // cleared, only Km130 is left.
            vm.Zone004 = vm.Zone130 = true;
            vm.Zone004 = false;
            Assert.Equal(new[] { SwanZoneLevel.Km130 }, vm.InputParameters.SwanLevels);

            // 0 clears the increment and the coast distance.
            vm.MultipleRunsEveryDegree = 10;
            vm.CoastInfluenceMeter = 5000;
            vm.MultipleRunsEveryDegree = 0;
            vm.CoastInfluenceMeter = 0;
            Assert.True(vm.InputParameters.SwellDirectionIncrement.IsEmpty);
            Assert.True(vm.InputParameters.CoastInfluence.IsEmpty);
        }

        [Fact]
        public void B5_BoundarySwellIsReducedNearLand()
        {
            var bb = BoundingBox.CapbretonToSaintJean;
            // Five points per side, each starting with an unknown distance (`Distance.Empty`).
            var land = new ConditionsAtBoundary<Distance>(bb, 5, Distance.Empty);
            land.SetValue(Side.Top, 1, Distance.FromKilometer(2.5));
            land.SetValue(Side.Right, 2, Distance.FromMeter(0));
            land.SetValue(Side.Left, 0, Distance.FromKilometer(20));
            var swell = new SwellDefinition(2, 12, Angle.FromDeg(280), 20, 0);

            // With a 10 km reach and an 80 % maximum, height = 2 × (1 − 0.8 × (10 − d) / 10). At d
            // = 2.5 km this gives 2 × 0.4 = 0.8 m, and at d = 0 it gives 0.4 m.
            var box = SwellDefinitionAtBox.CreateFromLandDistanceConditionAtBoundary(land, swell, Distance.FromKilometer(10), Percent.FromPercent01(0.8));

            Assert.Equal(0.8f, box.GetValue(Side.Top, 1).Height, 4);      // 75 % land influence × 80 %
            Assert.Equal(0.4f, box.GetValue(Side.Right, 2).Height, 4);    // on the coast: 80 %
            Assert.Equal(2f, box.GetValue(Side.Left, 0).Height, 4);       // beyond 10 km: none
            Assert.Equal(2f, box.GetValue(Side.Bottom, 3).Height, 4);     // unknown distance: none
            Assert.True(box.IsValid());
            // The 3-argument swell has no spreading (-1), which the SWAN boundary refuses.
            Assert.False(SwellDefinitionAtBox.CreateFromConstantSwellDefinition(bb, new SwellDefinition(2, 12, Angle.FromDeg(280))).IsValid());
        }

        [Fact]
        public void B5_BoundaryPointsRunClockwiseWithoutRepeatingCorners()
        {
            var bb = BoundingBox.CapbretonToSaintJean;
            // Five points per side, all starting at 7.
            var box = new ConditionsAtBoundary<int>(bb, 5, 7);
            var all = box.GetAllValuesFromAllSidesClockwise();
            // 4 sides × 5 points = 20, less the 4 corners each shared by two sides, gives 16.
            Assert.Equal(16, all.Count);
            Assert.Equal(16, all.Select(t => (t.Item1.Latitude, t.Item1.Longitude)).Distinct().Count());

            void AssertAt(Side side, int index, double lat, double lon)
            {
                LatLon p = box.GetPosition(side, index);
                Assert.Equal(lat, p.Latitude, 9);
                Assert.Equal(lon, p.Longitude, 9);
            }
            // Clockwise order: Top runs west to east from the top-left corner, Right starts at the
            // top-right corner, Bottom at the bottom-right, and Left climbs from the bottom.
            AssertAt(Side.Top, 0, bb.TopDegree, bb.LeftDegree);
            AssertAt(Side.Top, 2, bb.TopDegree, bb.LeftDegree + bb.SizeLongitude / 2);
            AssertAt(Side.Right, 0, bb.TopDegree, bb.RightDegree);
            AssertAt(Side.Bottom, 0, bb.BottomDegree, bb.RightDegree);
            // Five points leave four intervals, so Left index 1 lies one quarter of the latitude
            // span above the bottom.
            AssertAt(Side.Left, 1, bb.BottomDegree + bb.SizeLatitude / 4, bb.LeftDegree);

            // Each side owns indices 0 to 3, because its fifth point is the next side's index 0.
            // Index 4 is out of range, and so is −1.
            Assert.Throws<ArgumentOutOfRangeException>(() => box.GetValue(Side.Top, 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => box.SetValue(Side.Left, -1, 0));
        }

        [Fact]
        public void B6_PolarIsComputedFromThe360Analysis()
        {
            // Four runs, so the directions are 90° apart, on a 32 × 32 matrix.
            SwellAnalysis analysis = SwellAnalysis.CreateTestSwellAnalysis(numberOfSwanRuns: 4, matrixSize: 32);
            Assert.Equal(SwanZoneLevel.Km004, analysis.GetMostAccurateLevel(LatLon.LabenneOcean));
            // A point outside every run's grid has no accurate level.
            Assert.Equal(SwanZoneLevel.NotDefined, analysis.GetMostAccurateLevel(new LatLon(10, 10)));
            // Of the four runs, the one at 85° is the only one returned as closest to 100°.
            Assert.Equal(85, analysis.GetClosestSwanRuns(Angle.FromDeg(100)).Single().Swell.Direction.Degree360, 3);

            // The 5 passed here comes back as the polar's `SurfSpotFID`.
            SwellPolar polar = analysis.ComputePolar(LatLon.LabenneOcean, 5, 1, null);

            Assert.Equal(5, polar.SurfSpotFID);
            Assert.Equal(-1, polar.DataModelFID);
            // Every run uses the same 12.1 s period, so the polar holds a single period with one
            // point per run.
            Assert.Equal(new[] { 12.1f }, polar.Periods);
            Assert.Equal(4, polar.GetPointsForPeriod(12.1f).Count);
            // The fake height grid ramps from 10 m (south row) to 1 m (north row); at Labenne
            // (row 8 of 32) the runs read 10 - 9 × 8/31 m for a 1.2 m offshore swell.
            float ratio = (10 - 9 * 8 / 31f) / 1.2f;
            Assert.Equal(2 * ratio, polar.Apply(new SwellDefinition(2, 12.1f, Angle.FromDeg(85))).Height, 3);
            Assert.Equal(ratio, polar.Apply(new SwellDefinition(2, 12.1f, Angle.FromDeg(175))).MagnetCoef, 3);
            // Between two runs (slots every 5°) with no run in the next slot: half of the 85° run.
            Assert.Equal(ratio, polar.Apply(new SwellDefinition(2, 12.1f, Angle.FromDeg(87.5))).Height, 3);

            // A single-direction analysis gives no polar.
            var single = SwellAnalysis.CreateFromParameters("one", DateTime.UtcNow, 3, 5, LatLon.LabenneOcean, Angle.Empty, analysis.SwanRuns, analysis.BottomMatrices);
            Assert.Null(single.ComputePolar(LatLon.LabenneOcean, 5, 1, null));
        }

        [Fact]
        public void B6_AnalysisKeysRoundTrip()
        {
            SwellAnalysisKeys key = SwellAnalysis.CreateTestSwellAnalysis().Key;
            // Four-digit spot FID, a semicolon, then a two-digit model FID.
            Assert.Equal("0005;03", key.MastoKey);
            SwellAnalysisKeys back = SwellAnalysisKeys.CreateFromMastoKey(key.MastoKey);
            Assert.Equal((5L, 3), (back.SpotFID, back.DataModelFID));
            // A key without the model part, or a null key, gives null instead of throwing.
            Assert.Null(SwellAnalysisKeys.CreateFromMastoKey("0005"));
            Assert.Null(SwellAnalysisKeys.CreateFromMastoKey(null));
        }
    }
}
