  #pragma warning disable 1591

namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// The screen size a saved web page is laid out for, set through WebOptions.ScreenSize.
    /// </summary>
    [TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoScreenSize")]
    public enum MsoScreenSize
    {

        msoScreenSize1280x1024 = 7,
    }

    /// <summary>
    /// The code page a document is saved in, set through WebOptions.Encoding. The value is the Windows code page.
    /// </summary>
    [TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoEncoding")]
    public enum MsoEncoding
    {

        msoEncodingUTF8 = 65001,
    }

   #pragma warning restore 1591
}
