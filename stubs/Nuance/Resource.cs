// Stand-in for the Nuance NMSP client SDK's NMAS resource (com.nuance.nmsp.client.sdk.components.resource.*):
// the resource made on a manager, its dictionaries and parameters, the commands sent with it and what they
// answer (a query result, error or retry, or a command event). The answer is worked out in this process from
// the command's audio (see Recognizer.cs); it reaches the command's listener on the SDK's thread.
using System.Collections.Generic;
using com.nuance.nmsp.client.sdk.components.general;
using com.nuance.nmsp.client.sdk.components.general.oem;
using com.nuance.nmsp.client.sdk.components.general.transaction;
using com.nuance.nmsp.client.sdk.components.resource.impl.nmas;
using com.nuance.nmsp.client.sdk.components.resource.nmas;
using com.nuance.nmsp.client.sdk.oem.threading;

namespace com.nuance.nmsp.client.sdk.components.resource
{
    public interface Resource
    {
        void freeResource(int disconnectTimeout);
    }
}

namespace com.nuance.nmsp.client.sdk.components.resource.common
{
    public interface ResourceListener
    {
        void resourceUnloaded(short eventCode);
    }

    public class ResourceException : System.Exception
    {
        public ResourceException(string message) : base(message) { }
    }

    public static class ResourceUtil
    {
        /// <summary>The device's id, sent with each command.</summary>
        public static readonly string UniqueID = System.Guid.NewGuid().ToString("N");
    }
}

namespace com.nuance.nmsp.client.sdk.components.resource.nmas
{
    using com.nuance.nmsp.client.sdk.components.resource.common;
    using com.nuance.nmsp.client.sdk.components.resource.@internal;

    public interface NMASResourceListener : ResourceListener
    {
        void PDXCommandCreated(string sessionId);
    }

    public static class NMASResourceFactory
    {
        public static NMASResource createNMASResource(Manager manager, NMASResourceListener listener, List<Parameter> parameters, string applicationName)
        {
            return new NmasResource((NmspManager)manager, listener);
        }
    }

    public interface NMASResource : resource.Resource
    {
        Dictionary createPDXDictionary();
        NMASParameter createPDXDictParam(string name, Dictionary dictionary);
        AudioParam createPDXAudioParam(string name);
        Command createCommand(PDXCommandListener listener, string commandName, string commandVersion, string language,
            string carrier, string model, string uniqueId, List<Parameter> optionalParameters, int timeout);
    }

    /// <summary>A PDX dictionary: named strings, byte strings and dictionaries.</summary>
    public interface Dictionary
    {
        void addUTF8String(string key, string value);
        string getUTF8String(string key);
        byte[] getByteString(string key);
        Dictionary getDictionary(string key);
        bool containsKey(string key);
    }

    /// <summary>A named value a command sends: a dictionary, or audio (<see cref="AudioParam"/>).</summary>
    public class NMASParameter
    {
        internal NMASParameter(string name, Dictionary value) { Name = name; Value = value; }
        internal string Name { get; private set; }
        internal Dictionary Value { get; private set; }
    }

    public interface Command
    {
        void sendParam(NMASParameter parameter);
        void end();
    }

    public interface PDXCommandListener
    {
        void PDXQueryResultReturned(QueryResult result);
        void PDXQueryErrorReturned(QueryError error);
        void PDXQueryRetryReturned(QueryRetry retry);
        void PDXCommandEvent(com.nuance.nmsp.client.sdk.components.resource.nmas.PDXCommandEvent eventCode);
    }

    public enum PDXCommandEvent { ERROR_QAC_TIMEOUT }

    /// <summary>The server's answer: a dictionary (for dictation, "body" holds the "transcription").</summary>
    public interface QueryResult : Dictionary { }

    public class QueryError
    {
        internal QueryError(short error, string description, string parameter) { Error = error; Description = description; Parameter = parameter; }
        public short Error { get; private set; }
        public string Description { get; private set; }
        public string Parameter { get; private set; }
    }

    /// <summary>The server asks the user to try again, for the cause given (0x02: no speech detected; 0x59: no speech after the start).</summary>
    public class QueryRetry
    {
        internal QueryRetry(short cause, string name, string prompt) { Cause = cause; Name = name; Prompt = prompt; }
        public short Cause { get; private set; }
        public string Name { get; private set; }
        public string Prompt { get; private set; }
    }
}

namespace com.nuance.nmsp.client.sdk.components.resource.impl.nmas
{
    public class PDXDictionary : Dictionary
    {
        readonly Dictionary<string, object> entries = new Dictionary<string, object>();

        internal void Add(string key, object value) { entries[key] = value; }

        public void addUTF8String(string key, string value) { entries[key] = value; }
        public string getUTF8String(string key) { return (string)entries[key]; }
        public byte[] getByteString(string key) { return (byte[])entries[key]; }
        public Dictionary getDictionary(string key) { return (Dictionary)entries[key]; }
        public bool containsKey(string key) { return entries.ContainsKey(key); }
    }

    /// <summary>A message from the server: its dictionary, and <see cref="Message"/> the bytes of its payload.</summary>
    public class PDXMessage : PDXDictionary, QueryResult
    {
        internal PDXMessage(byte[] message) { Message = message; }
        public byte[] Message { get; private set; }
    }
}

namespace com.nuance.nmsp.client.sdk.components.resource.@internal
{
    using com.nuance.nmsp.client.sdk.components.resource.common;

    /// <summary>
    /// The NMAS resource. Freeing it drops the answers of the commands sent so far (none reaches its listener);
    /// the resource stays usable, so a later command is served again.
    /// </summary>
    internal class NmasResource : NMASResource
    {
        readonly NMASResourceListener listener;
        readonly List<Transaction> commands = new List<Transaction>();

        internal NmasResource(NmspManager manager, NMASResourceListener listener) { Manager = manager; this.listener = listener; }

        internal NmspManager Manager { get; private set; }
        internal NMASResourceListener Listener { get { return listener; } }

        public Dictionary createPDXDictionary() { return new PDXDictionary(); }
        public NMASParameter createPDXDictParam(string name, Dictionary dictionary) { return new NMASParameter(name, dictionary); }
        public AudioParam createPDXAudioParam(string name) { return new AudioParam(name); }

        public Command createCommand(PDXCommandListener listener, string commandName, string commandVersion, string language,
            string carrier, string model, string uniqueId, List<Parameter> optionalParameters, int timeout)
        {
            var command = new Transaction(this, listener, timeout);
            lock (commands) commands.Add(command);
            return command;
        }

        public void freeResource(int disconnectTimeout)
        {
            lock (commands)
            {
                foreach (var command in commands) command.Dropped = true;
                commands.Clear();
            }
            SdkThread.Post(() => listener.resourceUnloaded(0));
        }
    }
}
