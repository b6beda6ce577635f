/*
 * Holds a serializable id, name and text triple with no behaviour of its own.
 */
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class Language
    {
        public string id { get; set; }
        public string name { get; set; }
        public string text { get; set; }
        public Language()
        {
        }
    }
}
