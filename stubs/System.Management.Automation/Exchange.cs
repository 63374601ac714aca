// Stand-in for an Exchange server, behind the stand-in for Windows PowerShell 5.1's
// System.Management.Automation; both written from their callers in this project. Exchange is not
// on this machine: each server is a JSON file <server>.json in the folder named by the environment
// variable MBXMIG_EXCHANGE_DIR, holding the organisation as lists of objects by noun
// ({"Mailbox": [...], "MoveRequest": [...], ...}) and optionally the "Credential"
// ({"UserName": ..., "Password": ...}) a remote connection must present. Every answer comes from
// that file, and every change is written back to it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Management.Automation
{
    internal static class Exchange
    {
        // Verbs run on a noun's list; a noun is known when the server's file has a list of that name.
        private static readonly string[] Verbs = { "Get", "New", "Enable", "Set", "Remove", "Resume", "Suspend", "Start", "Stop", "Complete" };

        // The Status these verbs leave on the object they are applied to.
        private static readonly Dictionary<string, string> StatusOfVerb = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Resume", "InProgress" }, { "Suspend", "Suspended" }, { "Start", "Syncing" }, { "Stop", "Stopped" }, { "Complete", "Completing" },
        };

        // The properties an -Identity value is matched against.
        private static readonly string[] IdentityProperties = { "Identity", "Name", "Alias", "PrimarySmtpAddress", "UserPrincipalName", "DistinguishedName" };

        // Parameters that steer the command and are not stored on objects.
        private static readonly string[] CommonParameters = { "Confirm", "WhatIf", "ErrorAction", "WarningAction", "Verbose", "Debug" };

        // Fails, as WinRM would, when the server has no file or its file names another credential.
        internal static void Logon(string server, PSCredential credential)
        {
            string file = FileOf(server);
            string failure = null;
            if (file == null)
                failure = "The WinRM client cannot process the request because the server name cannot be resolved.";
            else if (Load(file)["Credential"] is JObject expected &&
                     (credential == null ||
                      !string.Equals((string)expected["UserName"], credential.UserName, StringComparison.OrdinalIgnoreCase) ||
                      (string)expected["Password"] != credential.Password))
                failure = "Access is denied.";
            if (failure != null)
                throw new PSRemotingTransportException("Connecting to remote server " + server + " failed with the following error message : " +
                                                       failure + " For more information, see the about_Remote_Troubleshooting Help topic.");
        }

        // Runs the commands as one pipeline: each gets the previous one's output as input. An unknown
        // command throws CommandNotFoundException; inside a script it is written as an error instead.
        internal static Collection<PSObject> Run(Runspace runspace, IList<Command> commands, IEnumerable input, Action<ErrorRecord> writeError)
        {
            runspace.CheckOpened();
            List<object> current = input?.Cast<object>().ToList();
            var none = new Collection<PSObject>();
            foreach (Command command in commands)
            {
                if (!command.IsScript)
                {
                    current = RunCommand(runspace, command, current, writeError).Cast<object>().ToList();
                    continue;
                }
                List<Command> steps = Script.Parse(command.CommandText);
                if (steps == null)
                {
                    writeError(new ErrorRecord(new CommandNotFoundException(Script.FirstWord(command.CommandText))));
                    return none;
                }
                current = new List<object>(current ?? new List<object>());
                if (steps.Count == 0) current.Clear();
                foreach (Command step in steps)
                {
                    try { current = RunCommand(runspace, step, current, writeError).Cast<object>().ToList(); }
                    catch (CommandNotFoundException e) { writeError(new ErrorRecord(e)); return none; }
                }
            }
            return commands.Count == 0 ? none : new Collection<PSObject>(current.Cast<PSObject>().ToList());
        }

        private static List<PSObject> RunCommand(Runspace runspace, Command command, List<object> input, Action<ErrorRecord> writeError)
        {
            string name = command.CommandText;
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (CommandParameter p in command.Parameters) parameters[p.Name] = p.Value ?? true; // a switch
            var output = new List<PSObject>();

            switch (name.ToLowerInvariant())
            {
                case "new-pssession":
                    return NewSession(parameters, writeError);
                // Real Import-PSSession brings the session's commands into the local session as
                // proxy functions. This stub only points the runspace's Server at the session's
                // host, so every later command in the runspace reads and writes that host's file.
                case "import-pssession":
                    string host = SessionHost(parameters);
                    if (host == null) writeError(Error("Cannot validate argument on parameter 'Session'. The argument is null. Provide a valid value for the argument, and then try running the command again."));
                    else runspace.Server = host;
                    return output;
                // Real Remove-PSSession closes the session, after which its imported commands
                // fail. Here nothing is closed: the runspace goes back to its Home server only
                // when the removed session's host is the current Server, and removing any other
                // session changes nothing.
                case "remove-pssession":
                    if (SessionHost(parameters) == runspace.Server) runspace.Server = runspace.Home;
                    return output;
                case "connect-msolservice":
                    // The cloud directory's sign-in takes the credential of the connected server's file.
                    parameters.TryGetValue("Credential", out object signIn);
                    if (!(Load(FileOf(runspace.Server))["Credential"] is JObject account) || !(signIn is PSCredential user) ||
                        !string.Equals((string)account["UserName"], user.UserName, StringComparison.OrdinalIgnoreCase) || (string)account["Password"] != user.Password)
                        writeError(Error("Authentication Error: Bad username or password."));
                    return output;
                // Real Get-Command lists every command the session has. Here parameters such as
                // -Name are ignored, and the answer is each verb of Verbs joined to each list in
                // the server's file, without Add-...Member or the session commands.
                case "get-command":
                    return Load(FileOf(runspace.Server)).Properties().Where(p => p.Value is JArray)
                        .SelectMany(p => Verbs.Select(v => new PSObject(new[] { Pair("Name", v + "-" + p.Name) }))).ToList();
            }

            int dash = name.IndexOf('-');
            string verb = dash > 0 ? name.Substring(0, dash) : "";
            string noun = dash > 0 ? name.Substring(dash + 1) : "";
            string file = FileOf(runspace.Server);
            JObject org = Load(file);
            JArray objects = ListOf(org, noun);
            if (objects == null && verb.Equals("Get", StringComparison.OrdinalIgnoreCase) && noun.EndsWith("Statistics", StringComparison.OrdinalIgnoreCase))
                objects = ListOf(org, noun.Substring(0, noun.Length - "Statistics".Length));
            // Get-Group lists the distribution groups too, as Exchange's does.
            if (verb.Equals("Get", StringComparison.OrdinalIgnoreCase) && noun.Equals("Group", StringComparison.OrdinalIgnoreCase) && ListOf(org, "DistributionGroup") != null)
                objects = new JArray((objects ?? new JArray()).Concat(ListOf(org, "DistributionGroup")));
            // Add-<Noun>Member adds the -Member value to the Members of the <Noun> named by -Identity.
            bool addMember = verb.Equals("Add", StringComparison.OrdinalIgnoreCase) && noun.EndsWith("Member", StringComparison.OrdinalIgnoreCase);
            if (addMember)
                objects = ListOf(org, noun.Substring(0, noun.Length - "Member".Length));
            if (objects == null || !(addMember || Verbs.Contains(verb, StringComparer.OrdinalIgnoreCase)))
                throw new CommandNotFoundException(name);

            var identities = new List<string>();
            if (parameters.TryGetValue("Identity", out object identity)) identities.Add(identity.ToString());
            else if (input != null) identities.AddRange(input.Select(o => o.ToString()));
            string server = runspace.Server;

            if (verb.Equals("Get", StringComparison.OrdinalIgnoreCase))
            {
                List<JObject> found = identities.Count == 0
                    ? objects.OfType<JObject>().ToList()
                    : identities.SelectMany(i => Find(objects, i, server, writeError)).ToList();
                // Other parameters that name a property of this noun's objects filter on it.
                foreach (var p in parameters.Where(p => !IsCommon(p.Key) && !p.Key.Equals("Identity", StringComparison.OrdinalIgnoreCase)))
                    if (objects.OfType<JObject>().Any(o => Property(o, p.Key) != null))
                        found = found.Where(o => Property(o, p.Key) != null &&
                                                 string.Equals(Property(o, p.Key).Value.ToString(), p.Value.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
                return found.Select(ToPSObject).ToList();
            }

            // Real Enable-Mailbox gives a mailbox to a recipient that already exists. Here Enable-
            // works like New-: it adds a fresh object, built from the parameters, to the noun's
            // list.
            if (verb.Equals("New", StringComparison.OrdinalIgnoreCase) || verb.Equals("Enable", StringComparison.OrdinalIgnoreCase))
            {
                var created = new JObject();
                // Every parameter that is not common becomes a property. A name the real cmdlet
                // lacks is therefore stored here, where PowerShell would fail parameter binding.
                foreach (var p in parameters.Where(p => !IsCommon(p.Key))) Assign(created, p.Key, p.Value);
                if (Property(created, "Identity") == null)
                {
                    JToken identityValue = Property(created, "Name")?.Value ?? Property(created, "Alias")?.Value;
                    if (identityValue != null) created.AddFirst(new JProperty("Identity", identityValue.DeepClone()));
                }
                objects.Add(created);
                Save(file, org);
                output.Add(ToPSObject(created));
                return output;
            }

            if (identities.Count == 0)
            {
                writeError(Error("Cannot process command because of one or more missing mandatory parameters: Identity."));
                return output;
            }
            foreach (string i in identities)
            {
                List<JObject> matches = Find(objects, i, server, writeError);
                if (matches.Count > 1)
                {
                    writeError(Error("The operation couldn't be performed because '" + i + "' matches multiple entries."));
                    continue;
                }
                foreach (JObject o in matches)
                {
                    // -WhatIf and -Confirm are dropped as common parameters, so Remove- deletes
                    // and Set- changes at once, whereas the real cmdlets change nothing under
                    // -WhatIf.
                    if (verb.Equals("Remove", StringComparison.OrdinalIgnoreCase))
                        o.Remove();
                    else if (addMember)
                    {
                        if (!(Property(o, "Members")?.Value is JArray members)) o["Members"] = members = new JArray();
                        members.Add(ToJson(parameters["Member"]));
                    }
                    else
                    {
                        if (verb.Equals("Set", StringComparison.OrdinalIgnoreCase))
                            foreach (var p in parameters.Where(p => !IsCommon(p.Key) && !p.Key.Equals("Identity", StringComparison.OrdinalIgnoreCase)))
                                if (p.Value is IDictionary change && (change.Contains("Add") || change.Contains("Remove"))) Change(o, p.Key, change);
                                else Assign(o, p.Key, p.Value);
                        else
                            Assign(o, "Status", StatusOfVerb[verb]);
                        // The verbs that change an object answer with it.
                        output.Add(ToPSObject(o));
                    }
                }
            }
            Save(file, org);
            return output;
        }

        private static List<PSObject> NewSession(Dictionary<string, object> parameters, Action<ErrorRecord> writeError)
        {
            string host = parameters.TryGetValue("ConnectionUri", out object uri)
                ? (uri as Uri ?? new Uri(uri.ToString())).Host
                : parameters.TryGetValue("ComputerName", out object computer) ? computer.ToString() : "localhost";
            parameters.TryGetValue("Credential", out object credential);
            parameters.TryGetValue("ConfigurationName", out object configuration);
            try
            {
                Logon(host, credential as PSCredential);
            }
            catch (PSRemotingTransportException e)
            {
                writeError(new ErrorRecord(new PSRemotingTransportException("[" + host + "] " + e.Message)));
                return new List<PSObject>();
            }
            // Real New-PSSession returns a PSSession. This stub returns a PSObject with only
            // ComputerName, ConfigurationName and State, and SessionHost reads ComputerName back
            // for Import-PSSession and Remove-PSSession.
            return new List<PSObject> { new PSObject(new[] { Pair("ComputerName", host), Pair("ConfigurationName", configuration), Pair("State", "Opened") }) };
        }

        private static string SessionHost(Dictionary<string, object> parameters) =>
            parameters.TryGetValue("Session", out object session) ? (session as PSObject)?.Members["ComputerName"]?.Value?.ToString() : null;

        private static List<JObject> Find(JArray objects, string identity, string server, Action<ErrorRecord> writeError)
        {
            List<JObject> found = objects.OfType<JObject>().Where(o => IdentityProperties.Any(n =>
                Property(o, n)?.Value is JValue v && string.Equals(v.ToString(), identity, StringComparison.OrdinalIgnoreCase))).ToList();
            if (found.Count == 0)
                writeError(Error("The operation couldn't be performed because object '" + identity + "' couldn't be found on '" + server + "'."));
            return found;
        }

        private static bool IsCommon(string parameter) => CommonParameters.Contains(parameter, StringComparer.OrdinalIgnoreCase);

        private static ErrorRecord Error(string message) => new ErrorRecord(new RuntimeException(message));

        private static KeyValuePair<string, object> Pair(string name, object value) => new KeyValuePair<string, object>(name, value);

        // ---- the JSON files ----

        private static string FileOf(string server)
        {
            string folder = Environment.GetEnvironmentVariable("MBXMIG_EXCHANGE_DIR");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder, "*.json")
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), server, StringComparison.OrdinalIgnoreCase));
        }

        // A server without a file is an empty organisation: it knows no nouns.
        private static JObject Load(string file) =>
            file == null
                ? new JObject()
                : JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JObject();

        private static void Save(string file, JObject org)
        {
            if (file != null) File.WriteAllText(file, org.ToString(Formatting.Indented));
        }

        private static JArray ListOf(JObject org, string noun) => noun.Length == 0 ? null : Property(org, noun)?.Value as JArray;

        private static JProperty Property(JObject o, string name) =>
            o.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        // Sets a property (keeping the spelling of an existing one) to a parameter value.
        private static void Assign(JObject o, string name, object value)
        {
            JToken token = ToJson(value);
            if (token == null) return;
            JProperty existing = Property(o, name);
            if (existing != null) existing.Value = token;
            else o.Add(name, token);
        }

        // A multivalued property given @{Add=...; Remove=...} gains and loses those values.
        private static void Change(JObject o, string name, IDictionary change)
        {
            JToken held = Property(o, name)?.Value;
            JArray list = held is JArray items ? new JArray(items.Children()) : new JArray(held is JValue single && single.Value != null ? new[] { single } : new JToken[0]);
            foreach (JToken item in Values(change["Remove"]))
                foreach (JToken gone in list.Where(h => string.Equals(h.ToString(), item.ToString(), StringComparison.OrdinalIgnoreCase)).ToList())
                    gone.Remove();
            foreach (JToken item in Values(change["Add"]))
                list.Add(item);
            if (Property(o, name) != null) Property(o, name).Value = list;
            else o.Add(name, list);
        }

        private static IEnumerable<JToken> Values(object value) =>
            value == null ? Enumerable.Empty<JToken>() : ToJson(value) is JArray items ? items : new[] { ToJson(value) };

        // A credential is stored as its user name; a password is not stored at all.
        private static JToken ToJson(object value)
        {
            switch (value)
            {
                case PSCredential credential: return credential.UserName;
                case SecureString _: return null;
                case string text: return text;
                case PSObject psObject: return psObject.ToString();
                case IEnumerable list: return new JArray(list.Cast<object>().Select(ToJson).Where(t => t != null));
                default:
                    return value.GetType().IsPrimitive || value is DateTime || value is decimal ? new JValue(value) : (JToken)value.ToString();
            }
        }

        private static PSObject ToPSObject(JObject o) =>
            new PSObject(o.Properties().Select(p => Pair(p.Name, FromJson(p.Value))));

        // Numbers that fit come back as Int32, lists as a PSObject whose text joins the items with
        // spaces, nested objects as PSObjects.
        private static object FromJson(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ToPSObject((JObject)token);
                case JTokenType.Array: return new PSObject(token.Select(FromJson).ToList());
                case JTokenType.Integer:
                    long number = token.Value<long>();
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                default: return (token as JValue)?.Value;
            }
        }
    }
}
