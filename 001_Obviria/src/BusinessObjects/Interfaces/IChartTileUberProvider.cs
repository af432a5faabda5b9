/*
 * Declares one read-write flag named UseAzureAsSource for the chart tile provider.
 */
namespace Obviria.BusinessObjects.Interfaces
{
    public interface IChartTileUberProvider
    {
        bool UseAzureAsSource { get; set; }
    }
}
