using System.Net;

namespace ScanSearchWP7
{
    /// <summary>
    /// URL and HTML encoding for the app's own code. It sits in the root namespace so that every
    /// file under ScanSearchWP7 finds it before System.Net.HttpUtility, whether or not it imports
    /// System.Net. Spaces become '+' in URL encoding.
    /// </summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }

        public static string HtmlEncode(string html)
        {
            return WebUtility.HtmlEncode(html);
        }
    }
}
