// Stand-in for the phone's System.Net.HttpUtility (HTML decoding); .NET's System.Net.WebUtility does the work.
namespace System.Net
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}
