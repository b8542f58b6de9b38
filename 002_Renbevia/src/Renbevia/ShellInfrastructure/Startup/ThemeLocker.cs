using System;
using System.Reflection;
using System.Windows;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Makes WPF draw its controls in the Aero theme whatever theme Windows uses, so the program looks
    /// the same on every system. WPF keeps the theme it draws in the internal MS.Win32.UxThemeWrapper.
    /// </summary>
    public static class ThemeLocker
    {
        private const string ThemeName = "Aero";

        private const string ThemeColor = "NormalColor";

        public static void LockThemeToAero()
        {
            var wrapperType = typeof(FrameworkElement).Assembly.GetType("MS.Win32.UxThemeWrapper");
            if (wrapperType == null)
            {
                return;
            }

            const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Static;

            // .NET Framework 4.7.2 and later keep the three values in one ThemeState object.
            var stateField = wrapperType.GetField("_themeState", Flags);
            var stateType = wrapperType.GetNestedType("ThemeState", BindingFlags.NonPublic);
            if (stateField != null && stateType != null)
            {
                var state = Activator.CreateInstance(stateType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { true, ThemeName, ThemeColor }, null);
                stateField.SetValue(null, state);
                return;
            }

            wrapperType.GetField("_isActive", Flags)?.SetValue(null, true);
            wrapperType.GetField("_themeName", Flags)?.SetValue(null, ThemeName);
            wrapperType.GetField("_themeColor", Flags)?.SetValue(null, ThemeColor);
        }
    }
}
