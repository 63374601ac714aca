/*
 * Runs PowerShell commands, pipelines and scripts in one shared runspace that is opened lazily,
 * and returns the output objects. Depending on the overload, errors come back as the pipeline's
 * error reader, one joined string or a list. Every invoke path starts the runspace on first use
 * through InitializeRunspace. That method loads an Exchange snap-in chosen by ExchangeVerion when
 * Module is empty, or imports a module otherwise, and registers a resolver that loads management
 * assemblies from the install folder. Module and ExchangeVerion must be set before the first call:
 * once myRunSpace is non-null, later changes do nothing until Dispose clears it. A failed start
 * returns null and leaves the reason in szError, readable through ErrorMsg.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Management.Automation; //Needed for PS API
using System.Management.Automation.Runspaces; //Needed for PS API
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Reflection;

namespace MbxMigLib
{
    /// <summary>
    /// State lives in public fields, so callers can reach the runspace, snap-in configuration and
    /// last error directly; szError is overwritten or appended to by several methods and reflects
    /// the most recent path that set it.
    /// </summary>
    public class HCPowerShellEngine
    {
        /// <summary>
        /// Serves two roles: the registry subkey under HKLM that holds the log folder in the "Path"
        /// value, and a name that InitializeRunspace accepts as a module.
        /// </summary>
        public const string APPREG = "SOFTWARE\\EffluxMigrator";
        /// <summary>
        /// Set only on the snap-in path of InitializeRunspace and cleared by Dispose.
        /// </summary>
        public RunspaceConfiguration rc;
        /// <summary>
        /// A non-null value after AddPSSnapIn is treated as a failed load.
        /// </summary>
        public PSSnapInException warning;
        public PSSnapInInfo info;
        /// <summary>
        /// Null means the runspace has not been started; every invoke method checks this and calls
        /// InitializeRunspace when it is null.
        /// </summary>
        public Runspace myRunSpace;
        public String szError;
        /// <summary>
        /// Built on top of myRunSpace by InitializeRunspaceInvoke and used only by the
        /// RunspaceInvoke overloads.
        /// </summary>
        public RunspaceInvoke ri;

        protected String m_szVersion;
        /// <summary>
        /// Only the value "8" is tested; any other value, including null, selects the E2010
        /// snap-in.
        /// </summary>
        public String ExchangeVerion
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_szVersion; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_szVersion = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HCPowerShellEngine()
        {
            // With empty strings, InitializeRunspace takes the snap-in path by default.
            this.szError = "";
            this.m_szModule = "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected Boolean InitializeRunspace()
        {
            // Used only on the module path; the snap-in path builds a RunspaceConfiguration
            // instead.
            InitialSessionState iss = null;

            //set new assembly resolver
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);

            // An empty module name selects the Exchange snap-in path; a module name selects the
            // module path. Any other module name creates no runspace, so initialization fails and
            // szError holds the reason.
            if (String.IsNullOrEmpty(this.m_szModule))
            {
                // create the runspace configuration
                rc = RunspaceConfiguration.Create();
                warning = null;

                //If exchange 2007 load the Microsoft.Exchange.Management.PowerShell.Migration snapin
                if (this.m_szVersion == "8")
                {
                    // An exact string comparison, so "8" selects this snap-in and a value such as
                    // "8.0" does not.
                    info = rc.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Migration", out warning);
                }
                else
                {
                    info = rc.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);
                }

                // szError is reset only on the snap-in path, so on the module path any earlier
                // error text stays until something overwrites it.
                this.szError = "";

                // Returning before CreateRunspace leaves myRunSpace null, so the next invoke call
                // tries the whole initialization again.
                if (warning != null)
                {
                    this.szError = "Could not load PowerShell Snapin: " + warning.Message;
                    return false;
                }

                // The runspace is created here but opened only after the branches, so both paths
                // share the Open call below.
                myRunSpace = RunspaceFactory.CreateRunspace(rc);
            }
            else if (Module.ToLowerInvariant() == APPREG.ToLowerInvariant() || Module.ToLowerInvariant() == "efpsmodule.dll")
            {
                // The module comparison above ignores case, so "EfPsModule.DLL" matches as well;
                // CreateDefault supplies the standard commands alongside the imported module.
                iss = InitialSessionState.CreateDefault();
                iss.ImportPSModule(new string[] { this.Module });
                myRunSpace = RunspaceFactory.CreateRunspace(iss);
            }
            else
            {
                // myRunSpace stays null here, so the caller gets null and every later call repeats
                // this check.
                this.szError = "Unknown PowerShell module: " + this.Module;
                return false;
            }

            // Open is synchronous, and an exception from it is not caught here, so it reaches the
            // invoke method's caller.
            myRunSpace.Open();
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // An exception from Close skips the assignments below, so the fields are cleared only
            // when Close succeeds; the message goes to szError instead of being thrown.
            try
            {
                if (myRunSpace != null)
                {
                    myRunSpace.Close();
                    // ri wraps the closed runspace, so it is dropped with it; the next
                    // RunspaceInvoke call builds a new runspace and wrapper.
                    rc = null;
                    myRunSpace = null;
                    ri = null;
                }
            }
            catch (Exception ex)
            {
                this.szError = ex.Message;
            }
        }


        /// <summary>
        /// Commands run as one pipeline in collection order, each feeding its output to the next;
        /// the error reader is captured before the pipeline is disposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvoke(
        Collection<Command> PSCommands, out PipelineReader<object> Errors)
        {
            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();

            foreach (Command cmd in PSCommands)
            {
                pipeline.Commands.Add(cmd);
            }

            // Invoke blocks until the pipeline ends; terminating errors are thrown to the caller,
            // and non-terminating ones collect in pipeline.Error.
            Collection<PSObject> retVal = pipeline.Invoke();
            Errors = pipeline.Error;

            pipeline.Dispose();
            pipeline = null;
            return retVal;
        }

        /// <summary>
        /// Error records are joined into one string with no separator, so two errors whose text is
        /// "A" and "B" give "AB".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvokeRemotePS(
        Collection<Command> PSCommands, out string Errors)
        {
            // Starting at "" means a call that runs with no errors returns "", while a failed
            // runspace start returns null, so callers can tell the two apart.
            Errors = "";

            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }
            
            Pipeline pipeline = myRunSpace.CreatePipeline();

            foreach (Command cmd in PSCommands)
            {
                pipeline.Commands.Add(cmd);
            }

            ICollection<PSObject> retVal = pipeline.Invoke();

            if (pipeline.Error != null)
            {
                if (pipeline.Error.Count > 0)
                {
                    // Each Read removes one record, so Count falls to zero and the loop ends.
                    while (pipeline.Error.Count > 0)
                    {
                        Errors += pipeline.Error.Read().ToString();
                    }
                }
            }
            
            pipeline.Dispose();
            pipeline = null;
            return retVal;
        }

        /// <summary>
        /// Returns the output directly; only exceptions from Invoke signal failure, because the
        /// error stream is not exposed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvoke(Collection<Command> PSCommands)
        {
            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                    return null;
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();

            foreach (Command cmd in PSCommands)
            {
                pipeline.Commands.Add(cmd);
            }

            return pipeline.Invoke();
        }

        /// <summary>
        /// Single-command form of the overload above, with the same output and error handling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvoke(Command PSCommand)
        {
            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                    return null;
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();
            pipeline.Commands.Add(PSCommand);

            return pipeline.Invoke();
        }

        /// <summary>
        /// When the command writes errors, they are also logged to a daily file under the folder
        /// named in the registry before the reader is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvoke(
            Command PSCommand, out PipelineReader<object> Errors)
        {
            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();
            pipeline.Commands.Add(PSCommand);

            ICollection<PSObject> retVal = pipeline.Invoke();

            
            if (pipeline.Error.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Reads until the stream reports its end, putting each record on its own line in
                // the builder.
                while (!pipeline.Error.EndOfPipeline)
                {
                    sb.AppendLine(pipeline.Error.Read().ToString());
                }

                if (sb.ToString().Length > 0)
                {
                    RegistryKey HKLM = Registry.LocalMachine;
                    RegistryKey HMIGKey = HKLM.OpenSubKey(APPREG);

                    // The log folder comes from the "Path" value under HKLM\APPREG; the file is
                    // Logs\EffluxMigratorLog_ plus the current date in yyyy-MM-dd form, so there
                    // is one file per day.
                    String szLogPath = HMIGKey.GetValue("Path").ToString();
                    HMIGKey.Close();
                    HKLM.Close();

                    //Write to log file
                    Logging objLogging = new Logging(string.Format("{0}\\Logs\\{1}_{2}.log", szLogPath, "EffluxMigratorLog", DateTime.Now.ToString("yyyy-MM-dd")), Logging.logType.Exception);

                    if (objLogging != null)
                    {
                        // Newlines are removed so that all the records for this command form a
                        // single log entry, keyed by the command text.
                        objLogging.Log(Logging.actType.SystemOps, PSCommand.CommandText, sb.ToString().Replace(Environment.NewLine, ""), Logging.resType.Exception);
                        objLogging.Close();
                    }
                }
            }
            

            // When errors were logged, the loop above has already drained this reader, so callers
            // find it at its end.
            Errors = pipeline.Error;

            pipeline.Dispose();
            pipeline = null;
            return retVal;
        }

        /// <summary>
        /// Single-command form of the string-error overload, joining records the same way with no
        /// separator.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvokeRemotePS(
            Command PSCommand, out string Errors)
        {
            Errors = "";

            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();
            pipeline.Commands.Add(PSCommand);

            ICollection<PSObject> retVal = pipeline.Invoke();

            if (pipeline.Error != null)
            {
                if (pipeline.Error.Count > 0)
                {
                    while (pipeline.Error.Count > 0)
                    {
                        Errors += pipeline.Error.Read().ToString();
                    }
                }
            }

            pipeline.Dispose();
            pipeline = null;
            return retVal;
        }

        /// <summary>
        /// AddScript takes free script text, so szPSCommand may hold several statements rather than
        /// one command name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvokePSScript(
           string szPSCommand, out PipelineReader<object> Errors)
        {
            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();
            pipeline.Commands.AddScript(szPSCommand);

            Collection<PSObject> retVal = pipeline.Invoke();
            Errors = pipeline.Error;

            pipeline = null;
            return retVal;
        }

        /// <summary>
        /// szError is cleared first, so after the call ErrorMsg holds only the errors of this
        /// command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> PipelineInvokeRPS(
            Command PSCommand, out PipelineReader<object> Errors)
        {
            szError = "";

            if (myRunSpace == null)
            {
                if (!InitializeRunspace())
                {
                    Errors = null;
                    return null;
                }
            }

            Pipeline pipeline = myRunSpace.CreatePipeline();
            pipeline.Commands.Add(PSCommand);

            
            Collection<PSObject> retVal = pipeline.Invoke();

            // ReadPipelineErrors consumes the reader, so the Errors reader handed back has already
            // been read.
            this.ReadPipelineErrors(pipeline.Error);
            Errors = pipeline.Error;

            pipeline.Dispose();
            pipeline = null;
            return retVal;
            
        }

        /// <summary>
        /// Creates the runspace if needed, then wraps it; callers detect failure by ri still being
        /// null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void InitializeRunspaceInvoke()
        {
            if (myRunSpace == null)
            {
                // A failed start leaves ri null and szError holds the reason.
                if (!InitializeRunspace())
                    return;
            }

            ri = new RunspaceInvoke(myRunSpace);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> RunspaceInvoke(string PSCommand)
        {
            // The RunspaceInvoke wrapper is created once and reused. Dispose clears it.
            if (ri == null)
            {
                InitializeRunspaceInvoke();
                if (ri == null)
                    return null;
            }

            // RunspaceInvoke treats PSCommand as script text and runs it in the shared runspace.
            return ri.Invoke(PSCommand);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> RunspaceInvoke(string PSCommand, System.Collections.IEnumerable input)
        {
            if (ri == null)
            {
                InitializeRunspaceInvoke();
                if (ri == null)
                    return null;
            }

            return ri.Invoke(PSCommand, input);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> RunspaceInvoke(string PSCommand, out System.Collections.IList errors)
        {
            // Passes null input, so the command runs without pipeline input objects.
            return RunspaceInvoke(PSCommand, null, out errors);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<PSObject> RunspaceInvoke(string PSCommand, System.Collections.IEnumerable input, out System.Collections.IList errors)
        {
            if (ri == null)
            {
                InitializeRunspaceInvoke();
                if (ri == null)
                {
                    errors = null;
                    return null;
                }
            }

            // Non-terminating errors come back through the errors list rather than being thrown.
            return ri.Invoke(PSCommand, input, out errors);
        }

        #region Private methods

        /// <summary>
        /// Runs for any assembly the app domain fails to load; only names containing the Exchange
        /// management prefix are handled, and others return null so the normal load failure goes
        /// ahead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static Assembly AssemblyResolver(object p, ResolveEventArgs args)
        {
            
            if (args.Name.Contains("Microsoft.Exchange.Management.PowerShell"))
            {
                // The Exchange version and install path both come from Helper; the path is
                // normalized before use.
                string exchVersion = Helper.GetExchangeVersion();

                //get install path from Exchange Registry
                string basePath = Helper.GetExchangeInstallationPath(exchVersion);
                basePath = Path.GetFullPath(basePath);

                // args.Name is a full display name, so Split(',')[0] keeps only the simple name;
                // for example "Microsoft.Exchange.Management.PowerShell.E2010, Version=...,
                // Culture=neutral" becomes that name plus ".dll". "Bin\" is appended by string
                // concatenation, so the install path is expected to end with a separator.
                string dllPath = Path.Combine(basePath + @"Bin\", args.Name.Split(',')[0] + @".dll");

                if (!File.Exists(dllPath))
                {
                    // When no file is found under "Bin\", the lowercase "bin\" spelling is tried
                    // next.
                    dllPath = Path.Combine(basePath + @"bin\", args.Name.Split(',')[0] + @".dll");
                }

                string assemblyFile = dllPath;

                // When neither path exists, control falls through to return null.
                if (File.Exists(assemblyFile))
                    return Assembly.LoadFrom(assemblyFile);
            }

            return null;
        }

        /// <summary>
        /// Appends error text to szError with no separators; any exception is swallowed, leaving
        /// whatever text was appended before it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadPipelineErrors(PipelineReader<object> e)
        {
            try
            {
                if (e != null && e.Count > 0)
                {

                    // NonBlockingRead takes every object currently buffered without waiting and
                    // appends each as a string.
                    var errorObjects = e.NonBlockingRead();

                    if (errorObjects.Count > 0)
                    {
                        foreach (object obj in errorObjects)
                        {
                            szError += obj?.ToString();
                        }
                    }

                    // Only when the next Read result is a collection of ErrorRecord are its
                    // exception messages appended; any other result adds nothing.
                    var errorRecords = e.Read() as Collection<ErrorRecord>;

                    if (errorRecords != null)
                    {
                        foreach (ErrorRecord ob in errorRecords)
                        {
                            szError += ob.Exception.Message;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>
        /// Empty selects the snap-in path in InitializeRunspace; the only other accepted values are
        /// APPREG or "efpsmodule.dll", in any case.
        /// </summary>
        protected String m_szModule;
        public String Module
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_szModule; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_szModule = value; }
        }

        /// <summary>
        /// Read-only view of szError, with no setter, for callers that do not touch the field
        /// directly.
        /// </summary>
        public String ErrorMsg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return szError;
            }
        }
        #endregion
    }

}
