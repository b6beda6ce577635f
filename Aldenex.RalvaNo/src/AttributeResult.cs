using System;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Ratings of a single criterion in a selection result; NotDefined is 0 so a default value
    /// reads as unrated.
    /// </summary>
    [Serializable]
    public enum AttributeResult
    {
        NotDefined = 0,
        Default = NotDefined,
        Compliant = InTolerance,
        // the screens' names for the same ratings (colours: Good green, InTolerance yellow, Bad red)
        Undefined = NotDefined, OK = Good, Ok = Good, Selected = Good, Green = Good, HighSelection = Good,
        Attention = InTolerance, Suspicious = InTolerance, Orange = InTolerance, AverageSelection = InTolerance,
        Error = Bad, Excluded = Bad, NotListed = Bad, Regulation = Bad,

        Good = 1,

        Oversized = 2,

        InTolerance = 3,

        Bad = 4,
    }
}
