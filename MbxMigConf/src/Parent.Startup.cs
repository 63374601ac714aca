using ElvoTra;
using MbxMigLib;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using WinTools;

namespace MbxMigConf
{
    public partial class Parent : System.Windows.Forms.Form
    {
        private RegistryValues registryValues;
        private static bool registryLoaded;
        public const string APPREG = "SOFTWARE\\EffluxMigrator";
        private bool isConstructed;
        private bool sourceConfigured;
        private bool targetConfigured;
        private System.Windows.Forms.Timer timer;
        private Form1 mainForm;
        private Form10 form10;
        private Source sourceForm;
        private Target targetForm;
        private About aboutForm;
        private Logging loggingForm;
        private TextFormatFlags textFormatFlags;
#if DUP_REMOVED // declared in Parent.Designer.cs
        private IContainer components;
#endif
        private MenuStrip menuStrip;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem toolStripMenuItem7;
        private ToolStripMenuItem toolStripMenuItem8;
#if DUP_REMOVED // declared in Parent.Designer.cs
        private ToolTip toolTip;
#endif
        private Label statusLabel;
#if DUP_REMOVED // declared in Parent.Designer.cs
        private NotifyIcon notifyIcon;
#endif
        private ToolStripMenuItem toolStripMenuItem9;
        private ToolStripMenuItem toolStripMenuItem10;
        private ToolStripMenuItem toolStripMenuItem11;
        private ToolStripComboBox toolStripComboBox1;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem toolStripMenuItem12;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem toolStripMenuItem13;
        private ToolStripMenuItem toolStripMenuItem14;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem toolStripMenuItem15;
        private ToolStripComboBox toolStripComboBox2;
        private ToolStripMenuItem toolStripMenuItem16;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem toolStripMenuItem17;
        private ToolStripMenuItem toolStripMenuItem18;
        private Label infoLabel;
        private ToolStripMenuItem toolStripMenuItem19;
        private ToolStripMenuItem toolStripMenuItem20;
        private ToolStripMenuItem toolStripMenuItem21;
        private ToolStripMenuItem toolStripMenuItem22;
        private ToolStripMenuItem toolStripMenuItem23;
        private ToolStripMenuItem toolStripMenuItem24;
        private ToolStripMenuItem toolStripMenuItem25;
        private ToolStripMenuItem toolStripMenuItem26;
        private ToolStripMenuItem toolStripMenuItem27;
        private ToolStripMenuItem toolStripMenuItem28;
        private ToolStripMenuItem toolStripMenuItem29;
        
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow = 3);
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPropertyValue(object e, object o)
        {
            // Any failure, such as a missing property, a non-string value or a null argument,
            // yields an empty string instead of an exception.
            string p = String.Empty;
            try
            {
                p = (String)(e.GetType().GetProperty((String)(o)).GetValue(e, null));
            }
            catch { }
            return p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFieldValue(object e, object o)
        {
            // Same rule as GetPropertyValue, but for a field: every failure becomes an empty
            // string.
            string p = String.Empty;
            try
            {
                p = (String)(e.GetType().GetField((String)(o)).GetValue(e));
            }
            catch { }
            return p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Parent()
        {
            InitializeRuntime();
            registryValues = new RegistryValues();
            isConstructed = true;
            // The timer is created here, but nothing in the constructor starts it.
            timer = new System.Windows.Forms.Timer();
            textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding;
            
            InitializeComponent();
            
            // Runs before the tray icon is made, so a second copy exits without ever adding its
            // own icon.
            ActivateRunningInstance();
            PrepareForm();
            CreateNotifyIcon();

            // Kept in a static field, so the result is shared across all Parent instances in the
            // process.
            registryLoaded = LoadRegistryValues();
            // A failed load stops construction after the status message: the database,
            // configuration flags and menu state are left untouched.
            if (!registryLoaded)
            {
                ShowErrorStatus(DecryptString(1422), toolTip, statusLabel, false, "");
                return;
            }

            InitializeDatabase();
            UpdateConfigurationState();
            RefreshView();
            if (!sourceConfigured)
            {
                HighlightSourceSetup(true);
            }
            if (!targetConfigured)
            {
                HighlightTargetSetup(true);
            }
            UpdateMenuState(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeDatabase()
        {
            // Opens the same database that LoadRegistryValues read accepted domains from, so it
            // relies on that load having passed.
            MbxMigLib.SQLite sqlite = new MbxMigLib.SQLite(registryValues.InstallationPath, registryValues.LogType, registryValues.LogPath);
            AddColumnToTable(sqlite, DecryptString(18626), DecryptString(18666), DecryptString(18694));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(18756), DecryptString(18738), DecryptString(18794));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(18756), DecryptString(18836), DecryptString(18868));
            AddRowToTable(sqlite, DecryptString(18912), DecryptString(7010), DecryptString(4248), DecryptString(7010), DecryptString(18942));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(18962), DecryptString(18836), DecryptString(19008));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(19112), DecryptString(18836), DecryptString(19150));
            CreateTable(sqlite, DecryptString(19250), DecryptString(19296));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(19616), DecryptString(18738), DecryptString(19656));
            AddRowToTable(sqlite, DecryptString(18706), DecryptString(18738), DecryptString(19616), DecryptString(18836), DecryptString(19700));
            // Each step above runs against one open connection, which is closed only after the
            // last of them.
            CloseDatabase(sqlite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConfigurationState()
        {
            // A null guard; when the constructor reaches this call, registryValues has already
            // been set.
            if (registryValues == null)
            {
                return;
            }
            // The version is shown only when its text form is non-empty.
            if (registryValues.ReleaseDate.ToString() != "")
            {
                infoLabel.Text = DecryptString(19770) + registryValues.ReleaseDate.ToString();
            }
            // A side counts as configured once its server name is non-empty; nothing else is
            // checked.
            if (registryValues.SourceDC.Length > 0)
            {
                sourceConfigured = true;
            }
            if (registryValues.TargetDC.Length > 0)
            {
                targetConfigured = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateNotifyIcon()
        {
            notifyIcon = new NotifyIcon();
            notifyIcon.Text = DecryptString(19798);
            SetNotifyIconIcon(notifyIcon, GetTrayIcon());
            AddNotifyIconMouseDown(notifyIcon, new MouseEventHandler(Form1_MouseClick));
            notifyIcon.Visible = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ActivateRunningInstance()
        {
            // A count of 1 is this process alone; any higher means another copy with the same
            // executable name is running.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location)).Count() <= 1)
            {
                return;
            }
            Window[] windows = Window.GetAllWindows();
            IntPtr handle = IntPtr.Zero;
            // The loop does not break, so if several windows carry the title, the last one in
            // enumeration order wins.
            for (int i = 0; i < windows.Length; i++)
            {
                Window window = windows[i];
                if (window.Title == DecryptString(19798))
                {
                    handle = window.Handle;
                }
            }
            // If no window matched, handle stays IntPtr.Zero and both calls get a zero handle, yet
            // the process is still killed.
            ShowWindowAsync(handle, 3);
            SetForegroundWindow(handle);
            // The duplicate process ends here, inside the constructor, so no second tray icon or
            // form is ever shown.
            Process.GetCurrentProcess().Kill();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadRegistryValues()
        {
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey appKey = localMachine.OpenSubKey(DecryptString(1524));
                SetReleaseDate(registryValues, appKey.GetValue(DecryptString(1574)).ToString());
                SetGuid(registryValues, appKey.GetValue(DecryptString(1600)).ToString());
                SetInstallationPath(registryValues, appKey.GetValue(DecryptString(1626)).ToString());
                SetLogType(registryValues, appKey.GetValue(DecryptString(1648)).ToString());
                SetLogPath(registryValues, appKey.GetValue(DecryptString(1666)).ToString());
                MbxMigLib.SQLite sqlite;
                // An empty id marks the first run: a new GUID is written back to the key opened
                // for writing, then registered for licensing.
                if (registryValues.GUID == "")
                {
                    RegistryKey writableRoot = Registry.LocalMachine;
                    RegistryKey writableKey = writableRoot.OpenSubKey(DecryptString(1524), true);
                    Guid installationId = Guid.NewGuid();
                    SetGuid(registryValues, installationId.ToString());
                    writableKey.SetValue(DecryptString(1600), registryValues.GUID.ToString());
                    string machineName = Environment.MachineName;
                    string localAddress = "";
                    // Only IPv4 addresses are kept, and each one overwrites the last, so the final
                    // address listed is the one sent; with none, it stays empty.
                    foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()).Where(ip => ip.AddressFamily == AddressFamily.InterNetwork))
                    {
                        localAddress = address.ToString();
                    }
                    try
                    {
                        // Any failure to create or call the licensing object is swallowed, so
                        // startup goes on even when registration did not happen.
                        ToBoolean(new ElvoTra.Licensing().SetLicenseKey(registryValues.GUID, string.Format(DecryptString(626), machineName, localAddress), DecryptString(1692), ""));
                    }
                    catch (Exception)
                    {
                    }
                    writableKey.Close();
                    writableRoot.Close();
                }

                // Type and port fall back to 0 when the value is missing or not a number;
                // Convert.ToInt32 gives 0 for a null value.
                try
                {
                    SetSourceServerType(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(1704))));
                }
                catch
                {
                    SetSourceServerType(registryValues, 0);
                }
                try
                {
                    SetSourceMfa(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(1740))));
                }
                catch
                {
                    SetSourceMfa(registryValues, 0);
                }
                // A missing value gives null, and ToString on it throws, so every plain string
                // value here is required for the load to succeed.
                SetSourceDC(registryValues, appKey.GetValue(DecryptString(1762)).ToString());
                SetSourceDCadmin(registryValues, appKey.GetValue(DecryptString(1782)).ToString());
                // The current field value is passed in as the second argument, so it must be read
                // before the setter replaces it.
                SetSourceDCadminPwd(registryValues, DecryptText(appKey.GetValue(DecryptString(1812)).ToString(), registryValues.SourceDCadmin));
                SetSourceExchange(registryValues, appKey.GetValue(DecryptString(1848)).ToString());
                // Unlike type and port, authentication and batch size have no fallback: a
                // non-numeric value throws and the whole load returns false.
                SetSourceCredentialsSame(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(1892))));
                SetMigrateSid(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(1938))));
                SetSourceExchangeAdmin(registryValues, appKey.GetValue(DecryptString(1962)).ToString());
                SetSourceExchangeAdminPwd(registryValues, DecryptText(appKey.GetValue(DecryptString(2004)).ToString(), registryValues.SourceExchangeAdmin));
                SetSourceHostName(registryValues, appKey.GetValue(DecryptString(2052)).ToString());
                SetSourceDomain(registryValues, appKey.GetValue(DecryptString(2084)).ToString());
                SetSourceSmtp(registryValues, appKey.GetValue(DecryptString(2112)).ToString());
                // For type 0, a missing domain or NetBIOS name is looked up through
                // MbxMigOperations; if the lookup fails, the stored values stay as they were.
                if (GetSourceServerType(registryValues) == 0)
                {
                    if (registryValues.SourceHostName == "" || registryValues.SourceDomain == "")
                    {
                        // This object is built from registryValues while it is still half filled,
                        // so only the settings read above this point are set.
                        MbxMigOperations operations = new MbxMigOperations(registryValues);
                        string domain = "";
                        string netbiosName = "";
                        if (operations.GetSourceDomain(ref domain, ref netbiosName))
                        {
                            SetSourceHostName(registryValues, domain);
                            SetSourceDomain(registryValues, netbiosName);
                        }
                        DisposeOperations(operations);
                    }
                }

                try
                {
                    SetTargetServerType(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(2136))));
                }
                catch
                {
                    SetTargetServerType(registryValues, 0);
                }
                try
                {
                    SetTargetMfa(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(2172))));
                }
                catch
                {
                    SetTargetMfa(registryValues, 0);
                }
                SetTargetDC(registryValues, appKey.GetValue(DecryptString(2194)).ToString());
                SetTargetDCadmin(registryValues, appKey.GetValue(DecryptString(2214)).ToString());
                SetTargetDCadminPwd(registryValues, DecryptText(appKey.GetValue(DecryptString(2244)).ToString(), registryValues.TargetDCadmin));
                SetTargetExchange(registryValues, appKey.GetValue(DecryptString(2280)).ToString());
                SetTargetCredentialsSame(registryValues, Convert.ToInt32(appKey.GetValue(DecryptString(2324))));
                SetTargetExchangeAdmin(registryValues, appKey.GetValue(DecryptString(2370)).ToString());
                SetTargetExchangeAdminPwd(registryValues, DecryptText(appKey.GetValue(DecryptString(2412)).ToString(), registryValues.TargetExchangeAdmin));
                SetTargetPes(registryValues, appKey.GetValue(DecryptString(2460)).ToString());
                SetTargetAdmtExe(registryValues, appKey.GetValue(DecryptString(2482)).ToString());
                // Only the target domain may be missing; the source domain read above has no such
                // guard.
                try
                {
                    SetTargetHostName(registryValues, appKey.GetValue(DecryptString(2512)).ToString());
                }
                catch
                {
                    SetTargetHostName(registryValues, "");
                }
                SetTargetDomain(registryValues, appKey.GetValue(DecryptString(2544)).ToString());
                SetTargetSmtp(registryValues, appKey.GetValue(DecryptString(2572)).ToString());
                if (GetTargetServerType(registryValues) == 0)
                {
                    if (registryValues.TargetHostName == "" || registryValues.TargetDomain == "")
                    {
                        MbxMigOperations operations = new MbxMigOperations(registryValues);
                        string domain = "";
                        string netbiosName = "";
                        if (operations.GetTargetDomain(ref domain, ref netbiosName))
                        {
                            SetTargetHostName(registryValues, domain);
                            SetTargetDomain(registryValues, netbiosName);
                        }
                        DisposeOperations(operations);
                    }
                }

                // Accepted domains are read only after every other setting, since the database
                // location comes from the data directory, mode and name values read above.
                sqlite = new MbxMigLib.SQLite(registryValues.InstallationPath, registryValues.LogType, registryValues.LogPath);
                registryValues.AcceptedDomains = sqlite.GetAllAcceptedDomains();
                CloseDatabase(sqlite);
                appKey.Close();
                localMachine.Close();
                // Any mode other than the three known values is reset to the first one, after the
                // database has already been opened with the old mode.
                if (registryValues.LogType != DecryptString(206) && registryValues.LogType != DecryptString(2596) && registryValues.LogType != DecryptString(2602))
                {
                    SetLogType(registryValues, DecryptString(206));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
