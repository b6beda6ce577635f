// Stand-in for NHyphenator's Hyphenator (the NHyphenator library is served by no registry here).
// Liang's algorithm over the patterns of Debian's hyphen-* dictionaries; a word without patterns stays whole.
using System.Text;
using System.Text.RegularExpressions;
using NHyphenator.Language;

namespace NHyphenator
{
    public class Hyphenator
    {
        private readonly Patterns patterns;
        private readonly string hyphenateSymbol;
        private readonly int minWordLength, minLetterCount;
        private readonly bool hyphenateLastWord;

        public Hyphenator(string culture, string hyphenateSymbol = "&shy;", int minWordLength = 5, int minLetterCount = 3, bool hyphenateLastWord = false)
        {
            patterns = Patterns.Load(culture);
            this.hyphenateSymbol = hyphenateSymbol;
            this.minWordLength = minWordLength;
            this.minLetterCount = minLetterCount;
            this.hyphenateLastWord = hyphenateLastWord;
        }

        public string HyphenateText(string text)
        {
            var words = Regex.Matches(text, @"\p{L}+");
            var sb = new StringBuilder();
            int last = 0;
            for (int i = 0; i < words.Count; i++)
            {
                Match m = words[i];
                sb.Append(text, last, m.Index - last);
                sb.Append(i == words.Count - 1 && !hyphenateLastWord ? m.Value : HyphenateWord(m.Value));
                last = m.Index + m.Length;
            }
            return sb.Append(text, last, text.Length - last).ToString();
        }

        private string HyphenateWord(string word)
        {
            if (word.Length < minWordLength || patterns.Count == 0)
                return word;
            int[] levels = patterns.Levels(word.ToLowerInvariant());
            var sb = new StringBuilder();
            for (int i = 0; i < word.Length; i++)
            {
                // levels[i] is the level between letter i-1 and letter i.
                if (i >= minLetterCount && word.Length - i >= minLetterCount && levels[i] % 2 == 1)
                    sb.Append(hyphenateSymbol);
                sb.Append(word[i]);
            }
            return sb.ToString();
        }
    }
}
