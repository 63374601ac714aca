using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MbxMigLib;
using Microsoft.Win32;

namespace MbxMigConf
{
    /// <summary>
    /// This form lets the administrator choose the log level and the log folder and check the
    /// log files that have been written by the migration.
    /// </summary>
    public class Logging : Form
    {

        /// <summary>
        /// Registry values of the MbxMig configuration</summary>
        /// <remarks>Required in case we need to refresh the list of available log files</remarks>
        private MbxMigLib.RegistryValues MySett = new MbxMigLib.RegistryValues();

        /// <summary>
        /// Configuration program stuff, as usual</summary>
        public const string APPREG = @"SOFTWARE\EffluxMigrator";

        /// <summary>
        /// Form object of the parent window</summary>
        private Parent MyParentForm;

        // Whether notifications go to the tray icon, and whether the next save
        //  should stay silent (it does while the form is being set up):
        private bool mTrayIcon;
        private bool ForceClose = true;

        // Controls of the form:
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboLogFilter;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnLastModified;
        private System.Windows.Forms.ColumnHeader columnSize;
        private System.Windows.Forms.ColumnHeader columnActionView;
        private System.Windows.Forms.ColumnHeader columnActionDelete;
        private System.Windows.Forms.ComboBox comboLogType;
        private System.Windows.Forms.TextBox logFolderTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label LogFileFolder;
        private System.Windows.Forms.Button changeLogFolderButton;

    #region "external methods and code for enhanced GUI"

        /// <summary>
        /// Loads a system cursor as a handle
        /// </summary>
        /// <param name="hInstance"></param>
        /// <param name="lpCursorName"></param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "LoadCursor", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr LoadCursorHandle(IntPtr hInstance, int lpCursorName);

        /// <summary>
        /// For using operating system commands like active pointers
        /// </summary>
        /// <param name="hInstance"></param>
        /// <param name="lpCursorName"></param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "LoadCursor")]
        public static extern int LoadCursor(int hInstance, int lpCursorName);

        /// <summary>
        /// For sending deleted files to the recycle bin
        /// </summary>
        /// <param name="lpFileOp">Description of the file operation</param>
        /// <returns></returns>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Flags of a shell file operation
        /// </summary>
        [Flags]
        public enum FileOperationFlags : ushort
        {

            FOF_SILENT                      = 0x04, // didn't see any dialog anyway
            FOF_NOCONFIRMATION              = 0x10, //Don't ask for confirmation
            FOF_ALLOWUNDO                   = 0x40, // Enable undo
            FOF_SIMPLEPROGRESS              = 0x100, // means don't show names of files
            FOF_NOERRORUI                   = 0x400, //don't put up error UI
            FOF_WANTNUKEWARNING             = 0x4000, //Send out warning about nuking
        }

        /// <summary>
        /// Different types of shell file operation
        /// </summary>
        public enum FileOperationType : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }

