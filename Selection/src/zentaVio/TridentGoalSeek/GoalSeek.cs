using System;

namespace zentaVio.TridentGoalSeek
{
    public class GoalSeekResult
    {
        /// <summary>
        /// The input found for the target, or the nearest one tried when no input reaches it.
        /// </summary>
        public Decimal? InputVariable { get; internal set; }
    }

    /// <summary>
    /// Finds the input for which an algorithm returns a target value. The tines are spread over
    /// inputs of growing size (both signs) until two neighbours enclose the target, then the
    /// middle tine halves the enclosed span until it is narrower than the accuracy asked.
    /// </summary>
    public class GoalSeek
    {
        private readonly IGoalSeekAlgorithm algorithm;

        public GoalSeek(IGoalSeekAlgorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        /// <summary>
        /// Seeks the input giving targetValue, to accuracyLevel decimals of the input.
        /// </summary>
        public GoalSeekResult SeekResult(Decimal targetValue, int accuracyLevel)
        {
            Decimal step = (Decimal)Math.Pow(10, -accuracyLevel);
            Decimal?[] x = new Decimal?[4], d = new Decimal?[4];
            Decimal? best = null, bestD = null;

            // tines over -2^20 .. -2^-20, 0, 2^-20 .. 2^20, from left to right
            for (int k = -41; k <= 41 && x[(int)TineEnum.MiddleTine] == null; k++)
            {
                x[(int)TineEnum.LeftTine] = x[(int)TineEnum.RightTine];
                d[(int)TineEnum.LeftTine] = d[(int)TineEnum.RightTine];
                x[(int)TineEnum.RightTine] = k == 0 ? 0 : Math.Sign(k) * (Decimal)Math.Pow(2, Math.Abs(k) - 21);
                d[(int)TineEnum.RightTine] = Distance(x[(int)TineEnum.RightTine].Value, targetValue);
                Keep(x[(int)TineEnum.RightTine], d[(int)TineEnum.RightTine], ref best, ref bestD);
                if (d[(int)TineEnum.LeftTine] != null && d[(int)TineEnum.RightTine] != null && Math.Sign(d[(int)TineEnum.LeftTine].Value) != Math.Sign(d[(int)TineEnum.RightTine].Value))
                    x[(int)TineEnum.MiddleTine] = (x[(int)TineEnum.LeftTine] + x[(int)TineEnum.RightTine]) / 2;
            }

            while (x[(int)TineEnum.MiddleTine] != null && x[(int)TineEnum.RightTine] - x[(int)TineEnum.LeftTine] > step && bestD != 0)
            {
                d[(int)TineEnum.MiddleTine] = Distance(x[(int)TineEnum.MiddleTine].Value, targetValue);
                if (d[(int)TineEnum.MiddleTine] == null) break;
                Keep(x[(int)TineEnum.MiddleTine], d[(int)TineEnum.MiddleTine], ref best, ref bestD);
                TineEnum moved = Math.Sign(d[(int)TineEnum.MiddleTine].Value) == Math.Sign(d[(int)TineEnum.LeftTine].Value) ? TineEnum.LeftTine : TineEnum.RightTine;
                x[(int)moved] = x[(int)TineEnum.MiddleTine];
                d[(int)moved] = d[(int)TineEnum.MiddleTine];
                x[(int)TineEnum.MiddleTine] = (x[(int)TineEnum.LeftTine] + x[(int)TineEnum.RightTine]) / 2;
            }

            return new GoalSeekResult { InputVariable = best == null ? (Decimal?)null : Math.Round(best.Value, accuracyLevel) };
        }

        // output minus target, or null where the algorithm has no value for the input
        private Decimal? Distance(Decimal input, Decimal targetValue)
        {
            try { return algorithm.Calculate(input) - targetValue; }
            catch (ArithmeticException) { return null; }
        }

        private static void Keep(Decimal? input, Decimal? distance, ref Decimal? best, ref Decimal? bestD)
        {
            if (distance != null && (bestD == null || Math.Abs(distance.Value) < Math.Abs(bestD.Value)))
            {
                best = input;
                bestD = distance;
            }
        }
    }
}
