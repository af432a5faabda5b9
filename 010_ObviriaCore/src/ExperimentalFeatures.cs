using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obviria.Core
{
    /// <summary>
    /// Represents the information linking a feature to an access code and its expiration date.
    /// </summary>
    public class FeatureAccess
    {
        /// <summary>
        /// The code that grants access to the feature, used for automatic unlocking.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The date after which access to the feature expires.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    /// Handles the management of experimental features, including static availability, automatic unlocking, and persistent storage of unlocked features.
    /// </summary>
    public class ExperimentalFeatures
    {
        private readonly string _filePath; // Path to the file storing unlocked features
        private readonly Dictionary<string, List<FeatureAccess>> _staticFeatures; // Dictionary storing features with their respective codes and expiration dates
        private Dictionary<string, DateTime> _unlockedFeatures; // Dictionary storing unlocked features and their expiration dates

        /// <summary>
        /// Initializes the ExperimentalFeatures class with a specified storage file path.
        /// Loads unlocked features from the file and initializes static features with attached access codes and expiration dates.
        /// </summary>
        /// <param name="filePath">The path to the file used for storing unlocked features.</param>
        public ExperimentalFeatures(string filePath)
        {
            _filePath = filePath;
            // Loading happens before the static codes are registered, so unlocks stored on disk
            // are kept even for features no longer listed.
            _unlockedFeatures = LoadUnlockedFeatures(); // Load previously unlocked features
            _staticFeatures = new Dictionary<string, List<FeatureAccess>>();

            // Add experimental features with their codes and expiration dates
            AddFeatureAccess("SuperMap", "SM2000", 2024, 12, 12); // Expires on December 12, 2024
            // A feature may carry several codes; each grants access until its own expiration date.
            AddFeatureAccess("SuperMap", "SM2025", 2025, 2, 1);   // Expires on February 1, 2025
            AddFeatureAccess("UltraZoom", "UZ1000", 2025, 3, 1);  // Expires on March 1, 2025
        }

        /// <summary>
        /// Adds a feature to the static list with its corresponding access code and expiration date.
        /// </summary>
        /// <param name="featureName">The name of the feature.</param>
        /// <param name="code">The code that grants access to the feature.</param>
        /// <param name="year">The year until which the feature is accessible.</param>
        /// <param name="month">The month until which the feature is accessible.</param>
        /// <param name="day">The day until which the feature is accessible.</param>
        private void AddFeatureAccess(string featureName, string code, int year, int month, int day = 1)
        {
            if (!_staticFeatures.ContainsKey(featureName))
            {
                _staticFeatures[featureName] = new List<FeatureAccess>();
            }

            // Dates are built with an unspecified kind at midnight, so a feature is valid up to
            // the very start of its expiration day in local time.
            _staticFeatures[featureName].Add(new FeatureAccess
            {
                Code = code,
                ExpirationDate = new DateTime(year, month, day)
            });
        }

        /// <summary>
        /// Checks whether a feature is accessible according to the current date.
        /// Features that have expired are removed from the unlocked list.
        /// </summary>
        /// <param name="featureName">The name of the feature to check.</param>
        /// <returns>True if the feature is accessible, otherwise false.</returns>
        public bool HasFeature(string featureName)
        {
            if (_unlockedFeatures.TryGetValue(featureName, out var unlockedExpirationDate))
            {
                // Compared with local time, matching the unspecified-kind dates stored at unlock.
                if (DateTime.Now <= unlockedExpirationDate)
                {
                    return true; // The feature is still valid according to the current date
                }

                // If the feature has expired, remove it from the unlocked list and update the file
                _unlockedFeatures.Remove(featureName);
                // An expired entry is removed and the file rewritten on the first check that finds
                // it; a write failure is thrown to the caller.
                SaveUnlockedFeatures();
            }

            return false; // The feature is either not unlocked or has expired
        }

        /// <summary>
        /// Attempts to unlock a feature by providing an access code.
        /// If the code is correct and the feature is within its validity period, it becomes unlocked.
        /// </summary>
        /// <param name="featureName">The name of the feature to unlock.</param>
        /// <param name="code">The access code provided to unlock the feature.</param>
        /// <returns>True if the feature is successfully unlocked, otherwise false.</returns>
        public bool UnlockFeature(string featureName, string code)
        {
            if (_staticFeatures.TryGetValue(featureName, out var accessList))
            {
                foreach (var access in accessList)
                {
                    // Codes are compared case-sensitively; the first valid matching code wins, and
                    // its date replaces any earlier unlock of the same feature.
                    if (access.Code == code && DateTime.Now <= access.ExpirationDate)
                    {
                        // If the code matches and the feature is valid, add it to the unlocked list
                        _unlockedFeatures[featureName] = access.ExpirationDate;
                        SaveUnlockedFeatures(); // Update the file
                        return true;
                    }
                }
            }

            // Unknown feature names also land here.
            return false; // Invalid code or expired feature
        }

        /// <summary>
        /// Loads the unlocked features from the file.
        /// If the file does not exist, it returns an empty dictionary.
        /// </summary>
        /// <returns>A dictionary of unlocked features and their expiration dates.</returns>
        private Dictionary<string, DateTime> LoadUnlockedFeatures()
        {
            if (!File.Exists(_filePath))
            {
                return new Dictionary<string, DateTime>();
            }

            var json = File.ReadAllText(_filePath);
            // A file holding JSON null gives an empty dictionary; malformed JSON throws out of the
            // constructor.
            return JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(json) ?? new Dictionary<string, DateTime>();
        }

        /// <summary>
        /// Saves the current dictionary of unlocked features to the file in JSON format.
        /// This ensures that the feature status is persistent across application sessions.
        /// </summary>
        private void SaveUnlockedFeatures()
        {
            var json = JsonConvert.SerializeObject(_unlockedFeatures);
            // The whole file is rewritten on every change, so the last writer wins if two
            // instances share the path.
            File.WriteAllText(_filePath, json);
        }

        /// <summary>
        /// Returns the list of feature names that are defined in the static list, regardless of whether they are unlocked.
        /// This is useful for displaying all possible experimental features.
        /// </summary>
        /// <returns>The list of feature names.</returns>
        public IEnumerable<string> GetFeatureNames()
        {
            return _staticFeatures.Keys;
        }
    }
}
