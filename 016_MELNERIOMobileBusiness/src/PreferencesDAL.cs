using System;
using System.IO;
using System.Xml.Serialization;
using Obviria.Core.Data;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Keeps the preferences as XML in the temporary folder.
    /// </summary>
    public static class PreferencesDAL
    {
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Preferences));

        static string FilePath => Path.Combine(LocalFilesAndFolders.TemporaryFolder, "MELNERIO_Preferences.xml");

        /// <summary>
        /// The saved preferences, or new ones when none were saved or the file can't be read.
        /// </summary>
        public static Preferences ReadPreferences()
        {
            try
            {
                if (File.Exists(FilePath))
                    using (var stream = File.OpenRead(FilePath))
                        return (Preferences)Serializer.Deserialize(stream);
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("PreferencesDAL.ReadPreferences " + ex.Message);
            }
            return new Preferences();
        }

        public static void WritePreferences(Preferences preferences)
        {
            using (var stream = File.Create(FilePath))
                Serializer.Serialize(stream, preferences);
        }
    }
}
