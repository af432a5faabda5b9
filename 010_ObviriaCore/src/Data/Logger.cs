/*
 * Collects log messages from static calls and sends each one to an append-only file, subscribers,
 * trace output, a coloured console, an in-memory newest-first list and an optional database
 * storer. The public Error, Debug, Info and Verbose methods build a LoggerItem and pass it to the
 * private Log. Log writes the file first for every level, then applies OutputLevel to all the
 * other outputs. Next to logging, it keeps named counters and numeric measurements in lock-guarded
 * dictionaries. WaitInLobbyCounterAsync polls these counters to hold callers back, and the report
 * methods render them as text or HTML. File helpers name dated log files and delete old ones, and
 * a small dictionary holds string key/value pairs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace Obviria.Core.Data
{
    public static class Logger
    {
        /// <summary>
        /// Signature of the single callback installed by SetDelegate; it receives the formatted
        /// line and its level.
        /// </summary>
        public delegate void DelegateLog(string text, LoggerItem.LoggerType type);

        /// <summary>
        /// Only one delegate is held, and SetDelegate replaces it, unlike Logged, which can have
        /// many subscribers. Null means no callback.
        /// </summary>
        private static DelegateLog _DelegateLog = null;
        /// <summary>
        /// Shared by the file append and the console write, so lines from different threads do not
        /// interleave in either output.
        /// </summary>
        private static object _Lock = new object();
        private static Process _Proc = Process.GetCurrentProcess();

        /// <summary>
        /// Raised with the formatted line for every item at or above OutputLevel. An exception
        /// thrown by a handler is caught in Log and skips the remaining outputs for that item.
        /// </summary>
        public static event Action<string> Logged;

        /// <summary>
        /// When true, items that pass OutputLevel are also sent to System.Diagnostics.Trace, mapped
        /// by level.
        /// </summary>
        public static bool UserWebSiteLogging { get; set; } = false;

        /// <summary>
        /// Newest item is at index 0; every access except ToStringWeb locks on the list itself.
        /// </summary>
        private static List<LoggerItem> _Items { get; set; }
        public static string Type { get; set; } = null;

        /// <summary>
        /// Cap on the in-memory list; each Log call removes at most one oldest item once the count
        /// goes above it.
        /// </summary>
        public static int MaxNumberOfItems { get; set; } = 1000;

        /// <summary>
        /// Null or empty turns file output off; otherwise every item, whatever its level, is
        /// appended to this path.
        /// </summary>
        public static string LogFileName { get; set; } = null;
        /// <summary>
        /// Masked to the non-negative int range so it can be compared with LoggerItem.Tick, which
        /// is masked the same way.
        /// </summary>
        public static long TickAtStart { get; private set; } = Environment.TickCount & int.MaxValue;
        public static DateTime DateAtStart { get; private set; }
        public static IDBStorer DBStorer { get; set; } = null;
        /// <summary>
        /// Items below this level go only to the file; levels run from Verbose=0 up to Error=4 as
        /// declared in LoggerItem.
        /// </summary>
        public static LoggerItem.LoggerType OutputLevel { get; set; }

        static Logger()
        {
            _Items = new List<LoggerItem>();
            DateAtStart = DateTime.UtcNow;

            // With Debug as the default, Verbose items reach the file but no other output until
            // the level is lowered.
            OutputLevel = LoggerItem.LoggerType.Debug;
            // Console output is switched on only when a "c:" directory exists the first time the
            // class is used.
            _LogToConsole = Directory.Exists("c:");
        }

        /// <summary>
        /// Remembered so that two progress lines in a row can be detected.
        /// </summary>
        static LoggerItem _PreviousConsoleItem = null;
        private static bool _LogToConsole;

        /// <summary>
        /// Any exception thrown in here, for example by a Logged handler, the delegate or DBStorer,
        /// is swallowed, and the outputs that come after it are skipped for that item.
        /// </summary>
        private static void Log(LoggerItem item)
        {
            try
            {
                // Formatted once as elapsed time plus text, then reused for every output.
                var strItem = item.ToString();

                // LOG TO FILE IF ONE LogFileName available
                if (!string.IsNullOrEmpty(LogFileName))
                {
                    lock (_Lock)
                    {
                        try
                        {
                            // Opens, appends and closes the file for each item, so no handle is
                            // kept between calls; a missing folder or a locked file loses only
                            // this line.
                            using (StreamWriter w = File.AppendText(LogFileName))
                            { w.WriteLine(strItem); w.Flush(); }
                        }
                        catch
                        {
                            // (File is not there or it is write protected)
                        }
                    }
                }

                // LOG TO CONSOLE
                if ((int)item.Type >= (int)OutputLevel)
                {
                    // Everything from here on is gated by OutputLevel. For example, with
                    // OutputLevel Info, a Debug item (1 < 2) stops after the file write.
                    Logged?.Invoke(strItem);
                    if (_DelegateLog != null)
                    {
                        _DelegateLog(strItem, item.Type);
                    }

                    if (UserWebSiteLogging)
                    {
                        // Verbose and Debug share plain WriteLine, since Trace offers dedicated
                        // calls only for information, warning and error.
                        switch (item.Type)
                        {
                            case LoggerItem.LoggerType.Verbose:
                            case LoggerItem.LoggerType.Debug:
                                Trace.WriteLine(strItem);
                                break;

                            case LoggerItem.LoggerType.Info:
                                Trace.TraceInformation(strItem);
                                break;

                            case LoggerItem.LoggerType.Warning:
                                Trace.TraceWarning(strItem);
                                break;

                            case LoggerItem.LoggerType.Error:
                                Trace.TraceError(strItem);
                                break;
                        }
                    }

                    if (_LogToConsole)
                    {
                        // A text that starts with '#' and has at least one more character counts
                        // as a progress line.
                        bool isCurrentProgress = false;
                        if (item.Text.Length > 1 && item.Text[0] == '#')
                        {
                            isCurrentProgress = true;
                        }

                        bool isPreviousWasProgress = false;
                        if (_PreviousConsoleItem != null && _PreviousConsoleItem.Text.Length > 1 && _PreviousConsoleItem.Text[0] == '#')
                        {
                            isPreviousWasProgress = true;
                        }
                        _PreviousConsoleItem = item;

                        // For two progress lines in a row, moving the cursor up one row makes the
                        // new line overwrite the previous one. The try/catch covers consoles whose
                        // cursor cannot be moved, such as redirected output.
                        if (isPreviousWasProgress && isCurrentProgress)
                        {
                            try
                            {
                                Console.CursorTop--;
                            }
                            catch
                            {
                            }
                        }

                        // Colours are chosen per level and stay set after the write.
                        switch (item.Type)
                        {
                            case LoggerItem.LoggerType.Verbose:
                                Console.ForegroundColor = ConsoleColor.Cyan;
                                Console.BackgroundColor = ConsoleColor.Black;
                                break;

                            case LoggerItem.LoggerType.Debug:
                                Console.ForegroundColor = ConsoleColor.Gray;
                                Console.BackgroundColor = ConsoleColor.Black;
                                break;

                            case LoggerItem.LoggerType.Info:

                                Console.ForegroundColor = ConsoleColor.White;
                                Console.BackgroundColor = ConsoleColor.Black;
                                break;

                            case LoggerItem.LoggerType.Warning:

                                Console.ForegroundColor = ConsoleColor.Black;
                                Console.BackgroundColor = ConsoleColor.Yellow;
                                break;

                            case LoggerItem.LoggerType.Error:
                                Console.ForegroundColor = ConsoleColor.White;
                                Console.BackgroundColor = ConsoleColor.Red;
                                break;
                        }
                        lock (_Lock)
                        {
                            Console.WriteLine(strItem);
                        }
                    }

                    //Save in memory as last items
                    lock (_Items)
                    {
                        // Inserting at index 0 keeps the list newest first. For example, with
                        // MaxNumberOfItems 1000, the 1001st insert drops the item at index 1000,
                        // the oldest one.
                        _Items.Insert(0, item);
                        if (_Items.Count > Logger.MaxNumberOfItems)
                            _Items.RemoveAt(_Items.Count - 1);
                    }

                    // Save in DB
                    if (Logger.DBStorer != null)
                    {
                        // The timestamp is rebuilt from the start date plus the elapsed ticks
                        // instead of reading the clock. For example, TickAtStart 1000 and tickNow
                        // 61000 give DateAtStart + 60 s. The masked difference stays right after
                        // the tick wraps.
                        var tickNow = Environment.TickCount & int.MaxValue;

                        var nbMs = (tickNow - Logger.TickAtStart) & int.MaxValue;
                        var span = new TimeSpan(nbMs * TimeSpan.TicksPerMillisecond);
                        DateTime dt = Logger.DateAtStart + span;
                        // The level is stored by its enum name, for example "Warning".
                        Logger.DBStorer.AddToLog(item.Text, item.Type.ToString(), dt);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces any earlier delegate; passing null turns the callback off.
        /// </summary>
        public static void SetDelegate(DelegateLog delegateLog)
        {
            _DelegateLog = delegateLog;
        }

        /// <summary>
        /// The wrapper is built over a copy taken under the lock, so Log can go on meanwhile.
        /// </summary>
        public static ReadOnlyCollection<LoggerItem> Items
        {
            get
            {
                ReadOnlyCollection<LoggerItem> roc = null;
                lock (_Items)
                {
                    try
                    {
                        // Items come out newest first; if the copy throws, the property returns
                        // null.
                        roc = new ReadOnlyCollection<LoggerItem>(_Items.ToList());
                    }
                    catch
                    {
                        roc = null;
                    }
                }
                return roc;
            }
        }

        #region LOG INFO/DEBUG/ERROR
        /// <summary>
        /// Each Error overload creates its StackTrace itself, so frame 1 in LogError is the method
        /// that called Error. Of the caller-info values, only the line number is passed on.
        /// </summary>
        public static void Error(string text, Exception e,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            LogError(new StackTrace(), sourceLineNumber, text, e);
        }

        public static void Error(string text = "NON DOCUMENTED ERROR",
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            LogError(new StackTrace(), sourceLineNumber, text, null);
        }

        public static void Error(Exception e,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            LogError(new StackTrace(), sourceLineNumber, null, e);
        }

        /// <summary>
        /// Writes one Error item with the text and the calling location, then a second one with the
        /// exception message when an exception is given; the exception's stack trace is not logged.
        /// Example: Error("Timeout", ex) called from Worker.Run gives "ERROR: Timeout in
        /// Worker.Run" followed by ex.Message.
        /// </summary>
        private static void LogError(StackTrace stackTrace, int sourceLineNumber, string text, Exception e)
        {
            try
            {
                string where = "";
                if (stackTrace != null && stackTrace.FrameCount > 0)
                {
                    // Frame 0 is the public Error overload that created the trace, and frame 1 is
                    // its caller.
                    StackFrame sf = stackTrace.GetFrame(1);
                    string mName = sf.GetMethod().Name;

                    // Without a declaring type, where stays empty and no location is appended.
                    if (sf.GetMethod().DeclaringType != null)
                    {
                        string dName = sf.GetMethod().DeclaringType.Name;
                        where = "in " + dName + "." + mName;
                    }
                }

                StringBuilder message = new StringBuilder();
                message.Append("ERROR: ");
                
                if (!string.IsNullOrEmpty(text))
                {
                    message.Append(text);
                    message.Append(" ");
                }
                else
                {
                    // Reached for null or empty text, including the Error(Exception) overload,
                    // which passes null.
                    message.Append("[Error text not specified]");
                    message.Append(" ");
                }

                if (!string.IsNullOrEmpty(where))
                {
                    message.Append(where);
                }

                Logger.Log(new LoggerItem(message.ToString(), LoggerItem.LoggerType.Error));
                if (e!=null)
                Logger.Log(new LoggerItem(e.Message, LoggerItem.LoggerType.Error));

            }
            catch
            {
            }
        }

        /// <summary>
        /// The text is logged as it is, so braces need no escaping; the params overload below
        /// always runs string.Format.
        /// </summary>
        public static void Debug(string text)
        {
            try
            {
                Logger.Log(new LoggerItem(text, LoggerItem.LoggerType.Debug));
            }
            catch
            {
            }
        }

        public static void Debug(string format, params object[] args)
        {
            try
            {
                // Placeholders in format must match args. A FormatException is caught and the
                // message is dropped.
                Logger.Log(new LoggerItem(string.Format(format, args), LoggerItem.LoggerType.Debug));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocks until a line is read from the console, then ends the process with exit code -1.
        /// </summary>
        public static void PressEnterAndExit()
        {
            Logger.Info("App will exit. Press Enter");
            Console.ReadLine();
            Environment.Exit(-1);
        }

        public static void Info(string format, params object[] args)
        {
            try
            {
                string txt = String.Empty;
                if (args == null || args.Length == 0)
                {
                    txt = format; //in case of CSV info logging we dont want to risk problem with { } to be threat as args and it that case having no argument
                }
                else
                {
                    txt = string.Format(format, args);
                }
                Logger.Log(new LoggerItem(txt, LoggerItem.LoggerType.Info));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Despite the names, both InfoVerbose overloads and PerformanceNote log at Verbose level,
        /// so under the default OutputLevel of Debug they reach only the file.
        /// </summary>
        public static void InfoVerbose(string v)
        {
            Logger.Verbose(v);
            return;
        }

        public static void InfoVerbose(string format, params object[] args)
        {
            Logger.Verbose(format, args);
            return;
        }

        public static void PerformanceNote(string format, params object[] args)
        {
            Logger.Verbose(format, args);
            return;
        }

        public static void Verbose(string format, params object[] args)
        {
            try
            {
                string txt = "";
                // As in Info, with no args the text is taken literally. A null args array fails on
                // Length inside the try, so nothing is logged.
                if (args.Length > 0) { txt = string.Format(format, args); } else { txt = format; }
                Logger.Log(new LoggerItem(txt, LoggerItem.LoggerType.Verbose));
            }
            catch
            {
            }
        }

        #endregion LOG INFO/DEBUG/ERROR

        #region LOGGER MEASURES (AVERAGES AND COUNTERS)

        /// <summary>
        /// Counts the in-memory list under its lock; returns 0 if reading fails.
        /// </summary>
        public static long ItemsCount
        {
            get
            {
                try
                {
                    long count = 0;
                    lock (_Items)
                    {
                        count = _Items.Count();
                    }
                    return count;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Running totals per measure id. Min and Max start at the opposite extremes, so the first
        /// value sets both.
        /// </summary>
        private class MeasurementStats
        {
            public double Total;
            public int Count;
            public double Min = double.MaxValue;
            public double Max = double.MinValue;
        }

        /// <summary>
        /// TotalCount moves on every increment and decrement of the id, with or without a sub id,
        /// while SubCounts tracks each sub id separately.
        /// </summary>
        private class CounterStats
        {
            public int TotalCount;
            public Dictionary<string, int> SubCounts = new Dictionary<string, int>();
        }

        /// <summary>
        /// Entries are created on first use and never removed, and each dictionary has its own lock
        /// below.
        /// </summary>
        private static readonly Dictionary<string, MeasurementStats> measurements = new Dictionary<string, MeasurementStats>();
        private static readonly Dictionary<string, CounterStats> counters = new Dictionary<string, CounterStats>();

        private static readonly object measurementsLock = new object();
        private static readonly object countersLock = new object();

        /// <summary>
        /// Example: values 10 and then 30 for "db" give Min 10, Max 30, Total 40 and Count 2, which
        /// the report shows as an average of 20.
        /// </summary>
        public static void LogMeasurement(string measureId, double measurement)
        {
            lock (measurementsLock)
            {
                if (!measurements.ContainsKey(measureId))
                    measurements[measureId] = new MeasurementStats();

                var stats = measurements[measureId];
                stats.Min = Math.Min(stats.Min, measurement);
                stats.Max = Math.Max(stats.Max, measurement);
                stats.Total += measurement;
                stats.Count++;
            }
        }

        /// <summary>
        /// Blocks the calling thread on the async version until the wait ends.
        /// </summary>
        public static void WaitInLobbyCounter(string counterName, int maxInProcess = 3)
        {
            WaitInLobbyCounterAsync(counterName, maxInProcess).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Only waits and never changes counterName itself, so the loop sees only changes made
        /// through IncrementCounter and DecrementCounter elsewhere. Example: with maxInProcess 3, a
        /// count of 4 waits and a count of 3 goes straight through. An unknown counter reads -1, so
        /// it never waits.
        /// </summary>
        public static async Task WaitInLobbyCounterAsync(string counterName, int maxInProcess = 3)
        {
            var lobbyCounterName = counterName + " - LOBBY";

            if (GetCounter(counterName) > maxInProcess)
            {
                // A waiting caller is counted under "<name> - LOBBY". The finally below undoes
                // this whether the wait ends normally or by an exception.
                IncrementCounter(lobbyCounterName);
                try
                {
                    // Maintenant, CODE Concurency

                    while (GetCounter(counterName) > maxInProcess)
                    {
                        // Polls once a second rather than waiting for a signal.
                        await Task.Delay(1000);
                    }
                    // FIN CODE CONCURENCY
                }
                finally
                {
                    DecrementCounter(lobbyCounterName);
                }
            }
        }


        /// <summary>
        /// Creates the counter at zero on first use, and a sub id is counted in addition to
        /// TotalCount, not instead of it. Example: IncrementCounter("x", "a") twice gives
        /// TotalCount 2 and SubCounts["a"] 2.
        /// </summary>
        public static void IncrementCounter(string counterId, string subId = null)
        {
            try
            {
                lock (countersLock)
                {
                    if (!counters.ContainsKey(counterId))
                        counters[counterId] = new CounterStats();

                    var stats = counters[counterId];
                    stats.TotalCount++;

                    if (subId != null)
                    {
                        if (!stats.SubCounts.ContainsKey(subId))
                            stats.SubCounts[subId] = 0;

                        stats.SubCounts[subId]++;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns -1 for an id that was never incremented, which differs from 0 for an id whose
        /// increments and decrements balance.
        /// </summary>
        public static int GetCounter(string counterId)
        {
            try
            {
                lock (countersLock)
                {
                    if (counters.ContainsKey(counterId))
                        return counters[counterId].TotalCount;
                }
            }
            catch
            {
                return -1;
            }

            return -1;
        }

        /// <summary>
        /// An unknown id is ignored, but TotalCount is decremented before the sub id is checked, so
        /// an unknown sub id still lowers the total. Values can go below zero.
        /// </summary>
        public static void DecrementCounter(string counterId, string subId = null)
        {
            try
            {
                lock (countersLock)
                {
                    if (!counters.ContainsKey(counterId))
                        return;

                    var stats = counters[counterId];
                    stats.TotalCount--;

                    if (subId != null)
                    {
                        if (!stats.SubCounts.ContainsKey(subId))
                            return;

                        stats.SubCounts[subId]--;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Text report in French, one line per measure: the average Total/Count, then min, max and
        /// count, all formatted by the size of Max. Count is at least 1 for every entry, because
        /// only LogMeasurement creates entries. Example: values 10 and 30 give Max 30, order 1, and
        /// the format "0.000".
        /// </summary>
        public static string GenerateReportMeasures()
        {
            StringBuilder report = new StringBuilder();

            lock (measurementsLock)
            {
                report.AppendLine("Rapport des Mesures:");
                {
                    foreach (var kvp in measurements)
                    {
                        string format = GetFormatSpecifier(kvp.Value.Max);

                        report.AppendLine($"{kvp.Key} : {(kvp.Value.Total / kvp.Value.Count).ToString(format)} (min:{kvp.Value.Min.ToString(format)}, max:{kvp.Value.Max.ToString(format)}, count={kvp.Value.Count})");
                    }
                    if (!measurements.Any())
                    {
                        report.AppendLine("Aucune mesure enregistrée.");
                    }
                }
            }

            return report.ToString();
        }

        /// <summary>
        /// Builds an HTML table of counters sorted by key. True selects only keys starting with
        /// "#CallInAction" and false selects all other keys, so the two calls together cover every
        /// counter once.
        /// </summary>
        public static string GenerateReportCounters(bool inActionAndLobby)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<table border='1' cellspacing='0' cellpadding='4'>");
            sb.AppendLine("<tr><th>Clé</th><th>Valeur</th></tr>");

            lock (countersLock)
            {
                foreach (var kvp in counters.OrderBy(k => k.Key))
                {
                    var key = kvp.Key;
                    var isInCallAction = key.StartsWith("#CallInAction");

                    if (inActionAndLobby == isInCallAction)
                    {
                        var val = kvp.Value.TotalCount;
                        string color = "black";
                        // Zero is gray. In the action table, non-zero keys containing "lobby" in
                        // any case are red and the rest are orange; in the other table, non-zero
                        // values stay black. Lobby keys made by WaitInLobbyCounterAsync land in
                        // the action table only when the counter name starts with "#CallInAction".
                        if (val == 0)
                            color = "gray";
                        else
                        {
                            if (inActionAndLobby)
                            {
                                if (key.IndexOf("Lobby", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    color = "red";
                                }
                                else
                                {
                                    color = "#ff6600"; // Orange foncé
                                }
                            }
                        }

                        // The key is HTML-encoded so that characters such as < and & in counter
                        // names show as text; the value is an int.
                        sb.AppendLine($"<tr><td>{System.Net.WebUtility.HtmlEncode(key)}</td><td style='color:{color}'>{val}</td></tr>");
                    }
                }

                // This row appears only when there are no counters at all, not when the filter
                // matches none.
                if (!counters.Any())
                {
                    sb.AppendLine("<tr><td colspan='2'><i>Aucun compteur enregistré.</i></td></tr>");
                }
            }

            sb.AppendLine("</table>");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the integer part of log10, truncated toward zero, to give larger values fewer
        /// decimals. Examples: 250 gives order 2 and "0.000"; 12345 gives 4.09, order 4 and "0.0";
        /// values below 10 give order 0 or less and "0.000".
        /// </summary>
        private static string GetFormatSpecifier(double maxValue)
        {
            int order = (int)Math.Log10(maxValue);
            if (order >= 5) return "0."; // Pas de décimales
            if (order >= 4) return "0.0"; // 1 décimale
            if (order >= 3) return "0.00"; // 2 décimales
            return "0.000"; // 3 décimales ou plus
        }
        #endregion LOGGER MEASURES (AVERAGES AND COUNTERS)

        #region HELPERS
        /// <summary>
        /// Joins up to the 50 newest items, each followed by "&lt;br&gt;". It reads the list
        /// without taking its lock, and an exception ends the loop, returning what was built so
        /// far.
        /// </summary>
        public static string ToStringWeb()
        {
            string r = "";
            try
            {
                int max = 50;
                var count = _Items.Count;
                for (int i = 0; i < max; i++)
                {
                    if (i >= _Items.Count) { break; }
                    r += _Items[i].ToString() + "<br>";
                }
            }
            catch
            {
            }
            return r;
        }

        public static string GetFileName(string fileName)
        {
            DateTime dt = DateTime.Now;
            // Local time, formatted as yyyyMMdd-HHmm-name.txt. CleanOld reads the date back from
            // the first 8 characters of the name.
            var r = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00") + "-" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + "-" + fileName + ".txt";
            return r;
        }

        /// <summary>
        /// Empties only the in-memory list; the log file and the DB are untouched.
        /// </summary>
        public static void Clear()
        {
            lock (_Items)
            {
                _Items.Clear();
            }
        }

        /// <summary>
        /// Only files whose path contains "ObviRiaLog" are considered. The date comes from the
        /// yyyyMMdd that starts the file name, as GetFileName writes it; a name that does not
        /// parse counts as "could not erase".
        /// </summary>
        public static void CleanOld(string folder, int nbDays)
        {
            // Stays -1 in the summary when the folder cannot be listed.
            int total = -1;
            int parsedCount = 0;
            int couldNotErase = 0;
            try
            {
                var files = Directory.GetFiles(folder);
                total = files.Length;
                foreach (var f in files)
                {
                    try
                    {
                        // Files without the marker are skipped and counted neither as parsed nor
                        // as failed.
                        if (f.Contains("ObviRiaLog") == false) continue;
                        var fName = Path.GetFileName(f);
                        int year = int.Parse(fName.Substring(0, 4));
                        int month = int.Parse(fName.Substring(4, 2));
                        int day = int.Parse(fName.Substring(6, 2));

                        DateTime dt = new DateTime(year, month, day);
                        // The date from the name is taken at midnight, so the age includes the
                        // current time of day. With nbDays 7, a file dated seven days back is
                        // already past 7.0 days and is deleted.
                        if ((DateTime.UtcNow - dt).TotalDays > nbDays)
                        {
                            File.Delete(f);
                        }
                        // Counts every file whose date parsed, whether it was old enough to delete
                        // or not.
                        parsedCount++;
                    }
                    catch
                    {
                        couldNotErase++;
                    }
                }
            }
            catch
            {
                // Only a failure to list the folder lands here; failures on single files are
                // counted above.
                Logger.Error("Exception when cleaning old logs");
            }


            // The summary goes through the logger itself: at Error level if any marked file
            // failed, otherwise at Info.
            if (couldNotErase > 0)
            {
                Logger.Error($"Cleaning Logs : {couldNotErase} could not be erased. {parsedCount} were erased for a total of {total} files.");
            }
            else
            {
                Logger.Info($"Cleaning Logs : {parsedCount} were erased for a total of {total} files.");
            }
        }
        #endregion FILE DUMPING

        #region KEYVALUES
        /// <summary>
        /// The last value written for a key wins.
        /// </summary>
        static Dictionary<string, string> _KeyValues = new Dictionary<string, string>();
        public static void SetKeyValue(string key, string value)
        {
            try
            {
                _KeyValues[key] = value;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a new list built from the dictionary at call time.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetKeyValues()
        {
            return _KeyValues.ToList();
        }
        #endregion KEYVALUES
    }
}
