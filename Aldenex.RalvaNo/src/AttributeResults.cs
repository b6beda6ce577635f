/*
 * Carries one attribute check outcome: a usability flag, a verdict, a numeric value and text. It
 * also ranks AttributeResult verdicts by their enum order: Worse picks the verdict ordered later,
 * Best picks the one ordered earlier, and GetPoints adds up a fixed weight for each verdict.
 */
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class AttributeResults
    {
        /// <summary>
        /// Defaults to usable, with a NotDefined verdict, zero value and no text.
        /// </summary>
        public AttributeResults()
        {
            usable = true;
            verify = AttributeResult.NotDefined;
            value = 0.0;
            text = null;
        }
        public AttributeResults(bool dusable, AttributeResult dverify, double dvalue, string dtext)
        {
            usable = dusable;
            verify = dverify;
            value = dvalue;
            text = dtext;
        }

        public bool usable;
        public AttributeResult verify;
        public double value;
        public string text;

        /// <summary>
        /// Returns whichever argument sorts later in the enum order; on a tie, a2 is returned.
        /// </summary>
        public static AttributeResult Worse(AttributeResult a1, AttributeResult a2)
        {
            if (a1.CompareTo(a2) <= 0)
            {
                // a1 <= a2
                return a2; // a2 has lower priority
            }
            else
            {
                // a2 < a1
                return a1; // a1 has lower priority
            }
        }
        /// <summary>
        /// Starts from Good and only moves to values ordered at or after it, so the result is never
        /// ordered before Good; an empty array returns Good.
        /// </summary>
        public static AttributeResult Worse(params AttributeResult[] ar)
        {
            AttributeResult aTemp = AttributeResult.Good;

            for (int i = 0; i < ar.Length; i++)
            {
                if (aTemp.CompareTo(ar[i]) <= 0) // aTemp <= ar[i]
                {
                    // aTemp <= ar[i]
                    aTemp = ar[i]; // assign value to higher priority
                }
            }

            return aTemp;
        }

        /// <summary>
        /// Starts from Bad and only moves to values ordered at or before it, so the result is never
        /// ordered after Bad; an empty array returns Bad.
        /// </summary>
        public static AttributeResult Best(AttributeResult[] ar)
        {
            AttributeResult aTemp = AttributeResult.Bad;

            for (int i = 0; i < ar.Length; i++)
            {
                if (aTemp.CompareTo(ar[i]) >= 0) // aTemp >= ar[i]
                {
                    // aTemp >= ar[i]
                    aTemp = ar[i]; // assign value to lower priority
                }
            }
            return aTemp;
        }

        /// <summary>
        /// NotDefined weighs the same as Good, and any value not listed falls to default and adds
        /// nothing; for example {Good, Bad, InTolerance} gives 1 + 4 + 3 = 8.
        /// </summary>
        public static int GetPoints(AttributeResult[] ar)
        {
            // +0 BEST
            // +1 GOOD
            // +2 OVERSIZED
            // +3 TOLERANCE
            // +4 BAD
            int priority = 0;
            for (int i = 0; i < ar.Length; i++)
            {
                switch (ar[i])
                {

                    case AttributeResult.Good:
                        priority = priority + 1;
                        break;

                    case AttributeResult.Oversized:
                        priority = priority + 2;
                        break;

                    case AttributeResult.InTolerance:
                        priority = priority + 3;
                        break;

                    case AttributeResult.Bad:
                        priority = priority + 4;
                        break;

                    case AttributeResult.NotDefined:
                        priority = priority + 1;
                        break;

                    default:
                        break;
                }
            }

            return priority;
        }
    }
}
