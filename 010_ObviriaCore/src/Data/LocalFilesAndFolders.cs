/*
 * Holds the application's local folder layout as static paths, all derived from one root
 * directory. On non-Unix systems the static constructor picks a root and runs Initialize, which
 * derives the paths and creates the folders that must exist. Setting RootDirectory reruns
 * Initialize with a new root. On Unix nothing is set until Initialize or RootDirectory is called,
 * so every path stays null until then. The remaining members produce temporary and production file
 * names inside the derived folders, drawing on two counters.
 */
using System;
using System.IO;
using System.Reflection;

namespace Obviria.Core.Data
{
    public static class LocalFilesAndFolders
    {
        #region Public properties

        public static string TemporaryFolder { get; private set; }
        public static string WGrib2Executable { get; private set; }
        public static string NCdumpExecutable { get; private set; }
        public static string SwanExecutable { get; private set; }
        public static string TideFolder { get; private set; }
        public static string OldTideFolder { get; private set; }
        public static string SwanExeFolder { get; private set; }
        public static string LogFolder { get; private set; }
        public static string SamplesFilesFolder { get; set; }
        public static string SamplesFilesFolderMask { get; set; }
        public static string SpotPolarsFolder { get; set; }
        public static string SwanRunsFolder { get; set; }
        public static string OutputRoot { get; private set; }
        public static string ResourcesRoot { get; private set; }
        public static string ApplicationFolder { get; set; }
        public static string GebcoFile { get; set; }
        public static string CM93 { get; set; }
        public static string Work { get; private set; }
        public static string Work2 { get; private set; }

        public static string WaveMapOutput { get; private set; }
        public static string ChartingApplicationCache { get; private set; }

