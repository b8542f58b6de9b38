using System;
using System.IO;
using System.Windows;
using Renbevia.Win32;

namespace HybridShell
{
    /// <summary>
    /// Class to handle system colors for application.
    /// </summary>
    internal class CustomSystemColors
    {
        private const int numberOfSystemColors = 1000;
        private const int numberOfCustomSystemColors = 31;

        private static uint[] customSystemColors = new uint[CustomSystemColors.numberOfSystemColors];

        private delegate uint GetSysColorDelegate(int colorIndex);

        private static GetSysColorDelegate customSysColorDelegate;

        /// <summary>
        /// Sets the custom system colors for this process if no debugger is attached.
        /// </summary>
        /// <returns><c>true</c> if custom system colors were successfully redirected to this process, <c>false</c> otherwise</returns>
        internal static bool SetCustomSystemColorsForThisProcessIfNoDebuggerAttached()
        {
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                return SetCustomSystemColorsForThisProcess();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the custom system colors for this process.
        /// </summary>
        /// <returns><c>true</c> if custom system colors were successfully redirected to this process, <c>false</c> otherwise</returns>
        private static bool SetCustomSystemColorsForThisProcess()
        {
            uint[] colorsArray = GetCurrentSysColors(numberOfSystemColors);

            ReadCustomSysColorsFromResource().CopyTo(colorsArray, 0);
            CustomSystemColors.customSystemColors = colorsArray;

            CustomSystemColors.customSysColorDelegate = new GetSysColorDelegate(GetCustomSysColor);

            try
            {
                ApiRedirection.RedirectApiProcedure("user32.dll", "GetSysColor", CustomSystemColors.customSysColorDelegate);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the custom sys colors from resource (colors.bin resource file).
        /// </summary>
        /// <returns>Returns an array of 31 sys color as uint.</returns>
        private static uint[] ReadCustomSysColorsFromResource()
        {
            var customSystemColorsArray = new uint[numberOfCustomSystemColors];
            Uri resourceLocater = new Uri("pack://application:,,,/HybridShell;component/Resources/Colors.bin", System.UriKind.Absolute);

            using (Stream resourceStream = Application.GetResourceStream(resourceLocater).Stream)
            using (BinaryReader binaryReader = new BinaryReader(resourceStream))
            {
                for (int i = 0; i < numberOfCustomSystemColors; i++)
                {
                    customSystemColorsArray[i] = binaryReader.ReadUInt32();
                }
            }

            return customSystemColorsArray;
        }

        /// <summary>
        /// Gets the current SysColors from Win32.
        /// </summary>
        /// <param name="numberOfColors">The number of colors to return.</param>
        /// <returns>
        /// An array of uints representing the system colors.
        /// </returns>
        private static uint[] GetCurrentSysColors(int numberOfColors)
        {
            var sysColors = new uint[numberOfColors];

            for (int i = 0; i < numberOfColors; ++i)
            {
                sysColors[i] = Win32Api.GetSysColor(i);
            }

            return sysColors;
        }

        /// <summary>
        /// Gets the custom sys color.
        /// </summary>
        /// <param name="colorIndex">Index of the color.</param>
        /// <returns>Returns the new ColorRef to use or 0 on an invalid index.</returns>
        private static uint GetCustomSysColor(int colorIndex)
        {
            uint result = 0;

            if (colorIndex < numberOfSystemColors)
            {
                result = customSystemColors[colorIndex];
            }

            return result;
        }
    }
}
