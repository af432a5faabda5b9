/*
 * Lists the kinds of advertising by fixed numeric values; 2 is left unassigned.
 */
namespace MELNERIO.Mobile.Business
{
    public enum AdType
    {
        None = 0,
        AdMob = 1,
        OwnMade = 3
    }
}