        public static string SwellAnalysisCache { get; set; }
        #endregion
        #region Initializers etc.
        /// <summary>
        /// Exceptions here are logged, not thrown, so a failure leaves the paths already assigned
        /// in place and the rest null.
        /// </summary>
        static LocalFilesAndFolders()
        {
            try
            {
                if (Environment.OSVersion.Platform != PlatformID.Unix) // In non Unix OS, we'll skip this initializer....
                {
                    // Drives are tried from f: down to c:, so the first existing CysaTec folder in
                    // that order wins.
                    if (Directory.Exists(@"f:\CysaTec\"))
                        Initialize(@"f:\CysaTec\");
                    else if (Directory.Exists(@"e:\CysaTec\"))
                        Initialize(@"e:\CysaTec\");
                    else if (Directory.Exists(@"d:\CysaTec\"))
                        Initialize(@"d:\CysaTec\");
                    else if (Directory.Exists(@"c:\CysaTec\"))
                        Initialize(@"c:\CysaTec\");
                    else
                    {
                        // No drive folder was found, so a relative root is used, created under the
                        // current working directory.
                        string rootDirectory = @"CYSATEC\";

                        try
                        {
                            var v = Environment.OSVersion;
                            if (!Directory.Exists(rootDirectory))
                                Directory.CreateDirectory(rootDirectory);
                        }
                        catch
                        {
                            // If the folder cannot be created, an empty root makes every derived
                            // path relative to the current directory.
                            rootDirectory = "";
                        }
                        Initialize(rootDirectory);
                    }

                    // Probes the tile cache folder under the root chosen above; the outcome is
                    // only logged.
                    TestFolderByCreatingDummyFile();
                }
            }
            catch (Exception e)
            {
                Logger.Error("LocalFilesAndFolders init", e);
            }
            // Initialize set this flag to true. Clearing it here means it reads true only after a
            // later call to Initialize or the RootDirectory setter.
            _ExplicitelyInitialized = false;
        }



        /// <summary>
        /// Writes, reads back and deletes Test.txt in the tile cache folder to confirm it is
        /// writable. Any failure, including a null folder path, is logged and not passed on to the
        /// caller.
        /// </summary>
        public static void TestFolderByCreatingDummyFile()
        {
            try
            {
                Logger.Info(@"LocalFileAndFolders : Will test ChartingApplicationCache (" + LocalFilesAndFolders.ChartingApplicationCache + ")");
                string testFilePath = Path.Combine(LocalFilesAndFolders.ChartingApplicationCache, "Test.txt");
                File.WriteAllText(testFilePath, "Test");
                string r = File.ReadAllText(testFilePath);
                if (r != "Test")
                    throw new Exception();
                File.Delete(testFilePath);
                Logger.Info(@"LocalFileAndFolders : Test OK!");
            }
            catch
            {
                Logger.Error(@"LocalFileAndFolders : Test failed");

            }
        }

        private static bool _ExplicitelyInitialized;
        public static bool ExplicitelyInitialized
        {
            get { return _ExplicitelyInitialized; }
        }
        /// <summary>
        /// Joins three or four path parts by nesting two-argument Path.Combine calls.
        /// </summary>
        private static string SuperCombine(string path1, string path2, string path3)
        {
            return Path.Combine(Path.Combine(path1, path2), path3);
        }
        private static string SuperCombine(string path1, string path2, string path3, string path4)
        {
            return Path.Combine(Path.Combine(Path.Combine(path1, path2), path3), path4);
        }

        #endregion
        /// <summary>
        /// Each call rebuilds every path from rootPath and creates the folders built with
        /// CombineAndCreate. The order matters because the subfolders read OutputRoot and
        /// ResourcesRoot, which must be assigned first.
        /// </summary>
        public static void Initialize(string rootPath)
        {
            _ExplicitelyInitialized = true;

            // CodeBase is a file URI, so it is turned into a local path before the folder name is
            // taken.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            ApplicationFolder = Path.GetDirectoryName(uri.LocalPath);

            _RootDirectory = rootPath;

            OutputRoot = CombineAndCreate(_RootDirectory, "Obviria.Downloader.Output");
            SpotPolarsFolder = CombineAndCreate(OutputRoot, "SpotPolars");
            SwanRunsFolder = CombineAndCreate(OutputRoot, "SwanRuns");
            LogFolder = CombineAndCreate(OutputRoot, "Log");
            TemporaryFolder = CombineAndCreate(OutputRoot, "Temporary");
            WaveMapOutput = CombineAndCreate(OutputRoot, "WaveMap.Output");
            Work = CombineAndCreate(OutputRoot, "Work");
            Work2 = CombineAndCreate(OutputRoot, "Work2");

            ResourcesRoot = CombineAndCreate(_RootDirectory, "Resources");
            OldTideFolder = CombineAndCreate(ResourcesRoot, @"Tide\");
            // TideFolder sits beside the running assembly, not under the root, and is not created.
            TideFolder = Path.Combine(ApplicationFolder, @"TideData\");
            SwanExeFolder = CombineAndCreate(ResourcesRoot, @"Swan\");
            // The executable paths are only checked: a missing file is logged at debug level, and
            // the path is set anyway.
            WGrib2Executable = Path.Combine(ResourcesRoot, @"WGrib2\WGrib2.exe");
            if (!File.Exists(WGrib2Executable))
            {
                Logger.Debug(WGrib2Executable+" n'existe po");
            }
            NCdumpExecutable = Path.Combine(ResourcesRoot, @"netcdf-4.1.1\ncdump.exe");
            if (!File.Exists(NCdumpExecutable))
            {
                Logger.Debug(NCdumpExecutable + " n'existe po");
            }
            SwanExecutable = Path.Combine(SwanExeFolder, @"Swan.exe");
            if (!File.Exists(SwanExecutable))
            {
                Logger.Debug(SwanExecutable + " n'existe po");
            }
            // GebcoFile and CM93 are set as paths only; neither is checked or created.
            GebcoFile = Path.Combine(ResourcesRoot, Path.Combine("Gebco", "gebco_2023.nc"));
            CM93 = Path.Combine(ResourcesRoot, "CM93");
            SamplesFilesFolder = CombineAndCreate(_RootDirectory, "SampleFiles");
            SamplesFilesFolderMask = CombineAndCreate(_RootDirectory, "SampleFilesMask");
            ChartingApplicationCache = CombineAndCreate(_RootDirectory, "CysaTec.Charting.Application.TileCache");
            SwellAnalysisCache = CombineAndCreate(_RootDirectory, "SwellAnalysisCache");

            // Restarts the TemporayFileName numbering for the new root; _Count, used by the other
            // name generators, is left unchanged.
            _AutoIncForTemporaryFileName = 0;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a fresh root is
        /// built in one call.
        /// </summary>
        private static string CombineAndCreate(string parentFolder, string thisFolder)
        {
            string a = Path.Combine(parentFolder, thisFolder);
            if (!Directory.Exists(a)) Directory.CreateDirectory(a);
            return a;
        }


        #region RootDirectory
        private static string _RootDirectory;
        /// <summary>
        /// Gets or sets the [RW] root directory where to output the files
        /// This has to end by a backslash.
        /// </summary>
        public static string RootDirectory
        {
            get { return _RootDirectory; }
            // Setting the root reruns the whole of Initialize, which recreates the folder tree and
            // resets the temporary counter.
            set { Initialize(value); }
        }
        #endregion
        #region GetProductionDirectory
        /// <summary>
        /// Returns the local working directory of
        /// the production of the given date.
        /// </summary>
        /// <param name="date">Date of the production</param>
        /// <returns>The directory of the production</returns>
        public static string GetLocalProdFolder(ProductionDate date)
        {
            // Production folders sit under Work, one per date string; this method does not create
            // the folder.
            return Path.Combine(Work, date.GribDateString);
        }
        #endregion
        #region Temporary working directory

        private static int _AutoIncForTemporaryFileName = 0;

        /// <summary>
        /// Each read advances the counter and appends its value to TemporaryFolder's string. Any
        /// file already at that path is deleted first, so the name is free for the caller.
        /// </summary>
        public static string TemporayFileName
        {
            get
            {
                DateTime time = DateTime.Now;
                int autoInc = _AutoIncForTemporaryFileName++;
                string result = TemporaryFolder + autoInc;
                if (File.Exists(result)) File.Delete(result);
                return result;
            }
        }
        #endregion

        #region TemporaryFileName
        /// <summary>
        /// Shared by TemporaryFileName and GenerateTemporaryFullFileName, and never reset, not even
        /// by Initialize.
        /// </summary>
        private static int _Count;
        /// <summary>
        /// Each read advances _Count and builds year, month, day and hour, an underscore, minute,
        /// second and a four-digit millisecond, then an underscore and the count. For example, hour
        /// 13, minute 5, second 9, millisecond 45 and count 7 give the eight-digit date followed by
        /// "13_05090045_7".
        /// </summary>
        public static string TemporaryFileName
        {
            get
            {
                DateTime now = DateTime.Now;
                _Count = _Count + 1;
                return now.Year.ToString("0000") + now.Month.ToString("00") + now.Day.ToString("00")
                    + now.Hour.ToString("00") + "_" + now.Minute.ToString("00") + now.Second.ToString("00") + now.Millisecond.ToString("0000")
                    + "_" + _Count.ToString();
            }
        }
        #endregion
        #region GenerateTemporaryFullFileName

        /// <summary>
        /// The returned file fulll name is guaranteed to be unique.
        /// The file extension is entered by the caller.
        /// </summary>
        public static string GenerateTemporaryFullFileName(string suffix)
        {
            // Builds the same timestamp-and-count name as TemporaryFileName and appends suffix
            // unchanged, so the suffix must carry its own dot, such as ".grb". The result is
            // placed under Work, and the count part changes on every call even within one
            // millisecond.
            DateTime now = DateTime.Now;
            _Count = _Count + 1;
            var lastPart = now.Year.ToString("0000") + now.Month.ToString("00") + now.Day.ToString("00")
                + now.Hour.ToString("00") + "_" + now.Minute.ToString("00") + now.Second.ToString("00") + now.Millisecond.ToString("0000")
                + "_" + _Count.ToString() + suffix;

            return Path.Combine(LocalFilesAndFolders.Work,lastPart);
        }
        #endregion
    }
}
