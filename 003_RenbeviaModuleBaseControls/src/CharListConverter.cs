/*
 * Converts between CharList and a comma-separated string. In that string each item is either a
 * decimal character code or one literal character. ConvertFrom parses the string item by item into
 * a CharList. ConvertTo always writes codes back, so the string "a,b" comes back as "97,98".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Renbevia.ModuleBase.Resources;

namespace Renbevia.ModuleBase.Controls
{
    public class CharListConverter : TypeConverter
    {
        public CharListConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object source)
        {
            if (!(source is string))
            {
                return base.ConvertFrom(context, culture, source);
            }

            // Splitting on ',' means a literal comma can't be one item; it has to be written as
            // its code 44.
            var asciiCodes = source.ToString().Split(',');

            var charList = new List<char>();

            foreach (var asciiCode in asciiCodes)
            {
                // Empty items, as in "65,,66" or a trailing comma, are skipped, so an empty string
                // yields an empty CharList.
                if (asciiCode.Equals(string.Empty))
                {
                    continue;
                }

                // Numbers are tried before literal chars, so "7" means code 7 and not the digit
                // seven; the digit has to be written as 55.
                if (int.TryParse(asciiCode, out var curValue))
                {
                    try
                    {
                        var curChar = Convert.ToChar(curValue);

                        charList.Add(curChar);
                    }
                    catch (Exception ex) when (ex is ArgumentException || ex is OverflowException)
                    {
                        // Convert.ToChar throws OverflowException for codes below 0 or above
                        // 65535; this rethrows it as an ArgumentException that names the bad item.
                        throw new ArgumentException(asciiCode + " " + ExceptionTexts.CharacterIsNotValid, ex);
                    }
                }
                else if (char.TryParse(asciiCode, out var currentChar))
                {
                    charList.Add(currentChar);
                }
                else
                {
                    // An item that is neither a number nor a single character, such as "ab",
                    // rejects the whole string.
                    throw new ArgumentException(asciiCode + " " + ExceptionTexts.CharacterIsNotValid);
                }
            }

            return new CharList(charList.ToArray());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            if (!(value is CharList charList))
            {
                throw new ArgumentException("Type is not valid.");
            }

            var charValue = string.Empty;

            foreach (var ch in charList.Chars)
            {
                charValue += (int)ch + ",";
            }

            // Strips the comma the loop leaves after the last code; for {'A','B'} the string
            // "65,66," becomes "65,66".
            charValue = charValue.TrimEnd(',').TrimStart(',');

            return charValue;
        }
    }
}
