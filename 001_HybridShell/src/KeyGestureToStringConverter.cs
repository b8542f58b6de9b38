using System.Windows.Input;

namespace HybridShell
{
    /// <summary>
    /// Converts key gestures of the modules into the text the menu keeps (e.g. "Ctrl+F9") and back.
    /// </summary>
    public static class KeyGestureToStringConverter
    {
        private static readonly KeyGestureConverter GestureConverter = new KeyGestureConverter();

        /// <summary>The gesture as invariant text; null for no gesture.</summary>
        public static string Convert(KeyGesture keyGesture)
        {
            return keyGesture == null ? null : GestureConverter.ConvertToInvariantString(keyGesture);
        }

        public static KeyGesture ConvertBack(string keyGestureText)
        {
            return (KeyGesture)GestureConverter.ConvertFromInvariantString(keyGestureText);
        }
    }
}
