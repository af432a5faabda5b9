/*
 * Enumerates the two choices: a minimum or a maximum.
 */
namespace Obviria.Core
{
    public enum MinOrMax
    {
        Minimum,
        Maximum
    }
}
