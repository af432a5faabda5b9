/*
 * Collects the process's log output. Messages from Log, LogError and the shared Logger.Logged
 * event become MobileLoggerItems that are echoed to the console and kept in a 200-item memory
 * queue. They are also queued for a background task that appends them to a file in the documents
 * folder. The file rolls over after MAX_NUMBER_OF_LINES_IN_LOGFILE lines, and older files beyond
 * five are pruned. PushFunction and PopFunction, called by FunctionLogger, keep a stack of open
 * scopes per thread, and that stack sets the indentation of later lines from the same thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obviria.Core.Data;

namespace MELNERIO.Mobile.Business
{
    public static class MobileLogger
    {
        static StreamWriter _LogFileStreamWriter;
        static long _NumberOfLinesInLogFile = 0;
        static LogToAnalyticsDelegate _LogToAnalyticsDelegate;
        /// <summary>
        /// Timestamps every item and scope, measured from the class's first use.
        /// </summary>
        static Stopwatch _Sw = Stopwatch.StartNew();
        /// <summary>
        /// The count is compared with a strict greater-than, so the file rolls over right after its
        /// 2001st line.
        /// </summary>
        static int MAX_NUMBER_OF_LINES_IN_LOGFILE = 2000;

        /// <summary>
        /// Holds at most the 200 newest items; Log drops the oldest one beyond that.
        /// </summary>
        static Queue<MobileLoggerItem> _ItemsForText = new Queue<MobileLoggerItem>();
        /// <summary>
        /// Queue drained by PumpLoop. It has no size limit, so it grows while writing lags behind
        /// logging.
        /// </summary>
        static Queue<MobileLoggerItem> _ItemsForFile = new Queue<MobileLoggerItem>();
        /// <summary>
        /// Open FunctionLogger scopes, keyed by the managed thread id stored in each scope.
        /// </summary>
        static Dictionary<int, List<FunctionLogger>> _PushedFunctions = new Dictionary<int, List<FunctionLogger>>();
        static Stopwatch _SW = Stopwatch.StartNew();

        /// <summary>
        /// The writer is created and the pump started before subscribing, so the first message from
        /// Logger.Logged already has a file to go to.
        /// </summary>
        static MobileLogger()
        {
            CreateNewStreamWriter();
            PumpLoop();

            Obviria.Core.Data.Logger.Logged += Logger_Logged;
        }

        private static void Logger_Logged(string text)
        {
            Log(text);
        }

        public static void SetLogToAnalyticsDelegate(LogToAnalyticsDelegate delega)
        {
            _LogToAnalyticsDelegate = delega;
        }

        public static void LogError(string text)
        {
            // The marker is joined to the text with no space, then logged like any other line.
            text = "*** ERROR ***" + text;
            Log(text);
        }

        /// <summary>
        /// Both overloads do nothing until a delegate is set, and exceptions from the delegate are
        /// swallowed. The short overload passes null for paramName and param.
        /// </summary>
        public static void LogToAnalytics(string eventId, string paramName, string param)
        {
            try
            {
                if (_LogToAnalyticsDelegate != null)
                    _LogToAnalyticsDelegate(eventId, paramName, param);
            }
            catch { }
        }

        public static void LogToAnalytics(string eventId)
        {
            try
            {
                if (_LogToAnalyticsDelegate != null)
                    _LogToAnalyticsDelegate(eventId, null, null);
            }
            catch { }
        }

        /// <summary>
        /// Closes any current file and opens a new one named from the local time. It then resets
        /// the line count and prunes old files on a separate task. If opening fails,
        /// _LogFileStreamWriter stays null and the pump discards file items from then on.
        /// </summary>
        static void CreateNewStreamWriter()
        {
            try
            {
                if (_LogFileStreamWriter != null)
                {
                    _LogFileStreamWriter.Close();
                    _LogFileStreamWriter.Dispose();
                    _LogFileStreamWriter = null;
                }

                DateTime now = DateTime.Now;
                _LogFileStreamWriter = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Obviria.Core.DateTimeFormatter.Formatte14Digits(now, true) + ".obviria.logfile.txt"));
                _NumberOfLinesInLogFile = 0;
                Task.Run(() =>
                {
                    EraseOldLogFiles();
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public static List<string> GetLastLogFiles()
        {
            try
            {
                // Sorted by file name in ascending order; EraseOldLogFiles deletes from the front
                // of this list.
                return Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)).Where((string f) => f.Contains(".obviria.logfile.txt")).OrderBy((string f) => f).ToList();
            }
            catch (Exception)
            {
                // Returns null, not an empty list, on failure, so callers must check for both.
                return null;
            }
        }

        public static void EraseOldLogFiles(int maxLogFiles = 5)
        {
            try
            {
                var lastLogFiles = GetLastLogFiles();
                if (lastLogFiles != null && lastLogFiles.Count > 0)
                {
                    // With 8 files and maxLogFiles 5, diff is 3 and the first three in name order
                    // are deleted; 5 or fewer files deletes nothing.
                    var diff = lastLogFiles.Count - maxLogFiles;
                    if (diff > 0)
                    {
                        var filesToDelete = lastLogFiles.Take(diff);
                        foreach (var f in filesToDelete)
                        {
                            try
                            {
                                File.Delete(f);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex);
                                Debugger.Break();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Debugger.Break();
            }
        }

        static void PumpLoop()
        {
            // One never-ending task empties the file queue. Each item is written and flushed under
            // the queue lock, the file rolls over once the count passes the limit, and the task
            // pauses when the queue is empty. Exceptions are swallowed so the loop keeps running.
            Task.Factory.StartNew(() => 
            {
                while (true)
                {
                    try
                    {
                        do
                        {
                            lock (_ItemsForFile)
                            {
                                if (_ItemsForFile.Count > 0)
                                {
                                    MobileLoggerItem item = _ItemsForFile.Dequeue();
                                    if (item != null && _LogFileStreamWriter != null)
                                    {

                                        _LogFileStreamWriter.WriteLine(item.ToString());
                                        _LogFileStreamWriter.Flush();
                                        _NumberOfLinesInLogFile++;
                                    }
                                    // Checked after every dequeue, even when nothing was written,
                                    // so any rollover happens under the lock before the next item.
                                    if (_NumberOfLinesInLogFile > MAX_NUMBER_OF_LINES_IN_LOGFILE)
                                    {
                                        CreateNewStreamWriter();
                                    }
                                }
                            }
                        }
                        while (_ItemsForFile.Count > 0);
                        // Waits a little before looking at the queue again, rather than spinning.
                        System.Threading.Thread.Sleep(20);
                    }
                    catch
                    {
                        
                    }
                }
            });
        }

        /// <summary>
        /// The same item goes to both queues and to the console.
        /// </summary>
        static void Log(MobileLoggerItem item)
        {
            try
            {
                lock (_ItemsForText)
                {
                    _ItemsForText.Enqueue(item);
                    if (_ItemsForText.Count > 200)
                        _ItemsForText.Dequeue();
                }
                lock (_ItemsForFile)
                {
                    _ItemsForFile.Enqueue(item);
                }

                Console.WriteLine(item.ToString());
            }
            catch { }
        }

        public static void Log(string text)
        {
            try
            {
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                int countFunctions = 0;
                lock (_PushedFunctions)
                {
                    if (_PushedFunctions.TryGetValue(threadId, out List<FunctionLogger> pushedFunctions))
                    {
                        // The indentation is the number of scopes open on the calling thread when
                        // the line is logged, or 0 if none are open.
                        countFunctions = pushedFunctions.Count();
                    }
                }
                var item = new MobileLoggerItem
                {
                    Text = text,
                    ElapsedMillisecond = _Sw.ElapsedMilliseconds,
                    Identation = countFunctions,
                    ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId
                };
                Log(item);
            }
            catch { }
        }

        /// <summary>
        /// The '+' line is logged before the scope is added, so it is indented at the outer depth:
        /// with two open scopes it gets two '|   ' prefixes. Its time field is measured from the
        /// StartMillisecond just set, so it is close to zero.
        /// </summary>
        internal static void PushFunction(FunctionLogger function)
        {
            try
            {
                function.StartMillisecond = _Sw.ElapsedMilliseconds;

                int threadId = function._ThreadId;

                List<FunctionLogger> pushedFunctions;
                lock (_PushedFunctions)
                {
                    if (!_PushedFunctions.TryGetValue(threadId, out pushedFunctions))
                    {
                        pushedFunctions = new List<FunctionLogger>();
                        _PushedFunctions.Add(threadId, pushedFunctions);
                    }
                }

                var ident = "";
                var countFunctions = pushedFunctions.Count;
                for (int i = 0; i < countFunctions; i++)
                {
                    ident += "|   ";
                }

                Log($"{_Sw.ElapsedMilliseconds - function.StartMillisecond,5:00000} {ident}+ {function.Text}");


                pushedFunctions.Add(function);
            }
            catch { }
        }

        /// <summary>
        /// Only the thread's innermost scope can be closed. If its Text differs from the scope
        /// being disposed, Debugger.Break is called and nothing is removed or logged.
        /// </summary>
        internal static void PopFunction(FunctionLogger inputFunction)
        {
            try
            {
                int threadId = inputFunction._ThreadId;

                bool found;
                List<FunctionLogger> pushedFunctions;
                lock (_PushedFunctions)
                {
                    found = _PushedFunctions.TryGetValue(threadId, out pushedFunctions);
                }
                if (found)
                {
                    int initialCountFunctions = pushedFunctions.Count;

                    var function = pushedFunctions.Last();
                    if (function.Text != inputFunction.Text)
                    {
                        Debugger.Break();
                    }
                    else
                    {

                        pushedFunctions.RemoveAt(pushedFunctions.Count - 1);
                    

                        var ident = "";
                        // The '-' line uses the depth after removal, so it lines up with its
                        // matching '+' line. Its time field is the scope's duration, for example
                        // 00250 for 250 ms.
                        for (int i = 0; i < initialCountFunctions - 1; i++)
                        {
                            ident += "|   ";
                        }

                        Log($"{_Sw.ElapsedMilliseconds - function.StartMillisecond,5:00000} {ident}- {function.Text}");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds three spaces per open scope on this thread after a fixed four-space column. Log
        /// then adds its own tab indentation for the same depth.
        /// </summary>
        public static void JustLogTime(string text)
        {
            try
            {
                var ident = "";
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                lock (_PushedFunctions)
                {
                    if (_PushedFunctions.TryGetValue(threadId, out var pushedFunctions))
                    {
                        var countFunctions = pushedFunctions.Count;
                        
                        for (int i = 0; i < countFunctions; i++)
                        {
                            ident += "   ";
                        }
                    }
                }

                Log($"{"    "} {ident} {text}");
            }
            catch { }
        }

        /// <summary>
        /// Signature stored by SetLogToAnalyticsDelegate and called by both LogToAnalytics
        /// overloads.
        /// </summary>
        public delegate void LogToAnalyticsDelegate(string eventId, string paramName, string param);
    }
}
