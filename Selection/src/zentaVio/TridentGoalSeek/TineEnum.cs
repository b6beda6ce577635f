/*
 * Names left, middle and right tines, with zero meaning unknown.
 */
namespace zentaVio.TridentGoalSeek
{
    internal enum TineEnum
    {
        UnknownTine = 0,
        LeftTine,
        MiddleTine,
        RightTine
    }
}
