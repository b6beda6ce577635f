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

        Good = 1,

        Oversized = 2,

        InTolerance = 3,

        Bad = 4,
    }
}
