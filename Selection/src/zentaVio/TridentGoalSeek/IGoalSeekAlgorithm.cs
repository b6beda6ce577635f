/*
 * Defines one calculation that maps a decimal input to a decimal result.
 */
using System;

namespace zentaVio.TridentGoalSeek
{
    public interface IGoalSeekAlgorithm
    {
        Decimal Calculate(Decimal inputVariable);
    }
}
