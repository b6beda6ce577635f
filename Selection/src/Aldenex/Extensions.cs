namespace Aldenex.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The text with its {0}, {1}, ... placeholders filled, as string.Format does.</summary>
        public static string toFormat(this string format, params object[] args) => string.Format(format, args);
    }
}
