// Stand-in for the phone's System.Net.WebClient as a Windows Phone 7.0 app (003) has it: a request started on any
// thread raises its Completed event on the UI thread (the app's handlers rely on it). The work is .NET's HttpClient
// through the machine's proxy setting (the stand-in phone points it at the web services stand-in). The parts'
// builds leave .NET's own WebClient out (Directory.Build.targets), so that the apps bind to this one.
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net
{
    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);
    public delegate void UploadStringCompletedEventHandler(object sender, UploadStringCompletedEventArgs e);

    public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly string result;
        internal DownloadStringCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly Stream result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class UploadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly string result;
        internal UploadStringCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class WebClient
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();

        public event DownloadStringCompletedEventHandler DownloadStringCompleted;
        public event OpenReadCompletedEventHandler OpenReadCompleted;
        public event UploadStringCompletedEventHandler UploadStringCompleted;

        public void DownloadStringAsync(Uri address) { DownloadStringAsync(address, null); }

        public void DownloadStringAsync(Uri address, object userToken)
        {
            Start(address, HttpMethod.Get, null, (body, error, cancelled) =>
                DownloadStringCompleted?.Invoke(this, new DownloadStringCompletedEventArgs(body == null ? null : Text(body.Value), error, cancelled, userToken)));
        }

        public void OpenReadAsync(Uri address) { OpenReadAsync(address, null); }

        public void OpenReadAsync(Uri address, object userToken)
        {
            Start(address, HttpMethod.Get, null, (body, error, cancelled) =>
                OpenReadCompleted?.Invoke(this, new OpenReadCompletedEventArgs(body == null ? null : new MemoryStream(body.Value.bytes), error, cancelled, userToken)));
        }

        public void UploadStringAsync(Uri address, string method, string data, object userToken)
        {
            Start(address, new HttpMethod(method ?? "POST"), Encoding.GetBytes(data), (body, error, cancelled) =>
                UploadStringCompleted?.Invoke(this, new UploadStringCompletedEventArgs(body == null ? null : Text(body.Value), error, cancelled, userToken)));
        }

        public void CancelAsync() { cancel.Cancel(); }

        /// <summary>The answer's text in its declared charset, else in <see cref="Encoding"/>.</summary>
        string Text((byte[] bytes, string charset) body)
        {
            var encoding = Encoding;
            if (body.charset != null) try { encoding = Encoding.GetEncoding(body.charset.Trim('"')); } catch (ArgumentException) { }
            return encoding.GetString(body.bytes);
        }

        /// <summary>Sends the request off the UI thread; its answer (or error) reaches <paramref name="done"/> on the UI thread.</summary>
        void Start(Uri address, HttpMethod method, byte[] data, Action<(byte[] bytes, string charset)?, Exception, bool> done)
        {
            var dispatcher = Windows.Deployment.Current.Dispatcher;
            var request = new HttpRequestMessage(method, address);
            if (data != null) request.Content = new ByteArrayContent(data);
            foreach (string name in Headers)
                if (!request.Headers.TryAddWithoutValidation(name, Headers[name])) request.Content?.Headers.TryAddWithoutValidation(name, Headers[name]);
            Task.Run(async () =>
            {
                (byte[] bytes, string charset)? body = null;
                Exception error = null;
                try
                {
                    using var client = new HttpClient(new HttpClientHandler { Proxy = WebRequest.DefaultWebProxy, UseProxy = WebRequest.DefaultWebProxy != null });
                    using var response = await client.SendAsync(request, cancel.Token);
                    if (!response.IsSuccessStatusCode) throw new WebException("The remote server returned an error: (" + (int)response.StatusCode + ") " + response.ReasonPhrase + ".", WebExceptionStatus.ProtocolError);
                    body = (await response.Content.ReadAsByteArrayAsync(cancel.Token), response.Content.Headers.ContentType?.CharSet);
                }
                catch (Exception e) { error = cancel.IsCancellationRequested ? new WebException("The request was canceled.", WebExceptionStatus.RequestCanceled) : e as WebException ?? new WebException(e.Message, e); }
                dispatcher.BeginInvoke(() => done(body, error, cancel.IsCancellationRequested)); // body stays null on an error
            });
        }
    }
}
