/*
 * Static pass-throughs to System.IO.File for testing existence and opening streams; callers own
 * and must dispose the returned Stream.
 */
using System.IO;

namespace MELNERIO.Mobile.Business
{
    public class FileAccess
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public static Stream Open(string path, FileMode fileMode)
        {
            return File.Open(path, fileMode);
        }
    }
}