        /// <summary>
        /// Send :  Sends file to recycle bin
        /// </summary>
        /// <param name="path">Location of directory or file to recycle</param>
        /// <param name="flags">FileOperationFlags to add in addition to FOF_ALLOWUNDO</param>
        public static bool Send(string path, FileOperationFlags flags)
        {
            try
            {
                SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();
                fileop.wFunc = FileOperationType.FO_DELETE;
                // The shell reads pFrom as a list of names closed by an empty name, so the
                // appended nulls end the list after this single path.
                fileop.pFrom = path + '\0' + '\0';
                // FOF_ALLOWUNDO is always added, which makes FO_DELETE move the file to the
                // recycle bin instead of removing it.
                fileop.fFlags = FileOperationFlags.FOF_ALLOWUNDO | flags;

                // The result code of SHFileOperation is not read, so true only means that the call
                // itself did not throw.
                SHFileOperation(ref fileop);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }//public static bool Send(string path, FileOperationFlags flags)

        /// <summary>Structure containing the referencing information</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct SHFILEOPSTRUCT
        {
            /// <summary>Pointer to window handle</summary>
            public IntPtr hwnd;

            /// <summary>Operation type</summary>
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType wFunc;

            /// <summary>Source file</summary>
            public string pFrom;

            /// <summary>Target file</summary>
            public string pTo;

            /// <summary>Attributes</summary>
            public FileOperationFlags fFlags;

            /// <summary>Informed of user response</summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;

            /// <summary>Name mappings of the operation</summary>
            public IntPtr hNameMappings;

            /// <summary>Name of the progress title</summary>
            public string lpszProgressTitle;
        }//private struct SHFILEOPSTRUCT

        /// <summary>
        /// Change the mouse pointer (figurative)
        /// </summary>
        /// <param name="o"></param>
        /// <param name="p"></param>
        private void LogDgvMouseMove(object o, MouseEventArgs p)
        {
            try
            {
                Point ClientPoint = listView1.PointToClient(Control.MousePosition);
                // The hit test uses the event location, which is already in list view client
                // coordinates.
                ListViewHitTestInfo info = listView1.HitTest(p.Location);

                // Only the "View" (index 3) and "Delete" (index 4) cells get the hand cursor; rows
                // with fewer sub-items are left alone.
                if (info.Item != null && info.SubItem != null
                    && info.Item.SubItems.Count > 3
                    && (info.SubItem == info.Item.SubItems[3]
                    || (info.Item.SubItems.Count == 5 && info.SubItem == info.Item.SubItems[4]))
                    )
                {
                    try
                    {

                        // 32649 is the standard Win32 hand cursor id; if it cannot be loaded, the
                        // managed hand cursor is used instead.
                        listView1.Cursor = new Cursor(LoadCursorHandle(IntPtr.Zero, 32649));
                    }
                    catch (Exception)
                    { listView1.Cursor = Cursors.Hand; }

                }
                else { listView1.Cursor = Cursors.Default; }
            }
            catch { }
        }

    #endregion



        // Initialisation

        #region "import registry values"
        /// <summary>
        /// Constructor: Import the user selections from the main program.
        /// </summary>
        /// <param name="regVal">Hand over the registry values from the parent
        /// form.</param>
        /// <param name="parentForm">Parent window that shows the notifications.</param>
        /// <param name="bTray">Handed over by the parent window; notifications go to the tray icon if it is false.</param>
        /// <remarks><para>The registry values are required in order to re-set the
        /// user selections that are / can be stored in the regitry ...</para></remarks>
        public Logging(RegistryValues regVal, Parent parentForm, bool bTray)
        {
            InitializeComponent();

            // The flag is inverted on purpose: notifications go to the tray icon when bTray is
            // false.
            mTrayIcon = !bTray;

            // Parent config window:
            MyParentForm = parentForm;

            MySett = regVal;

            // Import the specific registry values relevant to this form:
            fillRegistryValues();

            // fill the logfile box with existing files
            listView1.Items.Clear();
            // This must run after fillRegistryValues, because it reads
            // comboLogFilter.SelectedItem. Without a selection that call throws, the exception is
            // swallowed, and the list stays empty.
            RefreshLogFileList();
        }
    #endregion






        #region "internal methods"

        /// <summary>
        /// Shows the stored log level and log folder in the form.
        /// </summary>
        private void fillRegistryValues()
        {
            // Without registry values, both boxes start at their first entry. Setting comboLogType
            // here also triggers the silent first save.
            if (MySett == null)
            {
                comboLogType.SelectedIndex = 0;
                comboLogFilter.SelectedIndex = 0;
                return;
            }

            // Setting the index fires comboLogType_SelectedIndexChanged, which saves at once.
            // ForceClose is still true at that point, so this first save shows no notification.
            // The stored value must be 0 to 2, matching the three entries of the box, or this line
            // throws.
            comboLogType.SelectedIndex = Convert.ToInt32(MySett.LogType);  // Integerbox for trace level

            // Show all log files to begin with:
            comboLogFilter.SelectedIndex = 0;

            // Path for the migration log files
            logFolderTextBox.Text = MySett.LogPath.ToString();
        }//private void fillRegistryValues()

        /// <summary>
        /// Method to store the log level and the log folder in the registry settings:
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                // Re-set the registry values:
                RegistryKey rksoft;
                RegistryKey rklm;
                if (MySett == null)
                    MySett = new RegistryValues();

                MySett.LogType = comboLogType.SelectedIndex.ToString();

                // An empty text box keeps the stored path rather than writing an empty one.
                MySett.LogPath = (logFolderTextBox.Text != string.Empty) ? logFolderTextBox.Text.ToString() : MySett.LogPath.ToString();

                rklm = Microsoft.Win32.Registry.LocalMachine;
                // Writing below LocalMachine normally needs administrator rights. Any failure ends
                // up in the catch block and shows the error notification.
                rksoft = rklm.OpenSubKey("SOFTWARE\\EffluxMigrator", true); // True: Writeable
                // If it doesn't exist...
                if (rksoft == null)
                {
                    rksoft = rklm.CreateSubKey(MbxMigConf.Logging.APPREG);
                }

                // The log level is stored as the index into the list of levels:
                rksoft.SetValue("LogType", Convert.ToInt32(MySett.LogType.ToString()));
                // Path to the logfile _folder_:
                rksoft.SetValue("LogPath", MySett.LogPath.ToString());

                // Close the registry
                rksoft.Close();
                rklm.Close();

                // The first call, made while the form is being set up, stays silent. Only later
                // saves notify the user.
                if (!ForceClose)
                    MyParentForm.NotifyMe("Logging settings saved", false, mTrayIcon, "Current Log Files");

            }
            catch (Exception)
            {
                if (!ForceClose)
                    MyParentForm.NotifyMe("Could not save your logging settings", true, mTrayIcon, "Current Log Files");
            }

