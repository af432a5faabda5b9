/*
 * Event signature carrying a single float value, pourcent.
 */
namespace DownloaderParBouts
{
    public delegate void PourcentageEventHandler(object sender, float pourcent);
}
