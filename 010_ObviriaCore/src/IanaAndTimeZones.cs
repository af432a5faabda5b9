/*
 * Resolves a time zone name, given in either Windows naming or IANA naming, to one of the host's
 * TimeZoneInfo objects, whichever naming the host itself uses. The static constructor runs once
 * before first use. It takes the hard-coded Windows-to-IANA table from BuildTZMap and indexes it
 * in both directions. It then decides from the Id of the first system zone which naming the host
 * uses, and files each system zone under its own Id and under the matching names of the other
 * naming. Get only reads these static dictionaries, trying the host-naming one before the
 * cross-naming one, and turns every failure into a logged error and a null result.
 */
namespace Obviria.Core
{
    using System.Collections.Generic;
    using System;
    using System.Linq;

    /// <summary>
    /// All shown members are static, so every caller shares the dictionaries filled by the static
    /// constructor, and Get only reads them after that. Every dictionary here uses the default
    /// string comparer, so each lookup is exact and case-sensitive.
    /// </summary>
    public class IanaAndTimeZones
    {
        /// <summary>
        /// Set from the Id of the first system zone. The constructor throws unless exactly one of
        /// the two naming tests matched, so after a successful start this is true on hosts whose
        /// Ids are Windows names and false on hosts whose Ids are IANA names.
        /// </summary>
        static bool _IsSystemTimeZoneWindowsNaming;
        /// <summary>
        /// Maps each single IANA name of the table to its Windows name, e.g. "Australia/Melbourne"
        /// to "AUS Eastern Standard Time". When a name appears in several rows, the row read last
        /// sets the value. It is read only on IANA-naming hosts, to find the Windows name of each
        /// system Id.
        /// </summary>
        static Dictionary<string, string> _IanaToWindowsName;
        /// <summary>
        /// Windows name to the Tzid strings of its rows. It is read only on Windows-naming hosts,
        /// to find which IANA names should point at the system zone carrying that Windows Id.
        /// </summary>
        static DicoList<string> _WindowsToIanaName;
        /// <summary>
        /// Cross-naming lookup, filled differently per host. On Windows hosts its keys are Tzid
        /// strings, each pointing to the system zone of their Windows name. On IANA hosts its keys
        /// are Windows names, each pointing to one chosen system zone. Get reads it only after the
        /// host-naming lookup misses.
        /// </summary>
        static Dictionary<string, TimeZoneInfo> _IanaNamingToTimeZoneInfo;
        /// <summary>
        /// Keyed by each system zone's own Id on both branches of the constructor loop, so on IANA
        /// hosts its keys are IANA Ids rather than Windows names. Get tries it first.
        /// </summary>
        static Dictionary<string, TimeZoneInfo> _WindowsNamingToTimeZoneInfo;
        /// <summary>
        /// Runs once, before the first use of the class. Any exception it lets escape, such as an
        /// empty system list or an undecidable naming, reaches the caller wrapped in
        /// TypeInitializationException and makes the type unusable for the rest of the process, so
        /// Get can then never be reached. Exceptions raised while filing a single zone are caught
        /// inside the loop instead.
        /// </summary>
        static IanaAndTimeZones()
        {
            // Built here and kept only as a local. The naming test and the "001" check below read
            // this same list again.
            var map = BuildTZMap();

            _IanaToWindowsName = new Dictionary<string, string>();
            // One entry group per Windows name. It is filled before the naming test because the
            // Windows-naming branch reads it for every system zone.
            _WindowsToIanaName = new DicoList<string>();

            // A row listing several names separated by spaces, such as "Australia/Sydney
            // Australia/Melbourne", gives one key per name.
            foreach (TZMap item in map)
            {
                // Plain assignment, not Add, so a name listed in several rows causes no
                // duplicate-key exception. For example, the two AU rows of "AUS Eastern Standard
                // Time" both list "Australia/Melbourne" and both store the same Windows name.
                foreach (string tzid in item.Tzid.Split(' ')) _IanaToWindowsName[tzid] = item.Windows;
                // One Add call per row. "Arab Standard Time", for example, is added six times:
                // once with "Asia/Riyadh" from the "001" row, again with "Asia/Riyadh" from the
                // "SA" row, and once each with the other four countries' names.
                _WindowsToIanaName.Add(item.Windows,item.Tzid);
            }

            var systemTimeZones = new Dictionary<string, TimeZoneInfo>();
            // GetSystemTimeZones gives the zones the host knows. ToList lets the result be read
            // twice, once by First and once by the filing loop.
            var liste = TimeZoneInfo
                .GetSystemTimeZones()
                .ToList()
                ;

            // First throws InvalidOperationException on an empty list. Here, inside the static
            // constructor, that stops the class from starting at all.
            var first = liste.First();

            // The naming of the whole host is judged from this one Id. Every later zone is filed
            // by the branch this choice selects.
            var firstSystemTimeZoneName = first.Id;

            // Exact comparison with whole Windows names. A first Id of "Dateline Standard Time"
            // makes this true, while "dateline standard time" would not.
            _IsSystemTimeZoneWindowsNaming = map.Any(item => item.Windows == firstSystemTimeZoneName);
            // Compares with the whole Tzid string of a row, not with its split names.
            // "Africa/Abidjan" matches the CI row, but an Id found only inside a multi-name row,
            // such as "America/Juneau", matches no row and leaves this false.
            var isIanaNaming = map.Any(item => item.Tzid == firstSystemTimeZoneName);

            // Both false means the Id belongs to neither naming; both true means it belongs to
            // both. Either way the naming stays undecided, and the constructor throws rather than
            // file zones under a guess.
            if (isIanaNaming == _IsSystemTimeZoneWindowsNaming)
            {
                throw new Exception("System can't be Iana or windows, but not both or no one");
            }

            // Created only after the naming check passes. Both cross-lookups start empty and are
            // filled only by the loop below.
            _WindowsNamingToTimeZoneInfo = new Dictionary<string, TimeZoneInfo>();
            _IanaNamingToTimeZoneInfo = new Dictionary<string, TimeZoneInfo>();

            // Each zone is handled inside its own try block, so one failing zone is logged and the
            // rest are still filed.
            foreach (var item in liste)
            {
                try {
                    // The Id is used exactly as the system gives it, with no case change, so later
                    // lookups in Get must match its spelling.
                    string key = item.Id;
                    systemTimeZones[key] = item;

                    // Windows host: the system Id is itself a Windows name, and the table supplies
                    // the IANA names that should also reach this zone.
                    if (_IsSystemTimeZoneWindowsNaming)
                    {
                        // Lets Get find this zone directly by its Windows Id, e.g. "Romance
                        // Standard Time", without touching the table.
                        _WindowsNamingToTimeZoneInfo[key] = item;

                        // Looks up the Tzid strings recorded for this Windows Id. A Windows zone
                        // that has no row in the table gets only the entry above.
                        var ianaNames = _WindowsToIanaName.Get(key);
                        // A null result means the table has no row for this Id. The zone then
                        // stays reachable only by its Windows name.
                        if (ianaNames != null)
                        {
                            foreach (var ianaName in ianaNames)
                            {
                                // Each Tzid string becomes a key for this zone. For "Romance
                                // Standard Time", for example, "Europe/Paris", "Europe/Brussels"
                                // and "Europe/Madrid" all point at the host's Romance zone. Keys
                                // repeated across rows simply overwrite with the same zone.
                                _IanaNamingToTimeZoneInfo[ianaName] = item;
                            }
                        }
                    }
                    else
                    {
                        // IANA naming

                        _WindowsNamingToTimeZoneInfo[key] = item;


                        // On IANA naming, the system id is looked up among the table's ids.
                        if ( !_IanaToWindowsName.TryGetValue(key,out string windowsName))
                        {
                            // An IANA Id with no entry in _IanaToWindowsName is still reachable
                            // under its own Id through the entry just written; only the route from
                            // a Windows name is missing. Logging here does not stop the loop.
                            Core.Data.Logger.Error($"Key not found : {item.Id}");
                        } 
                        else if (!_IanaNamingToTimeZoneInfo.ContainsKey(windowsName) || map.Any(row => row.Region == "001" && row.Windows == windowsName && row.Tzid == key))
                        {
                            // Stored under the Windows name found in the table, so Get can resolve
                            // that Windows name on this host; the "001" row's zone replaces any other.
                            _IanaNamingToTimeZoneInfo[windowsName] = item;
                        }
                    }
                }
                catch(Exception e)
                {
                    // Logs and continues with the next zone. Any entries already written for this
                    // zone before the exception stay in place.
                    Core.Data.Logger.Error($"Key not found : {item.Id}",e);
                }
            }
        }

