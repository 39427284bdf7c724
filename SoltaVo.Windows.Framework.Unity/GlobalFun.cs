using System.Net;
using System.Text;

namespace SoltaVo.Windows.Framework.Unity
{
    public static class GlobalFun
    {
        /// <summary>
        /// The body of an HTTP GET of the url, read as UTF-8. Failures throw (a WebException for
        /// network and HTTP errors) so callers can tell them apart.
        /// </summary>
        public static string GetStringFromUrl(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url);
            }
        }
    }
}
