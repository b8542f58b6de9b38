/*
 * A text box that checks and repairs its text against two CharList dependency properties. Any char
 * in InvalidChars makes the text invalid. A non-empty ValidChars also limits the text to its own
 * chars. IsValidInput and ConvertToValidInput override SpecializedTextBox hooks and apply the same
 * rules. The repair passes a space as the placeholder for offending chars.
 */
using System;
using System.Linq;
using System.Windows;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class SafeTextBox : SpecializedTextBox
    {
        /// <summary>
        /// These arrays back the default CharList instances in the property metadata, so every
        /// SafeTextBox that doesn't set the lists shares them.
        /// </summary>
        protected static char[] defaultInvalidChars = { Convert.ToChar(22), '#' };

        private const char invalidCharPlaceholder = ' ';
        /// <summary>
        /// An empty valid list means no whitelist: any char not in InvalidChars is accepted.
        /// </summary>
        protected static char[] defaultValidChars = new char[0];

        /// <summary>
        ///     Chars that are valid for this <see cref="ValidCharsProperty" />.
        /// </summary>
        public static readonly DependencyProperty ValidCharsProperty =
           DependencyProperty.Register(
                  "ValidChars",
                  typeof(CharList),
                  typeof(SafeTextBox),
                  new PropertyMetadata(new CharList(defaultValidChars))
           );

        /// <summary>
        ///     Chars that are invalid for this property <see cref="InvalidCharsProperty" />.
        /// </summary>
        public static readonly DependencyProperty InvalidCharsProperty =
           DependencyProperty.Register(
                  "InvalidChars",
                  typeof(CharList),
                  typeof(SafeTextBox),
                  new PropertyMetadata(new CharList(defaultInvalidChars))
           );

        public SafeTextBox()
        {
        }

        static SafeTextBox()
        {
            // Points the default style key at this type so the theme style for SafeTextBox is
            // looked up, not the one for the base text box.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SafeTextBox),
                new FrameworkPropertyMetadata(typeof(SafeTextBox)));
        }

        public CharList ValidChars
        {
            get => (CharList)GetValue(ValidCharsProperty);
            set => SetValue(ValidCharsProperty, value);
        }

        public CharList InvalidChars
        {
            get => (CharList)GetValue(InvalidCharsProperty);
            set => SetValue(InvalidCharsProperty, value);
        }

        #region Private methods

        /// <summary>
        /// Checks valid chars.
        /// </summary>
        protected override bool IsValidInput()
        {
            // Empty text is valid before either list is read.
            if (Text.Length == 0)
            {
                return true;
            }

            // The blacklist is checked first, so a char that is in both lists is still rejected.
            if (Text.IndexOfAny(InvalidChars.Chars) != -1)
            {
                return false;
            }

            if (ValidChars == null)
            {
                throw new ArgumentNullException(nameof(ValidChars));
            }

            // With ValidChars empty only the blacklist applies; otherwise every char must be
            // listed, so with ValidChars of '0' to '9' the text "12a" fails.
            return ValidChars.Chars.Length == 0 || Text.All(IsValidChar);
        }

        private bool IsValidChar(char character)
        {
            return ValidChars.Chars.Contains(character);
        }

        #endregion

        #region Protected methods

        protected override string ConvertToValidInput(string text)
        {
            if (ValidChars == null)
            {
                throw new ArgumentNullException(nameof(ValidChars));
            }

            // Replace invalid chars
            var result = text.ReplaceInvalidChars(InvalidChars.Chars, invalidCharPlaceholder);

            // The whitelist pass runs only when ValidChars has entries, which keeps the repair in
            // line with IsValidInput's rule that an empty list allows everything.
            if (ValidChars.Chars.Length != 0)
            {
                // Remove not valid chars (for performance reasons, only for specified valid chars)
                result = result.ReplaceNotValidChars(ValidChars.Chars, invalidCharPlaceholder);
            }

            return result;
        }
        #endregion
    }
}
