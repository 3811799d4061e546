// Stand-in for the Internet as 003 reaches it: a small HTTP/1.1 server on 127.0.0.1 (a free port) that the phone
// makes the app's HTTP proxy, so the app's URLs stay as written. A proxied request names its whole URL; the server
// answers it by host and path from its services (Services.cs). While the phone's network is off it drops every
// connection unanswered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn.WebServices
{
    public sealed class Request
    {
        public string Method;
        public Uri Url;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        /// <summary>The query's or a form body's fields, URL-decoded.</summary>
        public static Dictionary<string, string> Fields(string text)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (text ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                fields[key] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
            }
            return fields;
        }

        static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
    }

    public sealed class Answer
    {
        public int Status = 200;
        public string ContentType = "text/xml; charset=utf-8";
        public byte[] Body = new byte[0];

        public static Answer Text(int status, string contentType, string text) { return new Answer { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) }; }
        public static Answer Xml(System.Xml.Linq.XElement root) { return Text(200, "text/xml; charset=utf-8", root.ToString(System.Xml.Linq.SaveOptions.DisableFormatting)); }
        public static Answer NotFound(Request r) { return Text(404, "text/plain", "No service at " + r.Url); }
    }

    public sealed class WebServer
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Services services;

        /// <summary>False while the phone has no network: connections are dropped.</summary>
        public Func<bool> Online = () => true;
        public int Port { get; private set; }
        public Services Services { get { return services; } }

        WebServer(Services services) { this.services = services; }

        /// <summary>Starts listening on 127.0.0.1 at a free port.</summary>
        public static WebServer Start(Services services)
        {
            var server = new WebServer(services);
            server.listener.Start();
            server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
            new Thread(server.Accept) { IsBackground = true, Name = "web services" }.Start();
            return server;
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    if (!Online()) return;
                    var request = Read(stream);
                    if (request == null) return;
                    Answer answer;
                    try { answer = services.Answer(request); }
                    catch (Exception e) { answer = Answer.Text(500, "text/plain", e.Message); }
                    if (!Online()) return;
                    // Any status other than 200 or 404 gets the reason phrase "Error" here, where
                    // HTTP names each status ("Bad Request" for 400, "Internal Server Error" for
                    // 500). Each connection also serves one request and then closes, where
                    // HTTP/1.1 keeps connections open by default.
                    var head = "HTTP/1.1 " + answer.Status + " " + (answer.Status == 200 ? "OK" : answer.Status == 404 ? "Not Found" : "Error") + "\r\n"
                        + "Content-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length + "\r\nConnection: close\r\n\r\n";
                    var bytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Write(answer.Body, 0, answer.Body.Length);
                }
                catch (IOException) { }
            }
        }

        /// <summary>One request: its line, headers and body (Content-Length or chunked; 100-continue answered).</summary>
        static Request Read(NetworkStream stream)
        {
            var line = ReadLine(stream);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            var request = new Request { Method = parts[0] };
            string header;
            while (!string.IsNullOrEmpty(header = ReadLine(stream)))
            {
                var colon = header.IndexOf(':');
                if (colon > 0) request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }
            var target = parts.Length > 1 ? parts[1] : "/";
            request.Headers.TryGetValue("Host", out var host);
            request.Url = target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? new Uri(target) : new Uri("http://" + (host ?? "localhost") + target);
            if (request.Headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(go, 0, go.Length);
            }
            var body = new MemoryStream();
            if (request.Headers.TryGetValue("Transfer-Encoding", out var te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int size;
                while ((size = int.Parse(ReadLine(stream).Split(';')[0], NumberStyles.HexNumber)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
            }
            else if (request.Headers.TryGetValue("Content-Length", out var length)) Copy(stream, body, int.Parse(length, CultureInfo.InvariantCulture));
            request.Body = body.ToArray();
            return request;
        }

        static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var n = from.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (n <= 0) throw new IOException("The request ended early");
                to.Write(buffer, 0, n);
                count -= n;
            }
        }

        static string ReadLine(Stream stream)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }
    }
}
