// Stand-in for the Nuance NMSP client SDK (com.nuance.nmsp.client.sdk): the manager of the connection to the
// speech gateway, its parameters and codecs, and the SDK's own thread. No connection is ever opened to any
// address: the stand-in answers commands in this process (see Recognizer.cs) and fails to connect as the phone
// would with no network or no gateway address. Callbacks come on the SDK's thread, never on the UI thread.
using System;
using System.Collections.Generic;
using com.nuance.nmsp.client.sdk.common.defines;
using com.nuance.nmsp.client.sdk.components.general.oem;
using com.nuance.nmsp.client.sdk.oem;
using com.nuance.nmsp.client.sdk.oem.threading;

namespace com.nuance.nmsp.client.sdk
{
    /// <summary>Where the stand-in finds its recognizer: pocketsphinx's batch program and its US English model (Debian pocketsphinx, pocketsphinx-en-us).</summary>
    internal static class Setup
    {
        internal const string Program = "pocketsphinx_batch";
        internal const string Model = "/usr/share/pocketsphinx/model/en-us";
    }
}

namespace com.nuance.nmsp.client.sdk.common.defines
{
    public static class NMSPDefines
    {
        public enum Codec { PCM_8k, PCM_16k, PCM_44_1k }
    }
}

namespace com.nuance.nmsp.client.sdk.components.general
{
    /// <summary>A named parameter for the manager, a recorder or a command.</summary>
    public class Parameter
    {
        public enum TYPE { STRING }

        public Parameter(string name, byte[] value, TYPE type) { Name = name; Value = value; Type = type; }

        internal string Name { get; private set; }
        internal byte[] Value { get; private set; }
        internal TYPE Type { get; private set; }
    }

    public interface Manager
    {
        void shutdown();
    }

    public interface ManagerListener
    {
        void connected(string sessionId);
        void disconnected();
        void connectionFailed();
    }

    public static class ManagerFactory
    {
        /// <summary>A manager for the gateway at that address; it connects when the first command goes out.</summary>
        public static Manager createManager(string gatewayIP, short gatewayPort, string applicationId, byte[] applicationKey,
            NMSPDefines.Codec codec, List<Parameter> parameters, ManagerListener listener)
        {
            return new NmspManager(gatewayIP, listener);
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.general.oem
{
    using com.nuance.nmsp.client.sdk.components.core;
    using com.nuance.nmsp.client.sdk.components.general;

    internal class NmspManager : Manager
    {
        readonly string gateway;
        readonly ManagerListener listener;
        string session;

        internal NmspManager(string gateway, ManagerListener listener) { this.gateway = gateway; this.listener = listener; }

        internal volatile bool IsShutDown;

        /// <summary>On the SDK thread, as a command goes out: true when connected; else the listener hears connectionFailed.</summary>
        internal bool Connect()
        {
            if (!Gateway.Reachable(gateway))
            {
                listener.connectionFailed();
                return false;
            }
            if (session == null)
            {
                session = Guid.NewGuid().ToString("N");
                listener.connected(session);
            }
            return true;
        }

        public void shutdown()
        {
            if (IsShutDown) return;
            IsShutDown = true;
            if (session != null) SdkThread.Post(listener.disconnected);
        }
    }
}

namespace com.nuance.nmsp.client.sdk.components.core
{
    /// <summary>The speech gateway. Nothing is sent to its address: it is reachable when it has one and the phone's network is on.</summary>
    internal static class Gateway
    {
        internal static bool Reachable(string address) { return !string.IsNullOrEmpty(address) && PhoneState.NetworkAvailable; }
    }
}

namespace com.nuance.nmsp.client.sdk.oem
{
    /// <summary>What the SDK reads from the phone (the platform stand-in): its network and what its microphone hears.</summary>
    internal static class PhoneState
    {
        internal static bool NetworkAvailable { get { return Microsoft.Phone.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); } }

        /// <summary>The WAV file of what the user says into this recording (the phone's `mic` command), or null.</summary>
        internal static string TakeSpeech() { return Microsoft.Xna.Framework.Audio.Microphone.TakeSpeech(); }
    }
}

namespace com.nuance.nmsp.client.sdk.oem.threading
{
    /// <summary>
    /// The SDK's thread: jobs run one at a time, in the order posted, off the UI thread. The phone counts them as
    /// device work, so it shows its screen once they are done.
    /// </summary>
    internal static class SdkThread
    {
        static readonly Queue<Action> jobs = new Queue<Action>();
        static bool running;

        internal static void Post(Action job)
        {
            lock (jobs)
            {
                jobs.Enqueue(job);
                if (running) return;
                running = true;
            }
            StandIn.Device.Background(Drain);
        }

        static void Drain()
        {
            while (true)
            {
                Action job;
                lock (jobs)
                {
                    if (jobs.Count == 0) { running = false; return; }
                    job = jobs.Dequeue();
                }
                try { job(); }
                catch { lock (jobs) running = false; throw; }
            }
        }
    }
}
