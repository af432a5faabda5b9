/*
 * Decides once, when the type is initialised, whether the site runs locally. It then picks the
 * feature flag set that matches that decision. The single shared instance is exposed through
 * Instance.
 */
using System;
using System.IO;

namespace Obviria.BusinessObjects
{
    public class WebSiteFeatures
    {
        [Flags]
        public enum Feature
        {
            None = 0x00,
            WorldClassSpots = 0x01,
            NewFrenchSpots = 0x02,
            SpotSurfNews = 0x04,
            WebCams = 0x10,
            Buoys = 0x20,
            AzureLogging = 0x40
        }

        /// <summary>
        /// Both sets leave out WorldClassSpots. The local set differs from the production set only
        /// by lacking AzureLogging.
        /// </summary>
        private static readonly Feature LocalVersion = Feature.NewFrenchSpots | Feature.SpotSurfNews | Feature.WebCams | Feature.Buoys;
        private static readonly Feature ProdVersion = Feature.NewFrenchSpots | Feature.SpotSurfNews | Feature.WebCams | Feature.Buoys | Feature.AzureLogging;
        private static WebSiteFeatures _Instance = new WebSiteFeatures();

        private Feature _Features;
        private bool _IsLocalSite;

        private WebSiteFeatures()
        {
            // The site counts as local when a meteosurf folder exists at the root of drive C, D, E
            // or F; the first match ends the check.
            if (Directory.Exists(@"c:\meteosurf\") ||
                Directory.Exists(@"d:\meteosurf\") ||
                Directory.Exists(@"e:\meteosurf\") ||
                Directory.Exists(@"f:\meteosurf\"))
            {
                _IsLocalSite = true;
            }
            else
            {
                _IsLocalSite = false;
            }

            if (IsLocalSite)
            {
                _Features = LocalVersion;
            }
            else
            {
                _Features = ProdVersion;
            }
        }

        public bool IsLocalSite => _IsLocalSite;

        public static WebSiteFeatures Instance => _Instance;
    }
}
