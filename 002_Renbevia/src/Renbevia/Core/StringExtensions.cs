using System;
using System.Linq;
using System.Text;

namespace Renbevia.Core
{
    public static class StringExtensions
    {
        public static string Base64Encode(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string Base64Decode(this string base64Text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64Text));
        }

        /// <summary>
        /// Replaces the character at the index; where the index is outside the text (e.g. -1 of a search that found
        /// nothing), the text stays.
        /// </summary>
        public static string ReplaceAt(this string text, int index, char character)
        {
            if (index < 0 || index >= text.Length)
            {
                return text;
            }

            var characters = text.ToCharArray();
            characters[index] = character;
            return new string(characters);
        }

        /// <summary>
        /// Replaces each of the invalid characters by the placeholder.
        /// </summary>
        public static string ReplaceInvalidChars(this string text, char[] invalidChars, char placeholder)
        {
            if (string.IsNullOrEmpty(text) || invalidChars == null || invalidChars.Length == 0)
            {
                return text;
            }

            return new string(text.Select(character => invalidChars.Contains(character) ? placeholder : character).ToArray());
        }

        /// <summary>
        /// Replaces each character that is not one of the valid characters by the placeholder.
        /// </summary>
        public static string ReplaceNotValidChars(this string text, char[] validChars, char placeholder)
        {
            if (string.IsNullOrEmpty(text) || validChars == null)
            {
                return text;
            }

            return new string(text.Select(character => validChars.Contains(character) ? character : placeholder).ToArray());
        }

        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            return text.IndexOf(value, comparisonType) >= 0;
        }
    }
}
