/*
 * Declares a single blob write that takes a table name, a blob path and a stream, and returns a
 * bool.
 */
namespace Obviria.BusinessInterfaces
{
    public interface IEasyBlobApi
    {
        bool WriteBlob(string tableName, string blobPath, System.IO.Stream stream);
    }
}
