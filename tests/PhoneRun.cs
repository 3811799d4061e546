using System;
using System.IO;
using StandIn.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts an app on the in-process phone with its own empty data folder.</summary>
    public sealed class PhoneRun : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N"));
        /// <summary>This run's social network file (stubs/SocialNet), beside its data folder; absent until written.</summary>
        public string SocialFile { get { return Folder + "-social.txt"; } }
        public PhoneDevice Phone;
        public string Screen;

        readonly string lg;

        public PhoneRun(string app, string lg = null) { this.lg = lg; Start(app); }

        public string Start(string app)
        {
            Phone = PhoneDevice.Start(app, new PhoneOptions { DataFolder = Folder, LG = lg, SocialFile = SocialFile });
            return Screen = Phone.Do("wait 0");
        }

        public string Do(params string[] commands)
        {
            foreach (var c in commands) Screen = Phone.Do(c);
            return Screen;
        }

        /// <summary>Lets the phone run (at most 5 s) until the screen, or what was printed, shows what is awaited.</summary>
        public string Until(Func<string, bool> done)
        {
            for (int i = 0; i < 50 && !done(Screen); i++) Do("wait 0.1");
            return Screen;
        }

        public string Until(string text) { return Until(s => s.Contains(text)); }

        public void Dispose()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            if (File.Exists(SocialFile)) File.Delete(SocialFile);
        }
    }
}
