// Stand-in for Windows PowerShell 5.1's System.Management.Automation, written from its callers in
// this project: the types of System.Management.Automation.Runspaces that the library calls. A
// runspace talks to the Exchange stand-in (Exchange.cs): a local one to the server "localhost", a
// remote one to the host of its connection URI.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public class RunspaceConfiguration
    {
        private RunspaceConfiguration() { }

        public static RunspaceConfiguration Create() => new RunspaceConfiguration();

        // Snap-ins are not loaded: the local runspace reaches the Exchange stand-in directly.
        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            warning = null;
            return new PSSnapInInfo();
        }
    }

    public class PSSnapInException : RuntimeException
    {
        internal PSSnapInException(string message) : base(message) { }
    }

    public class InitialSessionState
    {
        private InitialSessionState() { }

        public static InitialSessionState CreateDefault() => new InitialSessionState();

        // Modules are not loaded; the stand-in knows only the Exchange commands of its JSON files.
        public void ImportPSModule(string[] name) { }

        public AuthorizationManager AuthorizationManager { get; set; }
    }

    public abstract class RunspaceConnectionInfo
    {
        internal RunspaceConnectionInfo() { }
    }

    public enum AuthenticationMechanism
    {
        Default = 0,
        Basic = 1,
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        internal readonly Uri Uri;
        internal readonly PSCredential Credential;

        /// <summary>
        /// shellUri is ignored, and AuthenticationMechanism and the Skip checks are only stored.
        /// Unlike the real class, only the URI's host and the credential reach Exchange.Logon.
        /// </summary>
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Credential = credential;
        }

        public AuthenticationMechanism AuthenticationMechanism { get; set; }
        public bool SkipCACheck { get; set; }
        public bool SkipCNCheck { get; set; }
        public bool SkipRevocationCheck { get; set; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration) =>
            runspaceConfiguration != null ? new Runspace(null) : throw new ArgumentNullException(nameof(runspaceConfiguration));

        public static Runspace CreateRunspace(InitialSessionState initialSessionState) =>
            initialSessionState != null ? new Runspace(null) : throw new ArgumentNullException(nameof(initialSessionState));

        /// <summary>
        /// Any connection info other than WSManConnectionInfo fails here with InvalidCastException,
        /// though PowerShell accepts other kinds.
        /// </summary>
        public static Runspace CreateRunspace(RunspaceConnectionInfo connectionInfo) =>
            new Runspace((WSManConnectionInfo)connectionInfo ?? throw new ArgumentNullException(nameof(connectionInfo)));
    }

    public class Runspace : IDisposable
    {
        private readonly WSManConnectionInfo connection;
        private string state = "BeforeOpen";

        internal Runspace(WSManConnectionInfo connection) { this.connection = connection; }

        // The Exchange stand-in server this runspace sends its commands to: Home, the one it was
        // opened on, until Import-PSSession changes it to a session's server.
        internal string Home;
        internal string Server;

        /// <summary>
        /// Here Open may be called again, even after Close, and simply reopens. Real PowerShell
        /// throws InvalidRunspaceStateException when the runspace is not in the BeforeOpen state.
        /// </summary>
        public void Open()
        {
            if (connection != null)
            {
                try { Exchange.Logon(connection.Uri.Host, connection.Credential); }
                catch { state = "Broken"; throw; }
                Home = connection.Uri.Host;
            }
            else
            {
                Home = "localhost";
            }
            Server = Home;
            state = "Opened";
        }

        public void Close() { state = "Closed"; }

        public void Dispose() => Close();

        public Pipeline CreatePipeline() => new Pipeline(this);

        internal void CheckOpened()
        {
            if (state != "Opened")
                throw new InvalidOperationException("Cannot perform operation because the runspace is not in the 'Opened' state. Current state of runspace is '" + state + "'.");
        }
    }

    public class Pipeline : IDisposable
    {
        private readonly Runspace runspace;

        internal Pipeline(Runspace runspace) { this.runspace = runspace; }

        public CommandCollection Commands { get; } = new CommandCollection();
        public PipelineReader<object> Error { get; } = new PipelineReader<object>();

        public Collection<PSObject> Invoke() => Invoke(null);

        /// <summary>
        /// A pipeline here may be invoked any number of times, whereas PowerShell's pipeline throws
        /// on a second Invoke.
        /// </summary>
        internal Collection<PSObject> Invoke(IEnumerable input) => Exchange.Run(runspace, Commands, input, Error.Write);

        public void Dispose() { }
    }

    public class PipelineReader<T>
    {
        private readonly Queue<T> items = new Queue<T>();

        internal PipelineReader() { }

        internal void Write(T item) => items.Enqueue(item);

        public int Count => items.Count;

        // The pipeline has finished by the time a caller can read, so the end is reached once the
        // queue is empty.
        public bool EndOfPipeline => items.Count == 0;

        public T Read() => items.Count > 0 ? items.Dequeue() : default(T);

        public Collection<T> NonBlockingRead()
        {
            var read = new Collection<T>();
            while (items.Count > 0) read.Add(items.Dequeue());
            return read;
        }

        public Collection<T> ReadToEnd() => NonBlockingRead();
    }

    public sealed class CommandCollection : Collection<Command>
    {
        internal CommandCollection() { }

        public void AddScript(string scriptContents) => Add(new Command(scriptContents, true));
    }

    public sealed class Command
    {
        public Command(string command) : this(command, false) { }

        internal Command(string command, bool isScript)
        {
            CommandText = command ?? throw new ArgumentNullException(nameof(command));
            IsScript = isScript;
        }

        internal readonly bool IsScript;

        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter>
    {
        internal CommandParameterCollection() { }

        public void Add(string name) => Add(name, null);

        public void Add(string name, object value) => Add(new CommandParameter(name, value));
    }

    public sealed class CommandParameter
    {
        internal CommandParameter(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }
}