        /// <summary>
        /// Return TimeZoneInfo by iana or windows name
        /// </summary>
        /// <param name="id"> if use "Local" return TimeZoneInfo.Local, otherwise search name, return null if not found. An error is written on Logger </param>
        /// <returns></returns>
        public static TimeZoneInfo Get(string id)
        {
            // On a miss, TryGetValue leaves this null, and the indexer below then either sets it
            // or throws.
            TimeZoneInfo retour;
            // Every failure inside this block ends in the catch and a null result, including a
            // null id, where ToUpper throws.
            try
            {
                // Rejects case variants such as "utc" or "Utc" with an exception instead of
                // passing them to the case-sensitive lookups. Only the exact spelling "UTC" goes
                // on to be looked up like any other name.
                if (id.ToUpper() == "UTC" && id != "UTC")
                {
                    throw new Exception("UTC is mis spelled");
                }
                
                // Same rule for "Local": "local" or "LOCAL" throw, and only the exact spelling
                // "Local" reaches the branch below.
                if (id.ToUpper() == "LOCAL" && id != "Local")
                { 
                    throw new Exception("Local is mis spelled");
                }

                // Checked before any dictionary, so "Local" always means the host's current local
                // zone, even if some system Id were spelled the same way.
                if (id == "Local")
                {
                    // Returned without any dictionary lookup, so this path works even for a local
                    // zone that is not in the system list.
                    retour = TimeZoneInfo.Local;
                }
                else if (!_WindowsNamingToTimeZoneInfo.TryGetValue(id, out retour))
                {
                    // The indexer throws KeyNotFoundException for a name in neither dictionary,
                    // which the catch turns into null. For example, on an IANA host "Romance
                    // Standard Time" misses the first dictionary, whose keys are IANA Ids, and is
                    // found here as the zone filed for that Windows name. On a Windows host,
                    // "Europe/Paris" is found here as the host's Romance zone.
                    retour = _IanaNamingToTimeZoneInfo[id];
                }
            }
            catch(Exception e)
            {
                // The requested id is included in the message, so a mis-cased or unknown name
                // shows up in the log together with the exception that rejected it.
                Core.Data.Logger.Error($"{nameof(IanaAndTimeZones)}.{nameof(Get)}({id}) throws exception",e);
                // Null is the only sign of failure that Get returns, so callers must check for it
                // before using the result.
                retour = null;          
            }

            return retour;
        }

