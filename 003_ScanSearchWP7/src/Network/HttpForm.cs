/*
 * Builds UTF-8 request bodies as byte arrays. UrlEncoded joins escaped key=value pairs with '&'.
 * Multipart writes one part per entry and ends with the closing boundary, which must be the
 * boundary the caller names in the request's Content-Type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ScanSearchWP7.Network
{
    /// <summary>
    /// Request bodies for the lookup service: form fields url-encoded, or multipart/form-data in
    /// which a Stream value becomes a JPEG file part and any other value a text field.
    /// </summary>
    public static class HttpForm
    {
        public static byte[] UrlEncoded(Dictionary<string, string> args)
        {
            StringBuilder sb = new StringBuilder();
            if (args != null)
            {
                foreach (KeyValuePair<string, string> pair in args)
                {
                    if (sb.Length > 0)
                        sb.Append('&');
                    // Null args give an empty body and a null value an empty value, e.g. {q: "a
                    // b", n: null} gives "q=a%20b&n=".
                    sb.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? ""));
                }
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        public static byte[] Multipart(Dictionary<string, object> args, string boundary)
        {
            MemoryStream body = new MemoryStream();
            foreach (KeyValuePair<string, object> pair in args)
            {
                Stream file = pair.Value as Stream;
                string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + pair.Key + "\"";
                if (file != null)
                    head += "; filename=\"" + pair.Key + ".jpg\"\r\nContent-Type: image/jpeg";
                Write(body, head + "\r\n\r\n");
                // CopyTo reads from the stream's current position, so the caller must rewind the
                // image stream first or only its remainder is sent.
                if (file != null)
                    file.CopyTo(body);
                else
                    Write(body, pair.Value == null ? "" : pair.Value.ToString());
                Write(body, "\r\n");
            }
            // The trailing "--" marks the last part.
            Write(body, "--" + boundary + "--\r\n");
            return body.ToArray();
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
