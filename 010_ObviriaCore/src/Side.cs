/*
 * Enumerates four compass sides, with Top, Right, Bottom and Left as aliases that hold the same
 * values.
 */
namespace Obviria.Core
{
    public enum Side
    {
        North,
        East,
        South,
        West,
        Top = North,
        Right = East,
        Bottom = South,
        Left = West
    }
}
