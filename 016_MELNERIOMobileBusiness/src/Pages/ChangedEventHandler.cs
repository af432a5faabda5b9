/*
 * Parameterless void delegate for change notifications that carry no data.
 */
namespace MELNERIO.Mobile.Business.Pages
{
    public delegate void ChangedEventHandler();
}
