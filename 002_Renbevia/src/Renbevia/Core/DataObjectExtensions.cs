using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace Renbevia.Core
{
    public static class DataObjectExtensions
    {
        /// <summary>
        /// Adds a link to the drag data: the URL formats of the shell and an HTML anchor with the
        /// title as text and the description, when given, as its tooltip.
        /// </summary>
        public static void SetLinkData(this DataObject data, string title, string url, string description)
        {
            data.SetData("UniformResourceLocatorW", new MemoryStream(Encoding.Unicode.GetBytes(url + "\0")));
            data.SetData("UniformResourceLocator", new MemoryStream(Encoding.Default.GetBytes(url + "\0")));

            var titleAttribute = string.IsNullOrEmpty(description) ? string.Empty : " title=\"" + WebUtility.HtmlEncode(description) + "\"";
            var fragment = "<a href=\"" + WebUtility.HtmlEncode(url) + "\"" + titleAttribute + ">" + WebUtility.HtmlEncode(title) + "</a>";
            data.SetData(DataFormats.Html, ToClipboardHtml(fragment));
        }

        /// <summary>
        /// Wraps the fragment in the clipboard HTML format, whose header holds UTF-8 byte offsets.
        /// </summary>
        private static string ToClipboardHtml(string fragment)
        {
            const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            const string start = "<html><body><!--StartFragment-->";
            const string end = "<!--EndFragment--></body></html>";

            var headerLength = string.Format(header, 0, 0, 0, 0).Length;
            var startFragment = headerLength + Encoding.UTF8.GetByteCount(start);
            var endFragment = startFragment + Encoding.UTF8.GetByteCount(fragment);
            var endHtml = endFragment + Encoding.UTF8.GetByteCount(end);
            return string.Format(header, headerLength, endHtml, startFragment, endFragment) + start + fragment + end;
        }
    }
}