            // This is reset on both success and failure, so every later save shows its result.
            ForceClose = false;
        }//private void SaveSettings

        /// <summary>
        /// Stores the settings as soon as the user selects another log level
        /// </summary>
        /// <param name="o">Not used</param>
        /// <param name="e">Not used</param>
        private void comboLogType_SelectedIndexChanged(object o, EventArgs e)
        {
            SaveSettings();
        }

        #endregion




        #region "button handler"




        /// <summary>
        /// This event handler refills the file list when the user selects another file filter
        /// </summary>
        /// <param name="o">Not used</param>
        /// <param name="e">Not used</param>
        private void Logfilebox_refresh(object o, EventArgs e)
        {
            listView1.Items.Clear();     // Delete the file list
            RefreshLogFileList();
        }

        /// <summary>
        /// Adds all files of the log folder to the files list that match the selected filter
        /// </summary>
        private void RefreshLogFileList()
        {

            try
            {
                String filter = "*.log";
                bool filesShown = false;

                // Every entry but the first one of the filter box is a file pattern:
                if (comboLogFilter.SelectedItem.ToString() != "All log files")
                {
                    // Spaces and semicolons are stripped so the entry can be used directly as a
                    // search pattern; for example, "*.ERROR*.log" is unchanged.
                    filter = comboLogFilter.SelectedItem.ToString().Replace(" ", "").Replace(";", "");
                }

                // Get all files in the specified location:
                DirectoryInfo di = new DirectoryInfo(MySett.LogPath);

                // Show only the filtered files, newest first:
                FileInfo[] rgFiles = di.GetFiles(filter, SearchOption.TopDirectoryOnly).OrderByDescending(f => f.LastWriteTimeUtc).ToArray();

                // Show the respective files in the list view:
                foreach (FileInfo fi in rgFiles)
                {
                    //hide temp files from being displayed
                    if (comboLogFilter.SelectedItem.ToString() == "*.log"
                        && fi.Name.Length >= 6 && fi.Name.Substring(0, 6).ToLower() == "~tmp~_")
                        continue;

                    filesShown = true;

                    // Sizes are rounded up and shown in the largest unit that keeps the number at
                    // or below 1024. For example, 1536 bytes shows as 2KB, exactly 1048576 bytes
                    // stays 1024KB, and 2000000 bytes gives 1954KB, which is over 1024 and so
                    // shows as 2MB.
                    decimal fileSizeinMB = Math.Ceiling(Convert.ToDecimal(fi.Length) / 1024m);
                    string fileSizeUnit = "KB";
                    if (fileSizeinMB > 1024)
                    {
                        fileSizeinMB = Math.Ceiling(Convert.ToDecimal(fi.Length) / 1048576m);
                        fileSizeUnit = "MB";
                        if (fileSizeinMB > 1024)
                        {
                            fileSizeinMB = Math.Ceiling(Convert.ToDecimal(fi.Length) / 1073741824m);
                            fileSizeUnit = "GB";
                        }
                    }

                    // Columns are name, last write time, size, "View" and "Delete"; the click and
                    // cursor handlers depend on this order.
                    ListViewItem item = new ListViewItem(new string[] { fi.Name, fi.LastWriteTime.ToString(), fileSizeinMB + fileSizeUnit, "View", "Delete" });

                    // The row style is switched off for sub-items, so each cell can be styled on
                    // its own, for example as a link-like action.
                    item.UseItemStyleForSubItems = false;

                    listView1.Items.Add(item);
                }

                // This is also reached when the folder holds files but every one of them was
                // hidden as temporary.
                if (!filesShown)
                {   // No files, means this type was never generated
                    // The placeholder keeps all five columns, but its action cells are empty, so a
                    // click on them tries to open or recycle a file with this text as its name.
                    ListViewItem item = new ListViewItem(new string[] { "No logs yet for this level", "", "", "", "" });
                    item.UseItemStyleForSubItems = false;
                    listView1.Items.Add(item);
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Click event on the Browse button: lets the user pick the log folder and
        /// stores the selection right away.
        /// </summary>
        /// <param name="o">Not used</param>
        /// <param name="e">Not used</param>
        private void changeLogFolderButtonClick(object o, EventArgs e)
        {
            FolderBrowserDialog findFolderDialog = new FolderBrowserDialog();
            // The dialog opens at the folder currently shown.
            findFolderDialog.SelectedPath = logFolderTextBox.Text.ToString();
            if (findFolderDialog.ShowDialog() == DialogResult.OK)
            {
                logFolderTextBox.Text = findFolderDialog.SelectedPath.ToString();
                // The new folder is saved as soon as it is picked; there is no separate save
                // button.
                SaveSettings();
            }
        }//private void changeLogFolderButtonClick


        /// <summary>
        /// Event handler for clicks onto the file list to view or delete the clicked file:
        /// </summary>
        /// <param name="o"></param>
        /// <param name="p"></param>
        private void lview1lclicklist(object o, EventArgs p)
        {
            try
            {
                Point clientPoint = listView1.PointToClient(Control.MousePosition);
                // Click carries no position, so the current mouse position is converted into list
                // view coordinates before the hit test.
                ListViewHitTestInfo info = listView1.HitTest(clientPoint);

                if (info.Item != null && info.SubItem != null)
                {
                    int idx = info.Item.Index;
                    // The column index decides the action: 3 opens the file, 4 recycles it, and
                    // any other column does nothing.
                    int col = info.Item.SubItems.IndexOf(info.SubItem);
                    if (col == 3)
                    {
                        System.Diagnostics.Process proc = new System.Diagnostics.Process();
                        proc.StartInfo.FileName = "notepad.exe";
                        // The path is quoted so that folder or file names with spaces reach the
                        // editor as one argument.
                        proc.StartInfo.Arguments = "\"" + Path.Combine(MySett.LogPath, listView1.Items[idx].Text) + "\"";
                        proc.Start();
                    }
                    else if (col == 4)
                    {
                        // The flags suppress the confirmation, error and progress dialogs, so the
                        // file goes to the recycle bin without any prompt.
                        Send(Path.Combine(MySett.LogPath, listView1.Items[idx].Text), FileOperationFlags.FOF_SILENT | FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_NOERRORUI);
                        // The list is rebuilt afterwards so that the recycled file disappears from
                        // it.
                        listView1.Items.Clear();
                        RefreshLogFileList();
                    }
                }
            }
            catch
            {
            }
        }//private void lview1lclicklist(object o, EventArgs p)


        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Dispose routine:
        /// </summary>
        /// <param name="disposing">Do we want to get rid of the elements kept in "components"?</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The designer part of initialising the object; do not alter:
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.comboLogFilter = new System.Windows.Forms.ComboBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnLastModified = new System.Windows.Forms.ColumnHeader();
            this.columnSize = new System.Windows.Forms.ColumnHeader();
            this.columnActionView = new System.Windows.Forms.ColumnHeader();
            this.columnActionDelete = new System.Windows.Forms.ColumnHeader();
            this.comboLogType = new System.Windows.Forms.ComboBox();
            this.logFolderTextBox = new System.Windows.Forms.TextBox();
            this.LogFileFolder = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.changeLogFolderButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(549, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Filter:";
            // 
            // comboLogFilter
            // 
            this.comboLogFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLogFilter.FormattingEnabled = true;
            this.comboLogFilter.Items.AddRange(new object[] {
            "All log files",
            "*.ERROR*.log",
            "*.log",
            "*.DEBUG*.log"});
            this.comboLogFilter.Location = new System.Drawing.Point(549, 45);
            this.comboLogFilter.Name = "comboLogFilter";
            this.comboLogFilter.Size = new System.Drawing.Size(149, 21);
            this.comboLogFilter.TabIndex = 16;
            this.comboLogFilter.SelectedIndexChanged += new System.EventHandler(this.Logfilebox_refresh);
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnName, this.columnLastModified, this.columnSize, this.columnActionView, this.columnActionDelete });
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.Location = new System.Drawing.Point(21, 76);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(677, 557);
            this.listView1.TabIndex = 17;
            this.listView1.TabStop = false;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.Click += new System.EventHandler(this.lview1lclicklist);
            this.listView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LogDgvMouseMove);
            // 
            // columnName
            // 
            this.columnName.Text = "name";
            this.columnName.Width = 256;
            this.columnLastModified.Text = "lastModified";
            this.columnLastModified.Width = 164;
            this.columnSize.Text = "size";
            this.columnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnSize.Width = 64;
            this.columnActionView.Text = "";
            this.columnActionView.Width = 96;
            this.columnActionDelete.Text = "";
            this.columnActionDelete.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnActionDelete.Width = 64;

            // 
            // comboLogType
            // 
            this.comboLogType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLogType.FormattingEnabled = true;
            this.comboLogType.Items.AddRange(new object[] {
            "Errors and warnings",
            "Critical Only",
            "Debug information"});
            this.comboLogType.Location = new System.Drawing.Point(99, 17);
            this.comboLogType.Name = "LogType";
            this.comboLogType.Size = new System.Drawing.Size(120, 21);
            this.comboLogType.TabIndex = 13;
            this.comboLogType.SelectedIndexChanged += new System.EventHandler(this.comboLogType_SelectedIndexChanged);

            // 
            // logFolderTextBox
            // 
            this.logFolderTextBox.Location = new System.Drawing.Point(99, 46);
            this.logFolderTextBox.Name = "LogPath";
            this.logFolderTextBox.ReadOnly = true;
            this.logFolderTextBox.Size = new System.Drawing.Size(347, 20);
            this.logFolderTextBox.TabIndex = 14;
            // 
            // LogFileFolder
            // 
            this.LogFileFolder.AutoSize = true;
            this.LogFileFolder.Location = new System.Drawing.Point(21, 50);
            this.LogFileFolder.Name = "LogFileFolder";
            this.LogFileFolder.Size = new System.Drawing.Size(63, 13);
            this.LogFileFolder.TabIndex = 11;
            this.LogFileFolder.Text = "Log Folder:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Log Level:";
            // 
            // changeLogFolderButton
            // 
            this.changeLogFolderButton.Location = new System.Drawing.Point(452, 44);
            this.changeLogFolderButton.Name = "changeLogFolderButton";
            this.changeLogFolderButton.Size = new System.Drawing.Size(91, 23);
            this.changeLogFolderButton.TabIndex = 15;
            this.changeLogFolderButton.Text = "Browse";
            this.changeLogFolderButton.UseVisualStyleBackColor = true;
            this.changeLogFolderButton.Click += new System.EventHandler(this.changeLogFolderButtonClick);

            //        
            // Logging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(717, 647);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboLogFilter);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.comboLogType);
            this.Controls.Add(this.logFolderTextBox);
            this.Controls.Add(this.LogFileFolder);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.changeLogFolderButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Logging";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Current Log Files";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }//public class Logging : Form
}//namespace MbxMigConf
