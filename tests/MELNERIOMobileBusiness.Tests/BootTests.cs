/*
 * Checks the app's boot against the shared Server fixture of the Magma collection. The first test
 * reads what the fixture's boot recorded, then runs a second Booter with the server down and
 * expects the lists to come from the cache. The second test adds favourites, checks how spot FIDs
 * are migrated, and restores the favourites it changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELNERIO.Mobile.Business;
using Xunit;

namespace MELNERIOMobileBusiness.Tests
{
    /// <summary>
    /// The xUnit collection gives these tests one shared Server and keeps them from running in
    /// parallel with the collection's other classes.
    /// </summary>
    [Collection("Magma")]
    public class BootTests
    {
        readonly Server _Server;

        public BootTests(Server server)
        {
            _Server = server;
        }

        [Fact]
        public async Task A1_BootLoadsFromTheServerThenFromTheCacheWhenItIsDown()
        {
            // The fixture's boot: the server first answered 503, then the lists.
            Assert.Equal((1, 1, 1), (_Server.NoConnectionRaised, _Server.HideRaised, _Server.PreferencesLoadedRaised));
            Assert.True(_Server.ActionRanAfterLoad && _Server.ActionDispatched);
            Assert.Equal(new[] { 11, 12 }, Magma.SurfZoneList.Select(z => z.FID));
            Assert.Equal(3, Magma.SurfSpotList.Count);
            Assert.Contains(Magma.SurfSpotList.Get(1292), Magma.Favorites);            // zone 11's default spot
            Preferences saved = _Server.SavedAfterBoot;
            Assert.Equal((5, 1, 1), (saved.LaunchNumber, saved.LaunchNumberV3, saved.LaunchNumberV3Android2));
            Assert.Equal(1293, saved.StartupSurfSpotFID_v22);                           // 900 migrated

            // Second launch, the server down: the lists come back from the cache.
            var lists = Magma.SurfSpotList;
            var booter = Magma.Booter = new Booter();
            int noConnection = 0;
            booter.DisplayNoConnectionRequested += () => noConnection++;
            // Up in the finally block brings the server back even if the boot times out, so later
            // tests can still reach it.
            _Server.Down();
            try
            {
                await booter.Start().WaitAsync(System.TimeSpan.FromSeconds(30));
            }
            finally
            {
                _Server.Up();
            }
            // With the cache filled, a down server raises no no-connection event.
            Assert.Equal(0, noConnection);
            Assert.NotSame(lists, Magma.SurfSpotList);
            Assert.Equal("Les Estagnots", Magma.SurfSpotList.Get(1293).Name);
            // The second boot raised LaunchNumber from 5 to 6 and saved it.
            Assert.Equal(6, PreferencesDAL.ReadPreferences().LaunchNumber);
        }

        [Fact]
        public void A1_MigrationReplacesMappedFavoritesAndDropsVanishedOnes()
        {
            // A copy taken before any change, used by the finally block to restore the favourites.
            var kept = new List<SurfSpot>(Magma.Favorites);
            try
            {
                Magma.Favorites.Add(new SurfSpot() { FID = 900, Name = "Old Estagnots" });
                Magma.Favorites.Add(new SurfSpot() { FID = 901, Name = "Gone" });
                Magma.MigrateSurfSpotToNewVersionIfNecessary();

                // 900 is replaced by the mapped 1293, which is appended at the end. 901 matches no
                // spot and is dropped.
                Assert.Equal(kept.Select(s => s.FID).Append(1293), Magma.Favorites.Select(s => s.FID));
                Assert.Same(Magma.SurfSpotList.Get(1293), Magma.Favorites.Last());
                // The migration also writes the favourites through FavoriteSpotsDAL.
                Assert.Equal(Magma.Favorites, FavoriteSpotsDAL.ReadFavoriteSpots());
            }
            finally
            {
                Magma.Favorites.Clear();
                Magma.Favorites.AddRange(kept);
                Magma.WriteFavorites();
            }
        }
    }
}
