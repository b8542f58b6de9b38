/*
 * Turns a filter value into one of four match modes once, at construction, so that Matches does
 * little work per value. The modes are no filter (null or blank text), bool equality,
 * case-insensitive substring, and a compiled regex for '*' wildcards. Both the filter text and
 * each tested value are lowercased with the invariant culture before comparison.
 */
using System.Text.RegularExpressions;

namespace Renbevia.ModuleBase.Controls
{
    internal class DataGridPerformanceFilter
    {
        private readonly bool noFilter;
        private readonly bool? boolFilter;
        private readonly string simpleFilter;
        private readonly Regex regexFilter;

        public DataGridPerformanceFilter(object filter)
        {
            if (filter == null)
            {
                this.noFilter = true;
                return;
            }

            if (filter is bool)
            {
                bool boolFilter = (bool)filter;
                this.boolFilter = boolFilter;
                return;
            }

            string stringFilter = filter.ToString().ToLowerInvariant();

            if (string.IsNullOrWhiteSpace(stringFilter))
            {
                this.noFilter = true;
                return;
            }

            // Count wildcards
            int nonEscapedWildcards = stringFilter.Split(new[] { '*' }).Length - 1;
            int escapedWildcards = stringFilter.Split(new[] { "\\*" }, System.StringSplitOptions.None).Length - 1;

            // All wildcards are escaped -> replace with *
            bool containsEscapedWildcard = escapedWildcards > 0;

            if (nonEscapedWildcards > 0 && nonEscapedWildcards != escapedWildcards)
            {
                if (containsEscapedWildcard)
                {
                    // The placeholder shields escaped stars from the escape-and-replace steps. The
                    // filter text was lowercased, so it cannot itself contain this mixed-case
                    // placeholder.
                    stringFilter = stringFilter.Replace("\\*", "escapedWildcard");
                }

                stringFilter = Regex.Escape(stringFilter);
                // After Regex.Escape, each wildcard star has become "\*" and is replaced by
                // "[^|]*", meaning any run of characters other than '|'. Trace "a\*b*" →
                // "aescapedWildcardb*" → "aescapedWildcardb\*" → "aescapedWildcardb[^|]*" →
                // "a\*b[^|]*". The pattern is not anchored, so it matches anywhere in the value.
                stringFilter = stringFilter.Replace("\\*", "[^|]*");

                if (containsEscapedWildcard)
                {
                    stringFilter = stringFilter.Replace("escapedWildcard", "\\*");
                }

                this.regexFilter = new Regex(stringFilter, RegexOptions.Compiled);
            }
            else
            {
                this.simpleFilter = containsEscapedWildcard ? stringFilter.Replace("\\*", "*") : stringFilter;
            }
        }

        public bool Matches(object value)
        {
            // No filter at all
            if (this.noFilter)
            {
                return true;
            }

            if (this.boolFilter != null)
            {
                // A bool filter matches only a boxed bool of the same value. A string such as
                // "true" does not match.
                return this.boolFilter.Equals(value);
            }

            string stringValue = value?.ToString()?.ToLowerInvariant();

            // No wildcards in filter
            if (this.simpleFilter != null)
            {
                // A null value never matches a text filter.
                return stringValue?.Contains(this.simpleFilter) == true;
            }

            return stringValue != null && this.regexFilter.IsMatch(stringValue);
        }
    }
}
