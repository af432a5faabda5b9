using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISwanizeApi
    {
        /// <summary>
        /// Run swanize
        /// </summary>
        /// <param name="options"></param>
        /// <returns>
        /// True if Swanize exited with code 0, false else</returns>
        bool Swanize(SwanizeOptions options);

        /// <summary>
        /// Run consolidation of all gif thumnails for the polar
        /// </summary>
        void CreateThumbnails(SwanThumbnailOptions options);
    }
}
