namespace Obviria.Core.Data
{
    /// <summary>
    /// One entry of a remote listing: the file name and its date.
    /// </summary>
    public class FileNameAndDate
    {
    }
}
