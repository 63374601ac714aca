// Stand-in for Windows PowerShell 5.1's System.Management.Automation, written from its callers in
// this project: only the members the library calls. Commands are not run by PowerShell; they go to
// the Exchange stand-in in Exchange.cs. This file holds the types of the namespaces
// System.Management.Automation, .Remoting and .Host.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;

namespace System.Management.Automation
{
    public class PSObject
    {
        private readonly IList<object> items; // set when the object wraps a list (a multi-valued property)

        internal PSObject(IEnumerable<KeyValuePair<string, object>> members)
        {
            Members = new PSMemberInfoCollection<PSMemberInfo>();
            foreach (var m in members) Members.Items.Add(new PSMemberInfo(m.Key, m.Value));
        }

        internal PSObject(IList<object> items) : this(new KeyValuePair<string, object>[0]) { this.items = items; }

        public PSMemberInfoCollection<PSMemberInfo> Members { get; }

        // The wrapped list of a multi-valued property; an organisation object is its own base.
        public object BaseObject => items != null ? items : this;

        // Like PowerShell: a list joins its items with spaces; an object shows its Identity when it
        // has one, otherwise its members as @{Name=Value; ...}.
        public override string ToString()
        {
            if (items != null) return string.Join(" ", items);
            object identity = Members["Identity"]?.Value;
            if (identity != null) return identity.ToString();
            var parts = new List<string>();
            foreach (PSMemberInfo m in Members.Items) parts.Add(m.Name + "=" + m.Value);
            return "@{" + string.Join("; ", parts) + "}";
        }
    }

    public class PSMemberInfo
    {
        internal PSMemberInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PSMemberInfoCollection<T> where T : PSMemberInfo
    {
        internal readonly List<T> Items = new List<T>();
        internal PSMemberInfoCollection() { }

        // Names are matched without regard to case; a missing member gives null.
        public T this[string name] => Items.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class PSCredential
    {
        private readonly SecureString password;

        public PSCredential(string userName, SecureString password)
        {
            if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException(nameof(userName));
            UserName = userName;
            this.password = password ?? throw new ArgumentNullException(nameof(password));
        }

        internal string UserName { get; }
        internal string Password => new NetworkCredential(string.Empty, password).Password;
    }

    public class ErrorRecord
    {
        internal ErrorRecord(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public override string ToString() => Exception.Message;
    }

    public class RuntimeException : SystemException
    {
        internal RuntimeException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        internal CommandNotFoundException(string name)
            : base("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program. " +
                   "Check the spelling of the name, or if a path was included, verify that the path is correct and try again.") { }
    }

    public class PSSnapInInfo
    {
        internal PSSnapInInfo() { }
    }

    public class AuthorizationManager
    {
        public AuthorizationManager(string shellId) { }
    }

    public sealed class PSCommand
    {
        internal readonly List<Command> Commands = new List<Command>();

        public PSCommand AddCommand(string command) => AddCommand(new Command(command));

        public PSCommand AddCommand(Command command)
        {
            Commands.Add(command ?? throw new ArgumentNullException(nameof(command)));
            return this;
        }

        public PSCommand AddParameter(string parameterName, object value)
        {
            if (Commands.Count == 0) throw new InvalidOperationException("A command is required to add a parameter. A command must be added to the PowerShell instance before adding a parameter.");
            Commands[Commands.Count - 1].Parameters.Add(parameterName, value);
            return this;
        }

        public PSCommand AddScript(string script) => AddCommand(new Command(script, true));

        public void Clear() => Commands.Clear();
    }

    public sealed class PSDataStreams
    {
        internal PSDataStreams() { }
        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();
    }

    public class PSDataCollection<T> : Collection<T>
    {
        internal PSDataCollection() { }
    }

    public sealed class PowerShell : IDisposable
    {
        private PowerShell() { }

        public static PowerShell Create() => new PowerShell();

        public Runspace Runspace { get; set; }
        public PSCommand Commands { get; set; } = new PSCommand();
        public PSDataStreams Streams { get; } = new PSDataStreams();

        public PowerShell AddCommand(string cmdlet) { Commands.AddCommand(cmdlet); return this; }
        public PowerShell AddParameter(string parameterName, object value) { Commands.AddParameter(parameterName, value); return this; }
        public PowerShell AddScript(string script) { Commands.AddScript(script); return this; }

        // Without a runspace of its own it opens a local one, as PowerShell does. Like PowerShell,
        // Invoke does not clear the error stream of an earlier call.
        public Collection<PSObject> Invoke()
        {
            if (Runspace == null)
            {
                Runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
                Runspace.Open();
            }
            return Exchange.Run(Runspace, Commands.Commands, null, Streams.Error.Add);
        }

        public void Dispose() { }
    }

    public class RunspaceInvoke
    {
        private readonly Runspace runspace;

        public RunspaceInvoke(Runspace runspace) { this.runspace = runspace ?? throw new ArgumentNullException(nameof(runspace)); }

        public Collection<PSObject> Invoke(string command) => Invoke(command, null);

        public Collection<PSObject> Invoke(string command, IEnumerable input) => Invoke(command, input, out _);

        public Collection<PSObject> Invoke(string command, IEnumerable input, out IList errors)
        {
            Pipeline pipeline = runspace.CreatePipeline();
            pipeline.Commands.AddScript(command);
            Collection<PSObject> output = pipeline.Invoke(input);
            errors = pipeline.Error.NonBlockingRead();
            return output;
        }
    }
}

namespace System.Management.Automation.Remoting
{
    public sealed class PSSessionOption
    {
        public bool SkipCACheck { get; set; }
        public bool SkipCNCheck { get; set; }
        public bool SkipRevocationCheck { get; set; }
    }

    public class PSRemotingTransportException : RuntimeException
    {
        internal PSRemotingTransportException(string message) : base(message) { }
    }
}

namespace System.Management.Automation.Host
{
    // The library imports this namespace but uses nothing from it.
    internal static class NamespaceMarker { }
}