        /// <summary>
        /// Copie from Microsoft TimeZones CDLR
        /// </summary>
        private static List<TZMap> BuildTZMap()
        {
            // Returns a new list on each call. Rows are grouped by Windows name, and each group
            // here opens with its "001" row, which holds a single IANA name. On IANA hosts the
            // constructor uses that row to pick the zone filed under the Windows name. Where an
            // IANA name repeats, the row read later sets its Windows name in _IanaToWindowsName.
            return new List<TZMap>()
            {

                new TZMap("AUS Central Standard Time", "001", "Australia/Darwin"),
                new TZMap("AUS Central Standard Time", "AU", "Australia/Darwin"),
                new TZMap("AUS Eastern Standard Time", "001", "Australia/Sydney"),
                new TZMap("AUS Eastern Standard Time", "AU", "Australia/Sydney Australia/Melbourne"),
                new TZMap("AUS Eastern Standard Time", "AU", "Australia/Melbourne"),
                new TZMap("Afghanistan Standard Time", "001", "Asia/Kabul"),
                new TZMap("Afghanistan Standard Time", "AF", "Asia/Kabul"),
                new TZMap("Alaskan Standard Time", "001", "America/Anchorage"),
                new TZMap("Alaskan Standard Time", "US", "America/Anchorage America/Juneau America/Nome America/Sitka America/Yakutat"),
                new TZMap("Arab Standard Time", "001", "Asia/Riyadh"),
                new TZMap("Arab Standard Time", "BH", "Asia/Bahrain"),
                new TZMap("Arab Standard Time", "KW", "Asia/Kuwait"),
                new TZMap("Arab Standard Time", "QA", "Asia/Qatar"),
                new TZMap("Arab Standard Time", "SA", "Asia/Riyadh"),
                new TZMap("Arab Standard Time", "YE", "Asia/Aden"),
                new TZMap("Arabian Standard Time", "001", "Asia/Dubai"),
                new TZMap("Arabian Standard Time", "AE", "Asia/Dubai"),
                new TZMap("Arabian Standard Time", "OM", "Asia/Muscat"),
                new TZMap("Arabian Standard Time", "ZZ", "Etc/GMT-4"),
                new TZMap("Arabic Standard Time", "001", "Asia/Baghdad"),
                new TZMap("Arabic Standard Time", "IQ", "Asia/Baghdad"),
                new TZMap("Argentina Standard Time", "001", "America/Buenos_Aires"),
                new TZMap("Argentina Standard Time", "AR", "America/Buenos_Aires America/Argentina/La_Rioja America/Argentina/Rio_Gallegos America/Argentina/Salta America/Argentina/San_Juan America/Argentina/San_Luis America/Argentina/Tucuman America/Argentina/Ushuaia America/Catamarca America/Cordoba America/Jujuy America/Mendoza"),
                new TZMap("Atlantic Standard Time", "001", "America/Halifax"),
                new TZMap("Atlantic Standard Time", "BM", "Atlantic/Bermuda"),
                new TZMap("Atlantic Standard Time", "CA", "America/Halifax America/Glace_Bay America/Goose_Bay America/Moncton"),
                new TZMap("Atlantic Standard Time", "GL", "America/Thule"),
                new TZMap("Azerbaijan Standard Time", "001", "Asia/Baku"),
                new TZMap("Azerbaijan Standard Time", "AZ", "Asia/Baku"),
                new TZMap("Azores Standard Time", "001", "Atlantic/Azores"),
                new TZMap("Azores Standard Time", "GL", "America/Scoresbysund"),
                new TZMap("Azores Standard Time", "PT", "Atlantic/Azores"),
                new TZMap("Bahia Standard Time", "001", "America/Bahia"),
                new TZMap("Bahia Standard Time", "BR", "America/Bahia"),
                new TZMap("Bangladesh Standard Time", "001", "Asia/Dhaka"),
                new TZMap("Bangladesh Standard Time", "BD", "Asia/Dhaka"),
                new TZMap("Bangladesh Standard Time", "BT", "Asia/Thimphu"),
                new TZMap("Canada Central Standard Time", "001", "America/Regina"),
                new TZMap("Canada Central Standard Time", "CA", "America/Regina America/Swift_Current"),
                new TZMap("Cape Verde Standard Time", "001", "Atlantic/Cape_Verde"),
                new TZMap("Cape Verde Standard Time", "CV", "Atlantic/Cape_Verde"),
                new TZMap("Cape Verde Standard Time", "ZZ", "Etc/GMT+1"),
                new TZMap("Caucasus Standard Time", "001", "Asia/Yerevan"),
                new TZMap("Caucasus Standard Time", "AM", "Asia/Yerevan"),
                new TZMap("Cen. Australia Standard Time", "001", "Australia/Adelaide"),
                new TZMap("Cen. Australia Standard Time", "AU", "Australia/Adelaide Australia/Broken_Hill"),
                new TZMap("Central America Standard Time", "001", "America/Guatemala"),
                new TZMap("Central America Standard Time", "BZ", "America/Belize"),
                new TZMap("Central America Standard Time", "CR", "America/Costa_Rica"),
                new TZMap("Central America Standard Time", "EC", "Pacific/Galapagos"),
                new TZMap("Central America Standard Time", "GT", "America/Guatemala"),
                new TZMap("Central America Standard Time", "HN", "America/Tegucigalpa"),
                new TZMap("Central America Standard Time", "NI", "America/Managua"),
                new TZMap("Central America Standard Time", "SV", "America/El_Salvador"),
                new TZMap("Central America Standard Time", "ZZ", "Etc/GMT+6"),
                new TZMap("Central Asia Standard Time", "001", "Asia/Almaty"),
                new TZMap("Central Asia Standard Time", "AQ", "Antarctica/Vostok"),
                new TZMap("Central Asia Standard Time", "IO", "Indian/Chagos"),
                new TZMap("Central Asia Standard Time", "KG", "Asia/Bishkek"),
                new TZMap("Central Asia Standard Time", "KZ", "Asia/Almaty Asia/Qyzylorda"),
                new TZMap("Central Asia Standard Time", "ZZ", "Etc/GMT-6"),
                new TZMap("Central Brazilian Standard Time", "001", "America/Cuiaba"),
                new TZMap("Central Brazilian Standard Time", "BR", "America/Cuiaba America/Campo_Grande"),
                new TZMap("Central Europe Standard Time", "001", "Europe/Budapest"),
                new TZMap("Central Europe Standard Time", "AL", "Europe/Tirane"),
                new TZMap("Central Europe Standard Time", "CZ", "Europe/Prague"),
                new TZMap("Central Europe Standard Time", "HU", "Europe/Budapest"),
                new TZMap("Central Europe Standard Time", "ME", "Europe/Podgorica"),
                new TZMap("Central Europe Standard Time", "RS", "Europe/Belgrade"),
                new TZMap("Central Europe Standard Time", "SI", "Europe/Ljubljana"),
                new TZMap("Central Europe Standard Time", "SK", "Europe/Bratislava"),
                new TZMap("Central European Standard Time", "001", "Europe/Warsaw"),
                new TZMap("Central European Standard Time", "BA", "Europe/Sarajevo"),
                new TZMap("Central European Standard Time", "HR", "Europe/Zagreb"),
                new TZMap("Central European Standard Time", "MK", "Europe/Skopje"),
                new TZMap("Central European Standard Time", "PL", "Europe/Warsaw"),
                new TZMap("Central Pacific Standard Time", "001", "Pacific/Guadalcanal"),
                new TZMap("Central Pacific Standard Time", "AQ", "Antarctica/Macquarie"),
                new TZMap("Central Pacific Standard Time", "FM", "Pacific/Ponape Pacific/Kosrae"),
                new TZMap("Central Pacific Standard Time", "NC", "Pacific/Noumea"),
                new TZMap("Central Pacific Standard Time", "SB", "Pacific/Guadalcanal"),
                new TZMap("Central Pacific Standard Time", "VU", "Pacific/Efate"),
                new TZMap("Central Pacific Standard Time", "ZZ", "Etc/GMT-11"),
                new TZMap("Central Standard Time", "001", "America/Chicago"),
                new TZMap("Central Standard Time", "CA", "America/Winnipeg America/Rainy_River America/Rankin_Inlet America/Resolute"),
                new TZMap("Central Standard Time", "MX", "America/Matamoros"),
                new TZMap("Central Standard Time", "US", "America/Chicago America/Indiana/Knox America/Indiana/Tell_City America/Menominee America/North_Dakota/Beulah America/North_Dakota/Center America/North_Dakota/New_Salem"),
                new TZMap("Central Standard Time", "ZZ", "CST6CDT"),
                new TZMap("Central Standard Time (Mexico)", "001", "America/Mexico_City"),
                new TZMap("Central Standard Time (Mexico)", "MX", "America/Mexico_City America/Bahia_Banderas America/Cancun America/Merida America/Monterrey"),
                new TZMap("China Standard Time", "001", "Asia/Shanghai"),
                new TZMap("China Standard Time", "CN", "Asia/Shanghai Asia/Chongqing Asia/Harbin Asia/Kashgar Asia/Urumqi"),
                new TZMap("China Standard Time", "HK", "Asia/Hong_Kong"),
                new TZMap("China Standard Time", "MO", "Asia/Macau"),
                new TZMap("Dateline Standard Time", "001", "Etc/GMT+12"),
                new TZMap("Dateline Standard Time", "ZZ", "Etc/GMT+12"),
                new TZMap("E. Africa Standard Time", "001", "Africa/Nairobi"),
                new TZMap("E. Africa Standard Time", "AQ", "Antarctica/Syowa"),
                new TZMap("E. Africa Standard Time", "DJ", "Africa/Djibouti"),
                new TZMap("E. Africa Standard Time", "ER", "Africa/Asmera"),
                new TZMap("E. Africa Standard Time", "ET", "Africa/Addis_Ababa"),
                new TZMap("E. Africa Standard Time", "KE", "Africa/Nairobi"),
                new TZMap("E. Africa Standard Time", "KM", "Indian/Comoro"),
                new TZMap("E. Africa Standard Time", "MG", "Indian/Antananarivo"),
                new TZMap("E. Africa Standard Time", "SD", "Africa/Khartoum"),
                new TZMap("E. Africa Standard Time", "SO", "Africa/Mogadishu"),
                new TZMap("E. Africa Standard Time", "SS", "Africa/Juba"),
                new TZMap("E. Africa Standard Time", "TZ", "Africa/Dar_es_Salaam"),
                new TZMap("E. Africa Standard Time", "UG", "Africa/Kampala"),
                new TZMap("E. Africa Standard Time", "YT", "Indian/Mayotte"),
                new TZMap("E. Africa Standard Time", "ZZ", "Etc/GMT-3"),
                new TZMap("E. Australia Standard Time", "001", "Australia/Brisbane"),
                new TZMap("E. Australia Standard Time", "AU", "Australia/Brisbane Australia/Lindeman"),
                new TZMap("E. Europe Standard Time", "001", "Asia/Nicosia"),
                new TZMap("E. Europe Standard Time", "CY", "Asia/Nicosia"),
                new TZMap("E. South America Standard Time", "001", "America/Sao_Paulo"),
                new TZMap("E. South America Standard Time", "BR", "America/Sao_Paulo"),
                new TZMap("Eastern Standard Time", "001", "America/New_York"),
                new TZMap("Eastern Standard Time", "BS", "America/Nassau"),
                new TZMap("Eastern Standard Time", "CA", "America/Toronto America/Iqaluit America/Montreal America/Nipigon America/Pangnirtung America/Thunder_Bay"),
                new TZMap("Eastern Standard Time", "TC", "America/Grand_Turk"),
                new TZMap("Eastern Standard Time", "US", "America/New_York America/Detroit America/Indiana/Petersburg America/Indiana/Vincennes America/Indiana/Winamac America/Kentucky/Monticello America/Louisville"),
                new TZMap("Eastern Standard Time", "ZZ", "EST5EDT"),
                new TZMap("Egypt Standard Time", "001", "Africa/Cairo"),
                new TZMap("Egypt Standard Time", "EG", "Africa/Cairo"),
                new TZMap("Egypt Standard Time", "PS", "Asia/Gaza Asia/Hebron"),
                new TZMap("Ekaterinburg Standard Time", "001", "Asia/Yekaterinburg"),
                new TZMap("Ekaterinburg Standard Time", "RU", "Asia/Yekaterinburg"),
                new TZMap("FLE Standard Time", "001", "Europe/Kiev"),
                new TZMap("FLE Standard Time", "AX", "Europe/Mariehamn"),
                new TZMap("FLE Standard Time", "BG", "Europe/Sofia"),
                new TZMap("FLE Standard Time", "EE", "Europe/Tallinn"),
                new TZMap("FLE Standard Time", "FI", "Europe/Helsinki"),
                new TZMap("FLE Standard Time", "LT", "Europe/Vilnius"),
                new TZMap("FLE Standard Time", "LV", "Europe/Riga"),
                new TZMap("FLE Standard Time", "UA", "Europe/Kiev Europe/Simferopol Europe/Uzhgorod Europe/Zaporozhye"),
                new TZMap("Fiji Standard Time", "001", "Pacific/Fiji"),
                new TZMap("Fiji Standard Time", "FJ", "Pacific/Fiji"),
                new TZMap("GMT Standard Time", "001", "Europe/London"),
                new TZMap("GMT Standard Time", "ES", "Atlantic/Canary"),
                new TZMap("GMT Standard Time", "FO", "Atlantic/Faeroe"),
                new TZMap("GMT Standard Time", "GB", "Europe/London"),
                new TZMap("GMT Standard Time", "GG", "Europe/Guernsey"),
                new TZMap("GMT Standard Time", "IE", "Europe/Dublin"),
                new TZMap("GMT Standard Time", "IM", "Europe/Isle_of_Man"),
                new TZMap("GMT Standard Time", "JE", "Europe/Jersey"),
                new TZMap("GMT Standard Time", "PT", "Europe/Lisbon Atlantic/Madeira"),
                new TZMap("GMT Standard Time", "PT", "Europe/Lisbon"),
                new TZMap("GTB Standard Time", "001", "Europe/Bucharest"),
                new TZMap("GTB Standard Time", "GR", "Europe/Athens"),
                new TZMap("GTB Standard Time", "MD", "Europe/Chisinau"),
                new TZMap("GTB Standard Time", "RO", "Europe/Bucharest"),
                new TZMap("Georgian Standard Time", "001", "Asia/Tbilisi"),
                new TZMap("Georgian Standard Time", "GE", "Asia/Tbilisi"),
                new TZMap("Greenland Standard Time", "001", "America/Godthab"),
                new TZMap("Greenland Standard Time", "GL", "America/Godthab"),
                new TZMap("Greenwich Standard Time", "001", "Atlantic/Reykjavik"),
                new TZMap("Greenwich Standard Time", "BF", "Africa/Ouagadougou"),
                new TZMap("Greenwich Standard Time", "CI", "Africa/Abidjan"),
                new TZMap("Greenwich Standard Time", "EH", "Africa/El_Aaiun"),
                new TZMap("Greenwich Standard Time", "GH", "Africa/Accra"),
                new TZMap("Greenwich Standard Time", "GM", "Africa/Banjul"),
                new TZMap("Greenwich Standard Time", "GN", "Africa/Conakry"),
                new TZMap("Greenwich Standard Time", "GW", "Africa/Bissau"),
                new TZMap("Greenwich Standard Time", "IS", "Atlantic/Reykjavik"),
                new TZMap("Greenwich Standard Time", "LR", "Africa/Monrovia"),
                new TZMap("Greenwich Standard Time", "ML", "Africa/Bamako"),
                new TZMap("Greenwich Standard Time", "MR", "Africa/Nouakchott"),
                new TZMap("Greenwich Standard Time", "SH", "Atlantic/St_Helena"),
                new TZMap("Greenwich Standard Time", "SL", "Africa/Freetown"),
                new TZMap("Greenwich Standard Time", "SN", "Africa/Dakar"),
                new TZMap("Greenwich Standard Time", "ST", "Africa/Sao_Tome"),
                new TZMap("Greenwich Standard Time", "TG", "Africa/Lome"),
                new TZMap("Hawaiian Standard Time", "001", "Pacific/Honolulu"),
                new TZMap("Hawaiian Standard Time", "CK", "Pacific/Rarotonga"),
                new TZMap("Hawaiian Standard Time", "PF", "Pacific/Tahiti"),
                new TZMap("Hawaiian Standard Time", "TK", "Pacific/Fakaofo"),
                new TZMap("Hawaiian Standard Time", "UM", "Pacific/Johnston"),
                new TZMap("Hawaiian Standard Time", "US", "Pacific/Honolulu"),
                new TZMap("Hawaiian Standard Time", "ZZ", "Etc/GMT+10"),
                new TZMap("India Standard Time", "001", "Asia/Calcutta"),
                new TZMap("India Standard Time", "IN", "Asia/Calcutta"),
                new TZMap("Iran Standard Time", "001", "Asia/Tehran"),
                new TZMap("Iran Standard Time", "IR", "Asia/Tehran"),
                new TZMap("Israel Standard Time", "001", "Asia/Jerusalem"),
                new TZMap("Israel Standard Time", "IL", "Asia/Jerusalem"),
                new TZMap("Jordan Standard Time", "001", "Asia/Amman"),
                new TZMap("Jordan Standard Time", "JO", "Asia/Amman"),
                new TZMap("Kaliningrad Standard Time", "001", "Europe/Kaliningrad"),
                new TZMap("Kaliningrad Standard Time", "BY", "Europe/Minsk"),
                new TZMap("Kaliningrad Standard Time", "RU", "Europe/Kaliningrad"),
                new TZMap("Korea Standard Time", "001", "Asia/Seoul"),
                new TZMap("Korea Standard Time", "KP", "Asia/Pyongyang"),
                new TZMap("Korea Standard Time", "KR", "Asia/Seoul"),
                new TZMap("Magadan Standard Time", "001", "Asia/Magadan"),
                new TZMap("Magadan Standard Time", "RU", "Asia/Magadan Asia/Anadyr Asia/Kamchatka"),
                new TZMap("Mauritius Standard Time", "001", "Indian/Mauritius"),
                new TZMap("Mauritius Standard Time", "MU", "Indian/Mauritius"),
                new TZMap("Mauritius Standard Time", "RE", "Indian/Reunion"),
                new TZMap("Mauritius Standard Time", "SC", "Indian/Mahe"),
                new TZMap("Middle East Standard Time", "001", "Asia/Beirut"),
                new TZMap("Middle East Standard Time", "LB", "Asia/Beirut"),
                new TZMap("Montevideo Standard Time", "001", "America/Montevideo"),
                new TZMap("Montevideo Standard Time", "UY", "America/Montevideo"),
                new TZMap("Morocco Standard Time", "001", "Africa/Casablanca"),
                new TZMap("Morocco Standard Time", "MA", "Africa/Casablanca"),
                new TZMap("Mountain Standard Time", "001", "America/Denver"),
                new TZMap("Mountain Standard Time", "CA", "America/Edmonton America/Cambridge_Bay America/Inuvik America/Yellowknife"),
                new TZMap("Mountain Standard Time", "MX", "America/Ojinaga"),
                new TZMap("Mountain Standard Time", "US", "America/Denver America/Boise America/Shiprock"),
                new TZMap("Mountain Standard Time", "ZZ", "MST7MDT"),
                new TZMap("Mountain Standard Time (Mexico)", "001", "America/Chihuahua"),
                new TZMap("Mountain Standard Time (Mexico)", "MX", "America/Chihuahua America/Mazatlan"),
                new TZMap("Myanmar Standard Time", "001", "Asia/Rangoon"),
                new TZMap("Myanmar Standard Time", "CC", "Indian/Cocos"),
                new TZMap("Myanmar Standard Time", "MM", "Asia/Rangoon"),
                new TZMap("N. Central Asia Standard Time", "001", "Asia/Novosibirsk"),
                new TZMap("N. Central Asia Standard Time", "RU", "Asia/Novosibirsk Asia/Novokuznetsk Asia/Omsk"),
                new TZMap("Namibia Standard Time", "001", "Africa/Windhoek"),
                new TZMap("Namibia Standard Time", "NA", "Africa/Windhoek"),
                new TZMap("Nepal Standard Time", "001", "Asia/Katmandu"),
                new TZMap("Nepal Standard Time", "NP", "Asia/Katmandu"),
                new TZMap("New Zealand Standard Time", "001", "Pacific/Auckland"),
                new TZMap("New Zealand Standard Time", "AQ", "Antarctica/South_Pole Antarctica/McMurdo"),
                new TZMap("New Zealand Standard Time", "NZ", "Pacific/Auckland"),
                new TZMap("Newfoundland Standard Time", "001", "America/St_Johns"),
                new TZMap("Newfoundland Standard Time", "CA", "America/St_Johns"),
                new TZMap("North Asia East Standard Time", "001", "Asia/Irkutsk"),
                new TZMap("North Asia East Standard Time", "RU", "Asia/Irkutsk"),
                new TZMap("North Asia Standard Time", "001", "Asia/Krasnoyarsk"),
                new TZMap("North Asia Standard Time", "RU", "Asia/Krasnoyarsk"),
                new TZMap("Pacific SA Standard Time", "001", "America/Santiago"),
                new TZMap("Pacific SA Standard Time", "AQ", "Antarctica/Palmer"),
                new TZMap("Pacific SA Standard Time", "CL", "America/Santiago"),
                new TZMap("Pacific Standard Time", "001", "America/Los_Angeles"),
                new TZMap("Pacific Standard Time", "CA", "America/Vancouver America/Dawson America/Whitehorse"),
                new TZMap("Pacific Standard Time", "MX", "America/Tijuana"),
                new TZMap("Pacific Standard Time", "US", "America/Los_Angeles"),
                new TZMap("Pacific Standard Time", "ZZ", "PST8PDT"),
                new TZMap("Pacific Standard Time (Mexico)", "001", "America/Santa_Isabel"),
                new TZMap("Pacific Standard Time (Mexico)", "MX", "America/Santa_Isabel"),
                new TZMap("Pakistan Standard Time", "001", "Asia/Karachi"),
                new TZMap("Pakistan Standard Time", "PK", "Asia/Karachi"),
                new TZMap("Paraguay Standard Time", "001", "America/Asuncion"),
                new TZMap("Paraguay Standard Time", "PY", "America/Asuncion"),
                new TZMap("Romance Standard Time", "001", "Europe/Paris"),
                new TZMap("Romance Standard Time", "BE", "Europe/Brussels"),
                new TZMap("Romance Standard Time", "DK", "Europe/Copenhagen"),
                new TZMap("Romance Standard Time", "ES", "Europe/Madrid"),
                new TZMap("Romance Standard Time", "ES", "Europe/Madrid Africa/Ceuta"),
                new TZMap("Romance Standard Time", "FR", "Europe/Paris"),
                new TZMap("Russian Standard Time", "001", "Europe/Moscow"),
                new TZMap("Russian Standard Time", "RU", "Europe/Moscow Europe/Samara Europe/Volgograd"),
                new TZMap("SA Eastern Standard Time", "001", "America/Cayenne"),
                new TZMap("SA Eastern Standard Time", "AQ", "Antarctica/Rothera"),
                new TZMap("SA Eastern Standard Time", "BR", "America/Fortaleza America/Araguaina America/Belem America/Maceio America/Recife America/Santarem"),
                new TZMap("SA Eastern Standard Time", "GF", "America/Cayenne"),
                new TZMap("SA Eastern Standard Time", "SR", "America/Paramaribo"),
                new TZMap("SA Eastern Standard Time", "ZZ", "Etc/GMT+3"),
                new TZMap("SA Pacific Standard Time", "001", "America/Bogota"),
                new TZMap("SA Pacific Standard Time", "CA", "America/Coral_Harbour"),
                new TZMap("SA Pacific Standard Time", "CO", "America/Bogota"),
                new TZMap("SA Pacific Standard Time", "EC", "America/Guayaquil"),
                new TZMap("SA Pacific Standard Time", "HT", "America/Port-au-Prince"),
                new TZMap("SA Pacific Standard Time", "JM", "America/Jamaica"),
                new TZMap("SA Pacific Standard Time", "KY", "America/Cayman"),
                new TZMap("SA Pacific Standard Time", "PA", "America/Panama"),
                new TZMap("SA Pacific Standard Time", "PE", "America/Lima"),
                new TZMap("SA Pacific Standard Time", "ZZ", "Etc/GMT+5"),
                new TZMap("SA Western Standard Time", "001", "America/La_Paz"),
                new TZMap("SA Western Standard Time", "AG", "America/Antigua"),
                new TZMap("SA Western Standard Time", "AI", "America/Anguilla"),
                new TZMap("SA Western Standard Time", "AW", "America/Aruba"),
                new TZMap("SA Western Standard Time", "BB", "America/Barbados"),
                new TZMap("SA Western Standard Time", "BL", "America/St_Barthelemy"),
                new TZMap("SA Western Standard Time", "BO", "America/La_Paz"),
                new TZMap("SA Western Standard Time", "BR", "America/Manaus America/Boa_Vista America/Eirunepe America/Porto_Velho America/Rio_Branco"),
                new TZMap("SA Western Standard Time", "CA", "America/Blanc-Sablon"),
                new TZMap("SA Western Standard Time", "CW", "America/Curacao"),
                new TZMap("SA Western Standard Time", "DM", "America/Dominica"),
                new TZMap("SA Western Standard Time", "DO", "America/Santo_Domingo"),
                new TZMap("SA Western Standard Time", "GD", "America/Grenada"),
                new TZMap("SA Western Standard Time", "GP", "America/Guadeloupe"),
                new TZMap("SA Western Standard Time", "GY", "America/Guyana"),
                new TZMap("SA Western Standard Time", "KN", "America/St_Kitts"),
                new TZMap("SA Western Standard Time", "LC", "America/St_Lucia"),
                new TZMap("SA Western Standard Time", "MF", "America/Marigot"),
                new TZMap("SA Western Standard Time", "MQ", "America/Martinique"),
                new TZMap("SA Western Standard Time", "MS", "America/Montserrat"),
                new TZMap("SA Western Standard Time", "PR", "America/Puerto_Rico"),
                new TZMap("SA Western Standard Time", "TT", "America/Port_of_Spain"),
                new TZMap("SA Western Standard Time", "VC", "America/St_Vincent"),
                new TZMap("SA Western Standard Time", "VG", "America/Tortola"),
                new TZMap("SA Western Standard Time", "VI", "America/St_Thomas"),
                new TZMap("SA Western Standard Time", "ZZ", "Etc/GMT+4"),
                new TZMap("SE Asia Standard Time", "001", "Asia/Bangkok"),
                new TZMap("SE Asia Standard Time", "AQ", "Antarctica/Davis"),
                new TZMap("SE Asia Standard Time", "CX", "Indian/Christmas"),
                new TZMap("SE Asia Standard Time", "ID", "Asia/Jakarta Asia/Pontianak"),
                new TZMap("SE Asia Standard Time", "ID", "Asia/Jakarta"),
                new TZMap("SE Asia Standard Time", "KH", "Asia/Phnom_Penh"),
                new TZMap("SE Asia Standard Time", "LA", "Asia/Vientiane"),
                new TZMap("SE Asia Standard Time", "MN", "Asia/Hovd"),
                new TZMap("SE Asia Standard Time", "TH", "Asia/Bangkok"),
                new TZMap("SE Asia Standard Time", "VN", "Asia/Saigon"),
                new TZMap("SE Asia Standard Time", "ZZ", "Etc/GMT-7"),
                new TZMap("Samoa Standard Time", "001", "Pacific/Apia"),
                new TZMap("Samoa Standard Time", "WS", "Pacific/Apia"),
                new TZMap("Singapore Standard Time", "001", "Asia/Singapore"),
                new TZMap("Singapore Standard Time", "BN", "Asia/Brunei"),
                new TZMap("Singapore Standard Time", "ID", "Asia/Makassar"),
                new TZMap("Singapore Standard Time", "MY", "Asia/Kuala_Lumpur Asia/Kuching"),
                new TZMap("Singapore Standard Time", "PH", "Asia/Manila"),
                new TZMap("Singapore Standard Time", "SG", "Asia/Singapore"),
                new TZMap("Singapore Standard Time", "ZZ", "Etc/GMT-8"),
                new TZMap("South Africa Standard Time", "001", "Africa/Johannesburg"),
                new TZMap("South Africa Standard Time", "BI", "Africa/Bujumbura"),
                new TZMap("South Africa Standard Time", "BW", "Africa/Gaborone"),
                new TZMap("South Africa Standard Time", "CD", "Africa/Lubumbashi"),
                new TZMap("South Africa Standard Time", "LS", "Africa/Maseru"),
                new TZMap("South Africa Standard Time", "LY", "Africa/Tripoli"),
                new TZMap("South Africa Standard Time", "MW", "Africa/Blantyre"),
                new TZMap("South Africa Standard Time", "MZ", "Africa/Maputo"),
                new TZMap("South Africa Standard Time", "RW", "Africa/Kigali"),
                new TZMap("South Africa Standard Time", "SZ", "Africa/Mbabane"),
                new TZMap("South Africa Standard Time", "ZA", "Africa/Johannesburg"),
                new TZMap("South Africa Standard Time", "ZM", "Africa/Lusaka"),
                new TZMap("South Africa Standard Time", "ZW", "Africa/Harare"),
                new TZMap("South Africa Standard Time", "ZZ", "Etc/GMT-2"),
                new TZMap("Sri Lanka Standard Time", "001", "Asia/Colombo"),
                new TZMap("Sri Lanka Standard Time", "LK", "Asia/Colombo"),
                new TZMap("Syria Standard Time", "001", "Asia/Damascus"),
                new TZMap("Syria Standard Time", "SY", "Asia/Damascus"),
                new TZMap("Taipei Standard Time", "001", "Asia/Taipei"),
                new TZMap("Taipei Standard Time", "TW", "Asia/Taipei"),
                new TZMap("Tasmania Standard Time", "001", "Australia/Hobart"),
                new TZMap("Tasmania Standard Time", "AU", "Australia/Hobart Australia/Currie"),
                new TZMap("Tokyo Standard Time", "001", "Asia/Tokyo"),
                new TZMap("Tokyo Standard Time", "ID", "Asia/Jayapura"),
                new TZMap("Tokyo Standard Time", "JP", "Asia/Tokyo"),
                new TZMap("Tokyo Standard Time", "PW", "Pacific/Palau"),
                new TZMap("Tokyo Standard Time", "TL", "Asia/Dili"),
                new TZMap("Tokyo Standard Time", "ZZ", "Etc/GMT-9"),
                new TZMap("Tonga Standard Time", "001", "Pacific/Tongatapu"),
                new TZMap("Tonga Standard Time", "KI", "Pacific/Enderbury"),
                new TZMap("Tonga Standard Time", "TO", "Pacific/Tongatapu"),
                new TZMap("Tonga Standard Time", "ZZ", "Etc/GMT-13"),
                new TZMap("Turkey Standard Time", "001", "Europe/Istanbul"),
                new TZMap("Turkey Standard Time", "TR", "Europe/Istanbul"),
                new TZMap("US Eastern Standard Time", "001", "America/Indianapolis"),
                new TZMap("US Eastern Standard Time", "US", "America/Indianapolis America/Indiana/Marengo America/Indiana/Vevay"),
                new TZMap("US Mountain Standard Time", "001", "America/Phoenix"),
                new TZMap("US Mountain Standard Time", "CA", "America/Dawson_Creek"),
                new TZMap("US Mountain Standard Time", "MX", "America/Hermosillo"),
                new TZMap("US Mountain Standard Time", "US", "America/Phoenix"),
                new TZMap("US Mountain Standard Time", "ZZ", "Etc/GMT+7"),
                new TZMap("UTC", "001", "Etc/GMT"),
                new TZMap("UTC", "GL", "America/Danmarkshavn"),
                new TZMap("UTC", "ZZ", "Etc/GMT"),
                new TZMap("UTC+12", "001", "Etc/GMT-12"),
                new TZMap("UTC+12", "KI", "Pacific/Tarawa"),
                new TZMap("UTC+12", "MH", "Pacific/Majuro Pacific/Kwajalein"),
                new TZMap("UTC+12", "NR", "Pacific/Nauru"),
                new TZMap("UTC+12", "TV", "Pacific/Funafuti"),
                new TZMap("UTC+12", "UM", "Pacific/Wake"),
                new TZMap("UTC+12", "WF", "Pacific/Wallis"),
                new TZMap("UTC+12", "ZZ", "Etc/GMT-12"),
                new TZMap("UTC-02", "001", "Etc/GMT+2"),
                new TZMap("UTC-02", "BR", "America/Noronha"),
                new TZMap("UTC-02", "GS", "Atlantic/South_Georgia"),
                new TZMap("UTC-02", "ZZ", "Etc/GMT+2"),
                new TZMap("UTC-11", "001", "Etc/GMT+11"),
                new TZMap("UTC-11", "AS", "Pacific/Pago_Pago"),
                new TZMap("UTC-11", "NU", "Pacific/Niue"),
                new TZMap("UTC-11", "UM", "Pacific/Midway"),
                new TZMap("UTC-11", "ZZ", "Etc/GMT+11"),
                new TZMap("Ulaanbaatar Standard Time", "001", "Asia/Ulaanbaatar"),
                new TZMap("Ulaanbaatar Standard Time", "MN", "Asia/Ulaanbaatar Asia/Choibalsan"),
                new TZMap("Venezuela Standard Time", "001", "America/Caracas"),
                new TZMap("Venezuela Standard Time", "VE", "America/Caracas"),
                new TZMap("Vladivostok Standard Time", "001", "Asia/Vladivostok"),
                new TZMap("Vladivostok Standard Time", "RU", "Asia/Vladivostok Asia/Sakhalin"),
                new TZMap("W. Australia Standard Time", "001", "Australia/Perth"),
                new TZMap("W. Australia Standard Time", "AQ", "Antarctica/Casey"),
                new TZMap("W. Australia Standard Time", "AU", "Australia/Perth"),
                new TZMap("W. Central Africa Standard Time", "001", "Africa/Lagos"),
                new TZMap("W. Central Africa Standard Time", "AO", "Africa/Luanda"),
                new TZMap("W. Central Africa Standard Time", "BJ", "Africa/Porto-Novo"),
                new TZMap("W. Central Africa Standard Time", "CD", "Africa/Kinshasa"),
                new TZMap("W. Central Africa Standard Time", "CF", "Africa/Bangui"),
                new TZMap("W. Central Africa Standard Time", "CG", "Africa/Brazzaville"),
                new TZMap("W. Central Africa Standard Time", "CM", "Africa/Douala"),
                new TZMap("W. Central Africa Standard Time", "DZ", "Africa/Algiers"),
                new TZMap("W. Central Africa Standard Time", "GA", "Africa/Libreville"),
                new TZMap("W. Central Africa Standard Time", "GQ", "Africa/Malabo"),
                new TZMap("W. Central Africa Standard Time", "NE", "Africa/Niamey"),
                new TZMap("W. Central Africa Standard Time", "NG", "Africa/Lagos"),
                new TZMap("W. Central Africa Standard Time", "TD", "Africa/Ndjamena"),
                new TZMap("W. Central Africa Standard Time", "TN", "Africa/Tunis"),
                new TZMap("W. Central Africa Standard Time", "ZZ", "Etc/GMT-1"),
                new TZMap("W. Europe Standard Time", "001", "Europe/Berlin"),
                new TZMap("W. Europe Standard Time", "AD", "Europe/Andorra"),
                new TZMap("W. Europe Standard Time", "AT", "Europe/Vienna"),
                new TZMap("W. Europe Standard Time", "CH", "Europe/Zurich"),
                new TZMap("W. Europe Standard Time", "DE", "Europe/Berlin"),
                new TZMap("W. Europe Standard Time", "GI", "Europe/Gibraltar"),
                new TZMap("W. Europe Standard Time", "IT", "Europe/Rome"),
                new TZMap("W. Europe Standard Time", "LI", "Europe/Vaduz"),
                new TZMap("W. Europe Standard Time", "LU", "Europe/Luxembourg"),
                new TZMap("W. Europe Standard Time", "MC", "Europe/Monaco"),
                new TZMap("W. Europe Standard Time", "MT", "Europe/Malta"),
                new TZMap("W. Europe Standard Time", "NL", "Europe/Amsterdam"),
                new TZMap("W. Europe Standard Time", "NO", "Europe/Oslo"),
                new TZMap("W. Europe Standard Time", "SE", "Europe/Stockholm"),
                new TZMap("W. Europe Standard Time", "SJ", "Arctic/Longyearbyen"),
                new TZMap("W. Europe Standard Time", "SM", "Europe/San_Marino"),
                new TZMap("W. Europe Standard Time", "VA", "Europe/Vatican"),
                new TZMap("West Asia Standard Time", "001", "Asia/Tashkent"),
                new TZMap("West Asia Standard Time", "AQ", "Antarctica/Mawson"),
                new TZMap("West Asia Standard Time", "KZ", "Asia/Oral Asia/Aqtau Asia/Aqtobe"),
                new TZMap("West Asia Standard Time", "MV", "Indian/Maldives"),
                new TZMap("West Asia Standard Time", "TF", "Indian/Kerguelen"),
                new TZMap("West Asia Standard Time", "TJ", "Asia/Dushanbe"),
                new TZMap("West Asia Standard Time", "TM", "Asia/Ashgabat"),
                new TZMap("West Asia Standard Time", "UZ", "Asia/Tashkent Asia/Samarkand"),
                new TZMap("West Asia Standard Time", "ZZ", "Etc/GMT-5"),
                new TZMap("West Pacific Standard Time", "001", "Pacific/Port_Moresby"),
                new TZMap("West Pacific Standard Time", "AQ", "Antarctica/DumontDUrville"),
                new TZMap("West Pacific Standard Time", "FM", "Pacific/Truk"),
                new TZMap("West Pacific Standard Time", "GU", "Pacific/Guam"),
                new TZMap("West Pacific Standard Time", "MP", "Pacific/Saipan"),
                new TZMap("West Pacific Standard Time", "PG", "Pacific/Port_Moresby"),
                new TZMap("West Pacific Standard Time", "ZZ", "Etc/GMT-10"),
                new TZMap("Yakutsk Standard Time", "001", "Asia/Yakutsk"),
                new TZMap("Yakutsk Standard Time", "RU", "Asia/Yakutsk"),
            };
        }

        // Source : https://github.com/unicode-org/cldr/blob/master/common/supplemental/windowsZones.xml
        private class TZMap
        {
            /// <summary>
            /// Stores the three values as given. No splitting, trimming or checking happens here,
            /// so spacing inside tzid must be single spaces for the split in the constructor to
            /// give clean names.
            /// </summary>
            public TZMap(string windows, string region,string tzid)
            {
                // Used as the key of both lookups keyed by Windows name, and compared exactly with
                // the first system Id in the naming test.
                Windows = windows;
                // Region is read only to find the "001" row of a Windows name.
                Region = region;
                Tzid = tzid;
            }
            /// <summary>
            /// Repeated across the rows of one group, so any lookup keyed on it receives several
            /// rows for one name.
            /// </summary>
            public string Windows;
            public string Region;

            /// <summary>
            /// May hold several IANA names separated by single spaces. Only _IanaToWindowsName
            /// splits them; _WindowsToIanaName keeps the string whole.
            /// </summary>
            public string Tzid; // CLDR time zone ids
        }

    }
}
