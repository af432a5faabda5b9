/*
 * Declares the factory that hands out IDownloaderProvider instances. Four creators take no
 * argument and four take a DataModel, while CreateFromDataModel takes only the DataModel.
 */
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IDownloaderProviderFactory
    {
        IDownloaderProvider CreateGFS();
        IDownloaderProvider CreatePrevimer(DataModel dataModel);
        IDownloaderProvider CreateSST();
        IDownloaderProvider CreateWW3(DataModel dataModel);
        IDownloaderProvider CreateFNMOC();
        IDownloaderProvider CreateWW3USA(DataModel dataModel);
        IDownloaderProvider CreateGWES();
        IDownloaderProvider CreateCopernicus(DataModel dataModel);
        IDownloaderProvider CreateFromDataModel(DataModel dataModel);
    }
}
