/*
 * Null and whitespace checks written as extension methods, plus joining and replacing the last
 * match in a string.
 */
using System.Collections.Generic;

namespace SyriRio.Elx
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string s) =>
            string.IsNullOrEmpty(s);

        public static bool IsNotNullOrEmpty(this string s) =>
            !string.IsNullOrEmpty(s);

        public static bool IsNullOrWhiteSpace(this string s) =>
            string.IsNullOrWhiteSpace(s);

        public static bool IsNotNullOrWhiteSpace(this string s) =>
            !string.IsNullOrWhiteSpace(s);

        public static string JoinWith(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// Matches ordinally. ("a.b.c", ".", "-") gives "a.b-c". If find is not present, source is
        /// returned as it is.
        /// </summary>
        public static string ReplaceLastOccurrence(this string source, string find, string replace)
        {
            var place = source.LastIndexOf(find, System.StringComparison.Ordinal);

            if (place == -1)
            {
                return source;
            }

            // Removes exactly find.Length characters at the match and inserts replace there, so
            // replace may be longer or shorter than find.
            var result = source.Remove(place, find.Length).Insert(place, replace);

            return result;
        }
    }
}
