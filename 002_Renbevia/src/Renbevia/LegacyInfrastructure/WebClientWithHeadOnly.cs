using System;
using System.Net;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// A web client that, with <see cref="HeadOnly"/> set, only asks whether a file is there (HTTP HEAD).
    /// </summary>
    public class WebClientWithHeadOnly : WebClient
    {
        public bool HeadOnly { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (this.HeadOnly && request is HttpWebRequest httpRequest)
            {
                httpRequest.Method = "HEAD";
            }

            return request;
        }
    }
}
