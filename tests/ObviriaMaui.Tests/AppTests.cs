/*
 * Runs the app's jobs end to end on one Phone fixture, which boots the app once and keeps the
 * boot's screens. The ByName orderer runs the facts in name order. A1 therefore checks the boot,
 * and each later job inherits the app state the earlier ones left, such as favourites, preferences
 * and debug mode. Screens are read as text from Host.Show, and P.Until polls that text until a
 * condition holds. Saved state is checked in the XML files and folders the app and server write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MauiHost;
using MELNERIO.Mobile.Business;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Obviria.Core.Data;
using Obviria.Maui;
using Obviria.Maui.Views;
using Xunit;

namespace ObviriaMaui.Tests
{
    /// <summary>
    /// Jobs A1 to A8 through the app's start (MauiProgram.CreateMauiApp in the phone host) against
    /// the server stand-in on 127.0.0.1, in order; each job after the boot starts from the zones page.
    /// </summary>
    [TestCaseOrderer("ObviriaMaui.Tests.ByName", "ObviriaMaui.Tests")]
    public class AppTests : IClassFixture<Phone>
    {
        /// <summary>
        /// IClassFixture creates this Phone once and shares it across every fact, so state carries
        /// from job to job.
        /// </summary>
        readonly Phone P;

        public AppTests(Phone phone)
        {
            P = phone;
        }

        [Fact]
        public void A1_Boot_SplashNoConnectionOnboardingThenZones()
        {
            // BootScreens holds four snapshots taken in the fixture's constructor, in order:
            // splash, connection error, onboarding, zones page.
            Assert.Contains("Label \"Chargement...\"", P.BootScreens[0]);
            Assert.Contains("Le serveur Obviria est injoignable.", P.BootScreens[1]);
            Assert.Contains("Button \"Passer\"", P.BootScreens[2]);    // first launch
            Assert.StartsWith("Page ZonesPage", P.BootScreens[3]);
            // Preferences are written on the app's own threads, so this Until overload retries
            // while the XML file is missing or only partly written.
            P.Until(() => P.Preference("LaunchNumberV3Android2") == "1" && P.Preference("IsDebugLaunch") == "true", "the launch counter and the debug mode saved");
            // FID 1292 is the spot that A6 later reads as Labenne's position.
            Assert.Equal(new[] { 1292 }, Magma.Favorites.Select(f => f.FID));   // zone 11's default spot
            // Once the server is up, the boot's downloads leave .httpcache files in the temporary
            // folder.
            Assert.NotEmpty(Directory.GetFiles(LocalFilesAndFolders.TemporaryFolder, "*.httpcache"));
        }

        [Fact]
        public void A2_Zones_GroupsThenZoneToSpotsAndMapRowToMap()
        {
            P.Home();
            var zones = P.Host.Show();
            // Each [\s\S]* gap matches across lines, so the regex checks only the order of the
            // headings and rows.
            Assert.True(Regex.IsMatch(zones, "Favoris[\\s\\S]*Labenne[\\s\\S]*Régions[\\s\\S]*Map[\\s\\S]*Landes[\\s\\S]*Gironde"), zones);
            P.Tap("Landes");
            // Until returns the snapshot that met the condition, so the next check reads the same
            // screen.
            var spots = P.Until(s => s.StartsWith("Page SpotsPage \"Landes\""));
            Assert.Contains("Santocha", spots);
            P.Home();
            P.Tap("Map");
            P.Until(s => s.StartsWith("Page MapPage \"Map\""));
        }

        [Fact]
        public void A3_Spots_StarToggleSavesFavorites()
        {
            P.Home();
            P.Tap("Gironde");
            P.Until(s => s.StartsWith("Page SpotsPage \"Gironde\"") && s.Contains("Le Truc Vert"));
            // Tapping favo_offi adds Lacanau, FID 57. The row then shows favo_oni, and tapping
            // that removes Lacanau again.
            P.Tap("favo_offi");                     // Lacanau's star
            P.Until(() => P.FavoriteFids().Contains(57), "Lacanau saved as a favourite");
            Assert.Contains(P.Host.Toast.Messages, m => m.Contains("Lacanau"));
            P.Tap("favo_oni");
            P.Until(() => !P.FavoriteFids().Contains(57), "Lacanau removed from the favourites");

            // A phone's list reuses rows: Lacanau's row, its city hidden, takes Le Truc Vert.
            var city = P.Host.Dispatcher.Invoke(() =>
            {
                // Rows are keyed by spot FID. ToDictionary throws if two visible rows carry the
                // same FID.
                var rows = P.Host.CurrentPage.GetVisualTreeDescendants().OfType<SpotsPageItem>().ToDictionary(r => ((SpotAndPageSpots)r.BindingContext).SurfSpot.FID);
                // Moving row 58's binding context onto row 57 imitates a recycled row. The city
                // label that was hidden for Lacanau must show again for the new spot.
                rows[57].BindingContext = rows[58].BindingContext;
                return rows[57].FindByName<Label>("LabelCity");
            });
            P.Host.Show();
            // Height > 0 checks that the label became visible again, not only that its text
            // changed.
            Assert.Equal(("Lège-Cap-Ferret", true), P.Host.Dispatcher.Invoke(() => (city.Text, city.Height > 0)));
        }

        [Fact]
        public void A4_Forecast_LoadsAndDrawsTheSurfometer()
        {
            P.Home();
            P.Tap("Landes");
            P.Until(s => s.StartsWith("Page SpotsPage"));
            // With the server stopped, the first forecast download fails and the page offers a
            // Réessayer button.
            P.Server.Stop();                        // down for the first download
            P.Tap("La Nord");
            P.Until(s => s.Contains("Button \"Réessayer\""));
            // The server restarts on the same port and data folder because the app still points at
            // that address.
            P.Server.Start(P.Server.Port, P.ServerData);
            var console = Console.Out;
            var requests = new StringWriter();
            // The writer is synchronized because the server writes from other threads. The finally
            // block below puts the console back even when the wait fails.
            Console.SetOut(TextWriter.Synchronized(requests));   // where the server prints each request
            try
            {
                P.Tap("Réessayer");
                Forecast("La Nord");
                // The extra second lets any duplicate download reach the log before the console is
                // restored.
                P.Host.Wait(1000);
            }
            finally
            {
                Console.SetOut(console);
            }
            // A single request for spot 42 shows that the retry downloaded the forecast once.
            Assert.Single(Regex.Matches(requests.ToString(), "SurfSpotData\\?SpotId=42&"));
            // More than 100 distinct colours means the surfometer canvas was drawn, not left
            // blank.
            Assert.True(P.ShotColours("SurfometerPage3_DaGl") > 100);
        }

        [Fact]
        public void A5_DayPopup_ConditionsTidesSunAndHourTable()
        {
            P.Home();
            P.Tap("Labenne");                       // the favourite, from the zones page
            Forecast("Labenne");
            // "100,300" is a screen point, not an element name; tapping the forecast there opens
            // the day popup.
            P.Tap("100,300");
            // The check waits until the sunset time is filled in, so the popup's data are present
            // before the checks below.
            var popup = P.Until(s => Regex.IsMatch(s, "Label \"\\d{1,2}:\\d\\d\" #SunSet"));
            Assert.Matches("Popup InfoDayPopup\\s+Label \"(Lundi|Mardi|Mercredi|Jeudi|Vendredi|Samedi|Dimanche) \\d{1,2}\"", popup);
            Assert.Matches("Marées[\\s\\S]*Haute\"\\s+Label \"\\d\\d:\\d\\d\"", popup);
            Assert.True(P.ShotColours("InfoDayPopup_HourByHourCanvasTop2") > 100);
            P.Host.Back();
            P.Until(s => !s.Contains("Popup InfoDayPopup"));
            // Opening the popup again after Back shows that closing it left the page able to open
            // it once more.
            P.Tap("100,300");                       // again, after Back
            P.Until(s => s.Contains("Popup InfoDayPopup"));
        }

        [Fact]
        public void A6_Map_SpotTapAndSearchOpenForecastsPositionSaved()
        {
            P.Home();
            var labenne = Magma.SurfSpotList.Get(1292).Position;
            // The saved map position is set on the dispatcher, so the map opens centred on Labenne
            // at zoom 12.
            P.Host.Dispatcher.Invoke(() => Magma.Preferences.SetMapPosition3D(labenne, 12));   // left there last time
            P.Tap("Map");
            P.Until(() => P.ShotCentre("MapPage_canvasView") == SkiaSharp.SKColors.White, "Labenne's white pin drawn at the map's centre");
            // The map's centre is half the width and half of the screen height less the navigation
            // bar. Invariant formatting keeps the "x,y" form whatever the culture.
            P.Tap(FormattableString.Invariant($"{P.Host.ScreenSize.Width / 2},{(P.Host.ScreenSize.Height - PhoneHost.NavigationBarHeight) / 2}"));   // the map's centre
            Forecast("Labenne");
            // Opening the forecast from the map saves the map latitude, which must match Labenne's
            // to 2 decimals.
            Assert.Equal(labenne.Latitude, double.Parse(P.Preference("MapLatitude"), System.Globalization.CultureInfo.InvariantCulture), 2);
            P.Host.Back();
            P.Until(s => s.StartsWith("Page MapPage"));
            P.Tap("Rechercher");
            P.Until(s => s.Contains("Spots Favoris"));
            P.Host.Type("Gravi");
            // Typing filters the list, and the favourites section goes once search results replace
            // it.
            P.Until(s => s.Contains("La Gravière") && !s.Contains("Spots Favoris"));
            P.Tap("La Gravière");
            Forecast("La Gravière");
        }

        [Fact]
        public void A7_ContactSupport_ChecksFieldsThenPosts()
        {
            P.Home();
            P.Tap("Map");
            P.Until(s => s.StartsWith("Page MapPage"));
            P.Tap("hamburger-64");
            P.Until(s => s.StartsWith("Page ContactSupportContentPage"));
            P.Tap("Envoyer");
            // Sending the empty form raises the invalid form alert instead of posting.
            P.Until(s => s.Contains("Alert \"Formulaire invalide\""));
            P.Tap("OK");
            // A fresh GUID in the subject lets the check find this message among any other files
            // in the Messages folder.
            string subject = "Subject " + Guid.NewGuid().ToString("N");
            foreach (var (field, text) in new[] { ("nameEntry", "Kelly"), ("emailEntry", "kelly@example.com"), ("titleEntry", subject), ("messageEntry", "Bonjour") })
            {
                P.Tap(field);
                P.Host.Type(text);
            }
            P.Tap("Envoyer");
            P.Until(s => s.Contains("Alert \"Succès\""));
            P.Tap("OK");
            P.Until(s => s.StartsWith("Page MapPage"));
            // The server writes each posted message as a file under its data copy's Messages
            // folder.
            var messages = Directory.GetFiles(Path.Combine(P.ServerData, "Messages")).Select(File.ReadAllText);
            Assert.Contains(messages, m => m.Contains(subject) && m.Contains("kelly@example.com"));
        }

        [Fact]
        public void A8_DebugSwitchSavedOnLeave_ExpiredUnlockCodeRefused()
        {
            P.Home();
            P.Tap("Debug Menu");                    // shown since the boot switched to debug mode
            P.Until(s => s.StartsWith("Page DebugLayerPage"));
            // Switches carry no text to tap, so SwitchBeside finds the switch through the label in
            // its row.
            P.Tap(SwitchBeside("Show FPS"));
            P.Host.Back();
            P.Until(() => P.Preference("DebugLayerFPS") == "true", "the switch saved on leaving");

            P.Tap("Debug Menu");
            P.Until(s => s.StartsWith("Page DebugLayerPage"));
            P.Tap("Experimental Features");
            P.Until(s => s.StartsWith("Page ExperimentalFeaturesPage") && s.Contains("SuperMap"));
            P.Tap(SwitchBeside("SuperMap"));
            P.Until(s => s.Contains("Prompt \"Déblocage\""));
            P.Host.Type("SM2025");                  // a code of 010's ExperimentalFeatures, expired
            P.Tap("OK");
            // After the refused code, the feature must stay off in Magma.ExperimentalFeatures.
            P.Until(s => s.Contains("Alert \"Erreur\": \"Code incorrect ou expiré"));
            P.Tap("OK");
            Assert.False(Magma.ExperimentalFeatures.HasFeature("SuperMap"));
        }

        /// <summary>Waits for the forecast of spot, loaded: no spinner, no connection popup.</summary>
        void Forecast(string spot)
        {
            // Matching the spot's name in the title makes sure the page shown is this spot's
            // forecast and not an earlier one.
            P.Until(s => s.StartsWith($"Page SurfometerPage3 \"{spot}\"") && !s.Contains("(busy)") && !s.Contains("Popup "));
        }

        /// <summary>The point "x,y" of the switch in the same row as the label showing text.</summary>
        string SwitchBeside(string text)
        {
            return P.Host.Dispatcher.Invoke(() =>
            {
                // First throws when no label has exactly this text, which fails the calling test.
                var label = P.Host.CurrentPage.GetVisualTreeDescendants().OfType<Label>().First(l => l.Text == text);
                // The label's parent is cast to Layout, and the first Switch among its children is
                // taken as the one beside the label.
                var bounds = ScreenTree.ScreenBounds(((Layout)label.Parent).Children.OfType<Switch>().First());
                // Invariant formatting keeps "." as the decimal sign, so Tap receives a single
                // comma between x and y.
                return FormattableString.Invariant($"{bounds.Center.X},{bounds.Center.Y}");
            });
        }
    }
}
