/*
 * Deletes the files of a directory, optionally its subdirectories through recursive calls, then
 * the directory itself, reporting success as a boolean instead of throwing.
 */
using System.IO;

namespace Obviria.Core.Data
{
    public static class RecursiveDeleter
    {
        #region Static Methods

        public static bool RecursiveDelete(string dir, bool recursive)
        {
            bool res = false;
            try
            {
                if (!Directory.Exists(dir))
                {
                    res = false;
                    // The exception is caught below, so a missing directory returns false.
                    throw new DirectoryNotFoundException(dir + " cannot be found! Please retry your request");
                }
                foreach (string file in Directory.GetFiles(dir))
                {
                    File.Delete(file);
                }
                if (recursive)
                {
                    foreach (string subdir in Directory.GetDirectories(dir))
                    {
                        RecursiveDelete(subdir, recursive);
                    }
                }
                // Directory.Delete without a recursive flag fails on a non-empty directory. When
                // recursive is false and subdirectories exist, or a nested delete failed, this
                // throws and false is returned, with the files already deleted.
                Directory.Delete(dir);
                res = true;
            }
            catch
            {
                res = false;
            }
            return res;
        }
#endregion Static Methods
    }
}
