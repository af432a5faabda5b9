using System;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IModelUpdateWatcher
    {
        /// <summary>
        /// This event is launched immediatly after receiveing the blob update signal from the cloud
        /// </summary>
        event Action<DataModel> ModelUpdated;

        /// <summary>
        /// Start to watch the cloud and post a mesage in the event queue once data is uploaded
        /// and storage account is ready
        /// </summary>
        void Start();
    }
}
