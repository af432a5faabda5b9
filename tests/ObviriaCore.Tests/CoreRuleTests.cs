/*
 * Checks the edge and failure paths of Core utilities. These are DataMatrix serialization and
 * blobs, time zone lookup, tiles and grids across the antimeridian, command line parsing and
 * Track3000's motion estimate. Each test builds its input inline and asserts the null, the
 * exception or the wrapped value expected for bad or unusual input. CoreJobTests.Ramp supplies the
 * sample matrix.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.SwellTracking;
using Xunit;

namespace ObviriaCore.Tests
{
    /// <summary>
    /// The rules, branches and error paths the Core jobs rest on.
    /// </summary>
    public class CoreRuleTests
    {
        [Fact]
        public void BrokenStreamsAndBlobsGiveNullOrThrow()
        {
            // A 4 x 3 sample matrix from the shared Ramp helper.
            var m = CoreJobTests.Ramp(4, 3);
            // Serialized into a MemoryStream, hence the cast, to get bytes that can be cut short.
            byte[] saved = ((MemoryStream)DataMatrixSerializer.CreateStream(m, new MatrixCompressorSimpleFloat())).ToArray();
            Assert.NotNull(DataMatrixSerializer.Load(saved, null));
            // Cutting 20 bytes off the end, keeping only the first 40, or giving a header with no
            // data must all make Load return null rather than throw.
            Assert.Null(DataMatrixSerializer.Load(saved.Take(saved.Length - 20).ToArray(), null));
            Assert.Null(DataMatrixSerializer.Load(saved.Take(40).ToArray(), null));
            Assert.Null(DataMatrixSerializer.Load(Encoding.ASCII.GetBytes("[Version] 1\n[GridSize] 4\n[End]\n\0"), null));
            // An unknown compressor name throws a plain Exception.
            Assert.Throws<Exception>(() => DataMatrixSerializer.CompressorFactory("Zip", 1));

            byte[] blob = m.ToBlob(0);
            // ToBlob(2) is expected to return null for this matrix, while index 0 gives a blob.
            Assert.Null(m.ToBlob(2));
            Assert.Null(DataMatrix.CreateFromBlob(m.Projection, blob.Take(blob.Length - 4).ToArray(), m.Date, m.Type));
            // A blob cut 4 bytes short, or one whose first four bytes are overwritten with -7,
            // makes CreateFromBlob return null.
            BitConverter.GetBytes(-7).CopyTo(blob, 0);
            Assert.Null(DataMatrix.CreateFromBlob(m.Projection, blob, m.Date, m.Type));
        }

        [Fact]
        public void TimeZoneNamesAndFallbacks()
        {
            // The lookup is case-sensitive: "UTC" matches, "utc" does not; unknown names and null
            // give null.
            Assert.Same(TimeZoneInfo.Utc.Id, IanaAndTimeZones.Get("UTC").Id);
            Assert.Null(IanaAndTimeZones.Get("utc"));
            Assert.Null(IanaAndTimeZones.Get("Nowhere/Atlantis"));
            Assert.Null(IanaAndTimeZones.Get(null));
            // An unknown first name falls back to the second as Id; if neither is known, the
            // constructor throws.
            Assert.Equal("Pacific Standard Time", new SuperTimeZone("Atlantis", "Pacific Standard Time").Id);
            Assert.Throws<Exception>(() => new SuperTimeZone("Atlantis", "Mu"));

            SuperDate now = SuperDate.Now(SuperTimeZone.Paris);
            // Now must be within a minute of the system UTC clock and keep the time zone it was
            // created with.
            Assert.True(Math.Abs((now.UtcDate - DateTime.UtcNow).TotalMinutes) < 1);
            Assert.Equal(SuperTimeZone.Paris, now.TimeZone);
        }

        [Fact]
        public void WorldGridsAndTilesWrapAtTheAntimeridian()
        {
            var bb = BoundingBox.CreateFromPositionsAndCheck(new LatLon(10, 170), new LatLon(-10, -170));
            // A box from 170 E to 170 W is kept with its east edge at 190, past 180, so it stays
            // one contiguous span.
            Assert.Equal(190, bb.BottomRight.Longitude);
            var keys = VirtualEarthTileKey.GetTileKeysFromBoundingBox(bb, 2).Select(k => (k.TileX, k.TileY));
            // At level 2 (4 x 4 tiles, 90 degrees of longitude each) the box covers column 3 and
            // then column 0 again, in rows 1 and 2, listed row by row.
            Assert.Equal(new[] { (3, 1), (0, 1), (3, 2), (0, 2) }, keys);

            // 360 columns of 1°: a clip past column 359 reads columns 0.. again with Clip2 only.
            var world = DataMatrix.CreateFakeGfsLikeMatrix(1);
            Assert.True(world.IsFullWorldInLongitude);
            // Columns 350 to 369 of row 5: clip column 13 is world column 363, which wraps to
            // column 3.
            var rect = new Rectangle2D(350, 5, 20, 1);
            Assert.Equal(world.GetValue(3, 5), world.Clip2(rect).GetValue(13, 0));
            // Clip does not wrap, so the same cell is NoData there.
            Assert.Equal(DataMatrix.NoData, world.Clip(rect).GetValue(13, 0));
            // A longitude past 180 still maps to a column inside the 360.
            Assert.Equal(new Point2D(10, 5), world.PosToPointChecked(new LatLon(75, 190)));
        }

        [Fact]
        public void CommandLineEdgeCases()
        {
            // "A=2" repeats "a" up to case and is dropped, leaving 4 entries; only the first '='
            // splits, and values come back uppercased, so "path=x=y" reads as "X=Y".
            var cl = new CommandLineHandler(new[] { "a=1", "A=2", "path=x=y", "list=1.5,2", "n=ten" });
            Assert.Equal("1", cl.GetValue("a"));
            Assert.Equal("X=Y", cl.GetValue("PATH"));
            // 1.5 is not an int, so the whole list gives null; "ten" makes GetAsInt return false.
            Assert.Null(cl.GetAsInts("list"));
            Assert.False(cl.GetAsInt("n", out int n));
            Assert.Equal(4, cl.Count);
        }

        [Fact]
        public void Track3000SpreadsMovesOverMissedSteps()
        {
            var date = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The track starts at the origin; each null point is a step with no detection.
            var track = new Track3000(new SwellEye(new Point2DF(0, 0), 4, Rectangle2DF.Empty, 0, date));
            track.AddPoint(null);
            track.AddPoint(new SwellEye(new Point2DF(4, 2), 4, Rectangle2DF.Empty, 0, date.AddHours(6)));
            // (4, 2) was reached in two steps, one missed, so the move is (2, 1) per step, giving
            // (6, 3) next; after another missed step the estimate is two steps ahead, (8, 4).
            Assert.Equal(new Point2DF(6, 3), track.EstimateNextPosition());
            track.AddPoint(null);
            Assert.Equal(new Point2DF(8, 4), track.EstimateNextPosition());
            Assert.Equal(-7, track.ProbabilityLevel);
            // Only the two real eyes count as valid points; the nulls do not.
            Assert.Equal(2, track.NumberOfValidPoints);
            // 5 is the distance from (-3, -4) to the starting point (0, 0); from the last valid
            // point (4, 2) it would be about 9.2.
            Assert.Equal(5f, track.Distance(new Point2DF(-3, -4)));
        }
    }
}
