using System;

namespace Obviria.Core.Data
{
    /// <summary>
    /// One entry of a remote listing: the file name and its date.
    /// </summary>
    public class FileNameAndDate
    {
        public string FileName { get; set; }

        public DateTime Date { get; set; }
    }
}
