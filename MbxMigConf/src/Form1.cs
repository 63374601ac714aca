/*
 * Shows migration batches for the domain picked in a combo box, inside a parent window, and first
 * loads its settings from the registry. The constructor calls CheckLicense, which fills the shared
 * RegistryValues object from the application key, creates and writes a GUID on first run, and
 * pulls accepted domains from the SQLite store; LoadData runs only when that succeeds, and
 * otherwise the parent is told the settings could not be read. LoadBatches rebuilds the batch list
 * from SQLite, keeping the scroll position and selection. The modify handler checks the database
 * for the selected domain, refreshes the list, then saves the edited job settings against the
 * selected batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ElvoTra;
using LiveCharts;
using MbxMigConf.Properties;
using MbxMigLib;
using Microsoft.Win32;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        #region Prepare
        private ListViewItem itemXXX;
        /// <summary>
        /// Settings shared by every method here; CheckLicense fills it, and the SQLite and
        /// MbxMigOperations objects are built from its installation path, log type and log path.
        /// </summary>
        private RegistryValues regis = new RegistryValues();
        /// <summary>
        /// Static, so its result is shared by all instances of this form; the latest constructor
        /// call overwrites it.
        /// </summary>
        private static bool checkLicense = false;

        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE that all settings are read from and the GUID is written
        /// to.
        /// </summary>
        public const string APPREG = @"SOFTWARE\EffluxMigrator";
        #endregion

        private string stateText = "";
        private Parent parentForm;
        /// <summary>
        /// Inverse of the constructor's tray flag, passed to the parent's NotifyMe calls.
        /// </summary>
        private bool showWindow;
        /// <summary>
        /// Chart label showing a point's value and its share as a percent in the current culture; a
        /// Y of 25 with participation 0.25 shows 25 followed by 25 percent with two decimals.
        /// </summary>
        private Func<ChartPoint, string> pointLabel = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation);

        private IContainer components;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ToolTip toolTip1;
        private Label label1;
        private ComboBox comboBox1;
        private ListView listView2;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader9;
        private Button button1;
        private Button button2;
        private ColumnHeader columnHeader10;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ColumnHeader columnHeader14;
        private ColumnHeader columnHeader15;
        private DataGridView dataGridView1;
        private ComboBox comboBox2;
        private TextBox textBox1;
        private Label label2;
        private Label label3;
        private ColumnHeader columnHeader16;
        private Timer timer1;
        private ColumnHeader columnHeader17;
        private ToolTip toolTip2;
        private ColumnHeader columnHeader18;
        private ListView batchListView;
        private ColumnHeader columnHeader19;
        private ColumnHeader columnHeader20;
        private ColumnHeader columnHeader21;
        private GroupBox groupBox1;
        private MyLinkLabel linkLabel1;
        private Label label4;
        private Label label5;
        private MyLinkLabel linkLabel2;
        private MyLinkLabel linkLabel3;
        private ComboBox comboBox3;
        private Label label6;
        private ComboBox comboBox4;
        private Label label7;
        private MyLinkLabel linkLabel4;
        private ColumnHeader columnHeader22;
        private ColumnHeader columnHeader23;
        private ColumnHeader columnHeader24;
        private ColumnHeader columnHeader25;
        private ColumnHeader columnHeader26;
        private ComboBox comboBox5;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private MyLinkLabel linkLabel5;
        private ColumnHeader columnHeader27;
        private MyLinkLabel linkLabel6;
        private LiveCharts.WinForms.PieChart pieChart1;

        /// <summary>
        /// Win32 cursor calls: LoadCursor with a null instance and a stock cursor id returns a
        /// shared system cursor, and SetCursor makes it current and returns the one it replaced.
        /// Each call has an IntPtr and an int signature.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadCursor", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr LoadCursorHandle(IntPtr hInstance, int lpCursorName);

        [DllImport("user32.dll", EntryPoint = "SetCursor", CharSet = CharSet.Auto)]
        private static extern IntPtr SetCursorHandle(IntPtr hCursor);

        [DllImport("user32.dll", EntryPoint = "LoadCursor")]
        public static extern int LoadCursor(int hInstance, int lpCursorName);

        [DllImport("user32.dll", EntryPoint = "SetCursor")]
        public static extern int SetCursor(int hCursor);

        public Form1(Parent parentForm, bool bTray)
        {
            // A form with TopLevel false can be added to another control's Controls collection,
            // which is how it is hosted in the parent.
            this.TopLevel = false;

            InitializeComponent();

            showWindow = !bTray;
            this.parentForm = parentForm;

            // Settings must be read before LoadData, since LoadData and every later SQLite access
            // depend on the paths and log type it sets.
            checkLicense = CheckLicense();

            if (checkLicense)
            {
                LoadData();
            }
            else
            {
                this.parentForm.NotifyMe("The settings could not be read.", true, showWindow, "Settings");
            }
        }

        private void modifyButton_Click(object sender, EventArgs e)
        {
            // Index 0 is not treated as a domain, so nothing happens until a real entry is chosen.
            if (comboBox1.SelectedIndex > 0)
            {
                try
                {
                    SQLite sql = new SQLite(regis.InstallationPath, regis.LogType, regis.LogPath);

                    // The job settings are saved only when IsUpdated returns true for the selected
                    // domain; if it returns false, nothing is written.
                    if (sql.IsUpdated(comboBox1.SelectedItem.ToString()))
                    {
                        // Reloads the list while keeping the currently selected row, so the batch
                        // name read next comes from fresh data.
                        LoadBatches(true, batchListView.SelectedIndices[0]);
                        // Save first, then modify in list
                        string batchName = batchListView.SelectedItems[0].SubItems[1].Text;
                        // The built-in default batch is stored as an empty batch name, so its
                        // display text is replaced by "".
                        UpdateMigrationJobs(textBox1.Text, comboBox2.SelectedIndex, batchName == Resources.DefaultBatch ? "" : batchName);
                        // Reload batch again
                        updateDatabaseDropdownValues();
                    }
                    sql.Dispose();
                }
                catch (Exception)
                {
                    // Any exception above, including having no selected batch row, ends here and
                    // saves the settings against the default batch.
                    UpdateMigrationJobs(textBox1.Text, comboBox2.SelectedIndex, "");
                }
            }
        }

        private bool CheckLicense()
        {
            try
            {
                RegistryKey regKey = Registry.LocalMachine;
                // Opened read-only; if the key is missing, the null result makes the next line
                // throw and the method returns false.
                RegistryKey key = regKey.OpenSubKey(APPREG);

                // A required value that is missing gives null, so ToString throws and the whole
                // load fails; contrast the Convert calls further down, which turn null into 0 or
                // "".
                regis.License = key.GetValue("License").ToString();
                regis.GUID = key.GetValue("GUID").ToString();
                regis.InstallationPath = key.GetValue("InstallationPath").ToString();
                regis.LogPath = key.GetValue("LogPath").ToString();
                regis.LogType = key.GetValue("LogType").ToString();

                // Registration part..
                if (regis.GUID == "")
                {
                    RegistryKey baseKey = Registry.LocalMachine;
                    // Reopened with write access, because the key above is read-only.
                    RegistryKey rkey = baseKey.OpenSubKey(APPREG, true);

                    Guid productID = Guid.NewGuid();
                    // First...Registration
                    regis.GUID = productID.ToString();
                    rkey.SetValue("GUID", regis.GUID.ToString());

                    // Get some registration information....
                    string computerName = Environment.MachineName;
                    string ipAddress = "";
                    // Each IPv4 address overwrites the previous one, so only the last address
                    // listed for this host is used.
                    foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()).Where(ip => ip.AddressFamily == AddressFamily.InterNetwork))
                    {
                        ipAddress = ip.ToString();
                    }
                    try
                    {
                        Licensing licensing = new ElvoTra.Licensing();
                        licensing.SetLicenseKey(regis.GUID, string.Concat("ID-", computerName, ipAddress), "PRODUCT_ID", "");
                    }
                    catch (Exception)
                    {
                    }
                    rkey.Close();
                    baseKey.Close();
                }

                // Source server..
                try
                {
                    // A missing value converts to 0; the catch also sets 0 when the stored value
                    // is not a number.
                    regis.SourceServerType = Convert.ToInt32(key.GetValue("SourceServerType"));
                }
                catch
                {
                    regis.SourceServerType = 0;
                }

                try
                {
                    regis.SourceMFA = Convert.ToInt32(key.GetValue("SourceMFA"));
                }
                catch
                {
                    regis.SourceMFA = 0;
                }

                regis.SourceDC = key.GetValue("SourceDC").ToString();
                regis.SourceDCadmin = key.GetValue("SourceDCadmin").ToString();
                // The stored password is decrypted with the matching admin name as the second
                // argument, so the name must be read first.
                regis.SourceDCadminPwd = CryptoHelper.Decrypt(key.GetValue("SourceDCadminPwd").ToString(), regis.SourceDCadmin);
                regis.SourceExchange = key.GetValue("SourceExchange").ToString();
                regis.SourceCredentialsSame = Convert.ToInt32(key.GetValue("SourceCredentialsSame"));
                regis.MigrateSID = Convert.ToInt32(key.GetValue("MigrateSID"));
                regis.SourceExchangeAdmin = key.GetValue("SourceExchangeAdmin").ToString();
                regis.SourceExchangeAdminPwd = CryptoHelper.Decrypt(key.GetValue("SourceExchangeAdminPwd").ToString(), regis.SourceExchangeAdmin);
                regis.SourceHostName = key.GetValue("SourceHostName").ToString();
                regis.SourceDomain = key.GetValue("SourceDomain").ToString();
                regis.SourceSMTP = key.GetValue("SourceSMTP").ToString();

                // Only for server type 0 are an empty host name or domain looked up through
                // MbxMigOperations; the found values replace them only when the lookup returns
                // true.
                if (regis.SourceServerType == 0)
                {
                    if (regis.SourceHostName == "" || regis.SourceDomain == "")
                    {
                        MbxMigOperations mo = new MbxMigOperations(regis);
                        string destination = "";
                        string suffix = "";
                        if (mo.GetSourceDomain(ref destination, ref suffix))
                        {
                            regis.SourceHostName = destination;
                            regis.SourceDomain = suffix;
                        }
                        mo.Dispose();
                    }
                }

                // Target server...
                try
                {
                    regis.TargetServerType = Convert.ToInt32(key.GetValue("TargetServerType"));
                }
                catch
                {
                    regis.TargetServerType = 0;
                }
                try
                {
                    regis.TargetMFA = Convert.ToInt32(key.GetValue("TargetMFA"));
                }
                catch
                {
                    regis.TargetMFA = 0;
                }

                regis.TargetDC = key.GetValue("TargetDC").ToString();
                regis.TargetDCadmin = key.GetValue("TargetDCadmin").ToString();
                regis.TargetDCadminPwd = CryptoHelper.Decrypt(key.GetValue("TargetDCadminPwd").ToString(), regis.TargetDCadmin);
                regis.TargetExchange = key.GetValue("TargetExchange").ToString();
                regis.TargetCredentialsSame = Convert.ToInt32(key.GetValue("TargetCredentialsSame"));
                regis.TargetExchangeAdmin = key.GetValue("TargetExchangeAdmin").ToString();
                regis.TargetExchangeAdminPwd = CryptoHelper.Decrypt(key.GetValue("TargetExchangeAdminPwd").ToString(), regis.TargetExchangeAdmin);
                regis.TargetPES = key.GetValue("TargetPES").ToString();
                regis.TargetADMTexe = key.GetValue("TargetADMTexe").ToString();

                try
                {
                    // Unlike the other target strings, a missing host name is allowed and becomes
                    // "".
                    regis.TargetHostName = key.GetValue("TargetHostName").ToString();
                }
                catch
                {
                    regis.TargetHostName = "";
                }
                regis.TargetDomain = key.GetValue("TargetDomain").ToString();
                regis.TargetSMTP = key.GetValue("TargetSMTP").ToString();

                if (regis.TargetServerType == 0)
                {
                    if (regis.TargetHostName == "" || regis.TargetDomain == "")
                    {
                        MbxMigOperations mo = new MbxMigOperations(regis);
                        string PT = "";
                        string PS = "";

                        if (mo.GetTargetDomain(ref PT, ref PS))
                        {
                            regis.TargetHostName = PT;
                            regis.TargetDomain = PS;
                        }
                        mo.Dispose();
                    }
                }

                // Optional values of the migration manager and the move dialog: missing is "" or 0.
                regis.LicenseState = Convert.ToInt32(key.GetValue("LicenseState"));
                regis.ThrottleState = Convert.ToInt32(key.GetValue("ThrottleState"));
                regis.MigrationType = Convert.ToInt32(key.GetValue("MigrationType"));
                regis.SkipFullSyncBeforeCutover = Convert.ToInt32(key.GetValue("SkipFullSyncBeforeCutover"));
                regis.MigType = Convert.ToInt32(key.GetValue("MigType"));
                regis.MbxExchange = Convert.ToString(key.GetValue("MbxExchange"));
                regis.AccessToken = Convert.ToString(key.GetValue("AccessToken"));
                regis.TenantID = Convert.ToString(key.GetValue("TenantID"));
                regis.UseSsl = Convert.ToInt32(key.GetValue("UseSsl")) != 0;
                regis.MigrationEngine = Convert.ToInt32(key.GetValue("MigrationEngine"));
                regis.ExchangeAuthentication = Convert.ToString(key.GetValue("ExchangeAuthentication"));
                regis.ExtraOperationType = Convert.ToInt32(key.GetValue("ExtraOperationType"));
                regis.ExtraOperationMode = Convert.ToInt32(key.GetValue("ExtraOperationMode"));
                regis.ExtraOperationOption = Convert.ToInt32(key.GetValue("ExtraOperationOption"));
                regis.ExtraOperationAlternateOption = Convert.ToInt32(key.GetValue("ExtraOperationAlternateOption"));
                regis.MigrationMethod = Convert.ToInt32(key.GetValue("MigrationMethod"));
                regis.ConnectionMode = Convert.ToInt32(key.GetValue("ConnectionMode"));
                regis.UseModernAuth = Convert.ToInt32(key.GetValue("UseModernAuth"));
                regis.IgnoreWarnings = Convert.ToInt32(key.GetValue("IgnoreWarnings"));
                regis.ForceOrganizationalUnit = Convert.ToString(key.GetValue("ForceOrganizationalUnit"));
                regis.RemoteUserName = Convert.ToString(key.GetValue("RemoteUserName"));
                // Checked for null first because Decrypt is given the stored text; a missing
                // password becomes "".
                regis.RemotePassword = key.GetValue("RemotePassword") == null ? "" : CryptoHelper.Decrypt(key.GetValue("RemotePassword").ToString(), regis.RemoteUserName);
                regis.MigrationGroup = Convert.ToString(key.GetValue("MigrationGroup"));
                regis.preMigrationScript = Convert.ToString(key.GetValue("preMigrationScript"));
                regis.UpdateTargetAddresses = Convert.ToInt32(key.GetValue("UpdateTargetAddresses"));
                regis.CheckLicenses = Convert.ToInt32(key.GetValue("CheckLicenses"));
                regis.SvcRUserAllowMailboxRegex = Convert.ToInt32(key.GetValue("SvcRUserAllowMailboxRegex"));

                // Get all accepted domain into a list string
                SQLite sql = new SQLite(regis.InstallationPath, regis.LogType, regis.LogPath);
                // Accepted domains come from the SQLite store, not the registry, using the paths
                // read above.
                regis.AcceptedDomains = sql.GetAllAcceptedDomains();
                sql.Dispose();

                key.Close();
                regKey.Close();

                // Fall back to the first known value
                if (regis.LogType != "ModeA" && regis.LogType != "ModeB" && regis.LogType != "ModeC")
                {
                    // Any other stored log type, including an empty one, becomes ModeA. The SQLite
                    // object just above was already built with the unchecked value.
                    regis.LogType = "ModeA";
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, from a missing key or value to a lookup or database error, reports
                // the settings as unreadable.
                return false;
            }
        }

        private void LoadData()
        {
            // Called only after CheckLicense succeeds; it clears the domain list and lets
            // AddSafeDomainsToCombobox fill the domain choices.
            if (regis != null)
            {
                listView1.Items.Clear();
                AddSafeDomainsToCombobox(0);
            }
        }

        /// <summary>
        /// Fetch batch items
        /// </summary>
        private void LoadBatches(bool refreshOnly = false, int selectIndex = 0)
        {
            // Check if there's any selected batch
            if (comboBox1.SelectedIndex <= 0)
            {
                // With no domain chosen the list is emptied, and no database call is made.
                batchListView.Items.Clear();
                return;
            }

            int visibleIndex = 0;
            // Remember the scroll position
            try
            {
                // The first column holds 1-based row numbers, so the top row's number plus 5 is a
                // 1-based target about five rows below it. If the top row shows 10, the target is
                // 15 and row index 14 is scrolled into view at the end.
                visibleIndex = int.Parse(batchListView.TopItem.SubItems[0].Text) + 5;

                if (visibleIndex > batchListView.Items.Count)
                {
                    // Clamped to the row count; with 12 rows a target of 15 becomes 12, which is
                    // the last row. An empty list has no top item, so the exception leaves the
                    // target at 0.
                    visibleIndex = batchListView.Items.Count;
                }
            }
            catch (Exception) { }

            SQLite sql = new SQLite(regis.InstallationPath, regis.LogType, regis.LogPath);
            // Clear listitem box here
            batchListView.Items.Clear();

            // Add the default batch item here...
            ListViewItem item = new ListViewItem(new string[] { "1", Resources.DefaultBatch, "", "", "", "", "", "" });
            // Row 1 is always the default batch, keyed by its display name, so stored batches
            // start at row number 2.
            item.Name = Resources.DefaultBatch;
            batchListView.Items.Add(item);

            List<BatchItem> items = sql.GetAllBatches(comboBox1.SelectedItem.ToString());
            sql.Dispose();

            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // Each batch row gets its row number, then name, status, endpoint and the
                    // total, synced, finalized and failed counts as text.
                    item = new ListViewItem(new string[] { (i + 2).ToString(),
                        items[i].BatchName,
                        items[i].Status,
                        items[i].Endpoint,
                        items[i].Total.ToString(),
                        items[i].Synced.ToString(),
                        items[i].Finalized.ToString(),
                        items[i].Failed.ToString()});
                    item.Name = items[i].BatchName;
                    batchListView.Items.Add(item);
                }
            }
            catch (Exception) { }

            // Select the item again
            try
            {
                // Without refreshOnly the last row is selected: the default row takes index 0, so
                // with 3 batches index 3 is the last batch. An index out of range is ignored.
                batchListView.Items[refreshOnly ? selectIndex : items.Count].Selected = true;
                batchListView.Focus();
            }
            catch (Exception) { }
            sql.Dispose();

            try
            {
                // The 1-based target becomes a 0-based index; a target of 0 gives -1, which throws
                // and is ignored, leaving the scroll where Clear left it.
                batchListView.EnsureVisible(visibleIndex - 1);
            }
            catch (Exception) { }
        }
    }
}
