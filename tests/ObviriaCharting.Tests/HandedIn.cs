/*
 * Test doubles for what the charting library receives. They are a tile DAL backed by an in-memory
 * colour table that logs each request, fixed spot and zone DALs, a land masker, and a Ninject
 * module binding the tile and zone DALs. Because the bindings are singletons, a test that fetches
 * TestAzureDAL from MelnerioNinject shares it with the layers the container builds. It can then
 * set colours on it and read back the requests those layers made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GenDrawing;
using Ninject.Modules;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.DAL;

namespace ObviriaCharting.Tests
{
    // What the program calling the library hands in: the Azure tile store, the spot and zone DALs,
    // a land masker, and the Ninject module that binds them (found by MelnerioNinject in
    // ObviriaCharting.Tests.dll, as it finds the modules of Obviria*.dll).

    public class TestAzureDAL : IChartTileAzureDAL
    {
        /// <summary>
        /// Per-key colours; a hit returns a fresh solid 256 px tile of that colour.
        /// </summary>
        public Dictionary<VirtualEarthTileKey, GenColor> Tiles = new Dictionary<VirtualEarthTileKey, GenColor>();
        /// <summary>
        /// Fallback colour for keys missing from Tiles; while it is null, a miss makes Get return
        /// null, meaning no tile.
        /// </summary>
        public GenColor? Everywhere;
        /// <summary>
        /// One entry per Get call in call order, hits and misses alike, so tests can count requests
        /// and check their arguments.
        /// </summary>
        public List<(ChartSource, bool, VirtualEarthTileKey)> Asked = new List<(ChartSource, bool, VirtualEarthTileKey)>();

        public GenBitmap Get(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key)
        {
            // Logged before the lookup so that misses are recorded too.
            Asked.Add((chartSource, seaClip, key));
            if (Tiles.TryGetValue(key, out var color))
                return TestRoot.Tile(color);
            return Everywhere.HasValue ? TestRoot.Tile(Everywhere.Value) : null;
        }

        /// <summary>
        /// Writes and the other members throw NotSupportedException, so any path that tries to
        /// store into the DAL fails the test.
        /// </summary>
        public bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, Stream stream, string contentType) => throw new NotSupportedException();
        public bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, GenBitmap bitmap) => throw new NotSupportedException();
        public bool SetExpiration(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, TimeSpan timeToLive) => throw new NotSupportedException();
        public string ParametersToPath(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key) => throw new NotSupportedException();
    }

    public class TestSurfSpotDAL : ISurfSpotDAL
    {
        /// <summary>
        /// The spots are copied into a new list and Load does nothing, so All holds exactly the
        /// spots the test passes in.
        /// </summary>
        public TestSurfSpotDAL(params SurfSpot[] spots) { All = new List<SurfSpot>(spots); }

        public List<SurfSpot> All { get; }
        public event Action Changed;
        /// <summary>
        /// Members the tests do not use throw NotSupportedException.
        /// </summary>
        public SurfSpot DefaultSurfSpot => throw new NotSupportedException();
        public string SpotDirectoryName => throw new NotSupportedException();
        public SurfSpot Get(int FID) => throw new NotSupportedException();
        public SurfSpot Get(string shortZoneName) => throw new NotSupportedException();
        public SurfSpot GetUppered(string shortZoneName) => throw new NotSupportedException();
        public void Load() { }
    }

    public class TestSurfZoneDAL : ISurfZoneDAL
    {
        /// <summary>
        /// One zone only, Landes, boxed between 44.6 N, 1.4 W and 43.5 N, 1.1 W; GetSurfZone
        /// returns null for any other FID through List.Find.
        /// </summary>
        public List<SurfZone> All { get; } = new List<SurfZone>
        {
            new SurfZone { FID = SurfZone.Landes, Name = "Landes", BoundingBox = BoundingBox.CreateFromRawPositions(LatLon.FromLatLonDegree(44.6, -1.4), LatLon.FromLatLonDegree(43.5, -1.1)) },
        };
        public SurfZone GetSurfZone(int surfZoneFID) => All.Find(z => z.FID == surfZoneFID);
        public void Load() { }
    }

    /// <summary>
    /// Land is the left half of every tile.
    /// </summary>
    public class TestLandMasker : IChartLandMasker
    {
        /// <summary>
        /// Ignores the projection: land is the rectangle of width Width / 2 over the full height,
        /// so x 0 to 127 for a 256 px tile.
        /// </summary>
        public GenRegion CreateLandRegion(IMatrixProjection projection, Size2D bitmapSize)
        {
            return GenRegion.FromRectangle(new Rectangle2D(0, 0, bitmapSize.Width / 2, bitmapSize.Height));
        }
    }

    public class TestModule : NinjectModule
    {
        public override void Load()
        {
            // Singleton scope makes every Get for these interfaces return one instance; that is
            // how LayerTests can cast the DAL and set Everywhere for the layers the factory
            // builds.
            Bind<IChartTileAzureDAL>().To<TestAzureDAL>().InSingletonScope();
            Bind<ISurfZoneDAL>().To<TestSurfZoneDAL>().InSingletonScope();
        }
    }
}
