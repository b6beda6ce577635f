// Stand-in for NHyphenator's language patterns: reads Debian's /usr/share/hyphen/hyph_<culture>*.dic
// (hyphen-* packages); with no file for the culture the set is empty and words stay whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NHyphenator.Language
{
    public class Patterns : Dictionary<string, int[]>
    {
        private const string Folder = "/usr/share/hyphen";
        private int maxLength;

        public static Patterns Load(string culture)
        {
            var result = new Patterns();
            string name = (culture ?? "").Replace('-', '_');
            string lang = name.Split('_')[0];
            string file = !Directory.Exists(Folder) || lang.Length == 0 ? null : new[] { "hyph_" + name + ".dic", "hyph_" + name + "_*.dic", "hyph_" + lang + "_*.dic", "hyph_" + lang + ".dic" }
                .SelectMany(p => Directory.GetFiles(Folder, p).OrderBy(f => f)).FirstOrDefault();
            if (file == null)
                return result;
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            if (!lines[0].StartsWith("UTF-8", StringComparison.OrdinalIgnoreCase))
                lines = File.ReadAllLines(file, Encoding.GetEncoding(28591));
            foreach (string raw in lines.Skip(1))
            {
                string line = raw.Split('/')[0].Trim();
                if (line.Length == 0 || line[0] == '%' || line[0] == '#' || char.IsUpper(line[0]))
                    continue;
                var letters = new StringBuilder();
                var levels = new List<int> { 0 };
                foreach (char c in line)
                {
                    if (char.IsDigit(c)) levels[levels.Count - 1] = c - '0';
                    else { letters.Append(char.ToLowerInvariant(c)); levels.Add(0); }
                }
                string key = letters.ToString();
                result[key] = result.TryGetValue(key, out int[] old) ? old.Zip(levels, Math.Max).ToArray() : levels.ToArray();
                result.maxLength = Math.Max(result.maxLength, key.Length);
            }
            return result;
        }

        /// <summary>Levels between the letters of a lower-case word: [i] lies before letter i.</summary>
        public int[] Levels(string word)
        {
            string w = "." + word + ".";
            var levels = new int[w.Length + 1];
            for (int i = 0; i < w.Length; i++)
                for (int len = 1; len <= maxLength && i + len <= w.Length; len++)
                    if (TryGetValue(w.Substring(i, len), out int[] p))
                        for (int k = 0; k < p.Length; k++)
                            levels[i + k] = Math.Max(levels[i + k], p[k]);
            // Shift by the leading dot: position i+1 in w lies before letter i of word.
            return levels.Skip(1).Take(word.Length + 1).ToArray();
        }
    }
}
