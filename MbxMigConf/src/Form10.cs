/*
 * Provides a dialog for migrating the mail groups of one accepted domain. It loads accepted
 * domains from the SQLite store into the RegistryValues object and lists them in a dropdown. Each
 * selection rebuilds a tree of that domain's source groups under the "all" and "sec" root nodes,
 * marking every group, manager and member with one of two icons depending on whether it already
 * exists on the target. The group list fetched while building the tree is kept in a field, and
 * PushGroups_Click reads it to create each checked group and its members on the target, optionally
 * cloning SIDs, then notifies the parent form and rebuilds the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;
using System.Security;
using WinTools;
using SIDCloner;

namespace MbxMigConf
{
    public class Form10 : Form
    {
        /// <summary>
        /// Replaced by the constructor argument, so all later reads use the caller's settings and
        /// the domains loaded at construction.
        /// </summary>
        private RegistryValues regVal = new RegistryValues();
        public const string APPREG = @"SOFTWARE\EffluxMigrator";
        /// <summary>
        /// Receives the "Groups migration finished" notification after a push.
        /// </summary>
        private readonly Parent _parentForm;
        /// <summary>
        /// Inverse of the tray flag given to the constructor; passed through to the parent's
        /// NotifyMe call.
        /// </summary>
        private bool _startMinimized;
        /// <summary>
        /// Filled by PopulateTreeView and read by PushGroups_Click, so a push only sees groups from
        /// the most recent tree build.
        /// </summary>
        List<GroupItem> GroupsAndMembers = new List<GroupItem>();
        private IContainer components = null;

        public Form10(RegistryValues regVal, Parent parentForm, bool bTray)
        {
            // Must run first: the dropdown and tree used below are created here, and the
            // dropdown's SelectedIndexChanged handler is wired here too.
            InitializeComponent();
            _startMinimized = !bTray;
            _parentForm = parentForm;
            this.regVal = regVal;

            MbxMigLib.SQLite db = new MbxMigLib.SQLite(this.regVal.InstallationPath, this.regVal.LogType, this.regVal.LogPath);
            // Accepted domains are read once per form; both the dropdown and the domain lookups in
            // PopulateTreeView and PushGroups_Click use this list.
            this.regVal.AcceptedDomains = db.GetAllAcceptedDomains();
            db.Close();
            // Selecting index 0 inside FillSourceDropDown can raise SelectedIndexChanged, so the
            // tree is also built once during construction.
            LoadSourceDomains();
        }
        private void LoadSourceDomains()
        {
            if (regVal != null)
            {
                FillSourceDropDown(0);
            }
        }
        /// <summary>
        /// Index 0 is always the placeholder item, and domain i gets Value i + 1, so a dropdown
        /// index equals the domain's list index plus one. Any exception while adding domains (for
        /// example a null list) is swallowed, leaving just the placeholder. idx must be a valid
        /// index; 0 always is.
        /// </summary>
        private void FillSourceDropDown(int idx)
        {
            MbxMigLib.SQLite db = new MbxMigLib.SQLite(regVal.InstallationPath, regVal.LogType, regVal.LogPath);
            cbSource.Items.Clear();
            ComboBoxItem itm = new ComboBoxItem();
            itm.Text = "Select a source domain";
            itm.Value = 0.ToString();
            cbSource.Items.Add(itm);
            try
            {
                for (int i = 0; i < regVal.AcceptedDomains.Count; i++)
                {
                    itm = new ComboBoxItem();
                    itm.Text = regVal.AcceptedDomains[i].AcceptedDomain;
                    itm.Value = (i + 1).ToString();
                    cbSource.Items.Add(itm);
                }
            }
            catch (Exception)
            {
            }
            cbSource.SelectedIndex = idx;
            db.Close();
        }
        private void PopulateTreeView(int isSelected = 0)
        {
            string aux = string.Empty;
            string rootOU = string.Empty;
            bool show = false;
            int c;
            int t;

            Cursor.Current = Cursors.WaitCursor;
            // Matches the selected item's string form against each domain name, ignoring case. If
            // nothing matches (such as the placeholder), show stays false and aux ends as the last
            // domain name.
            for (int i = 0; i < regVal.AcceptedDomains.Count; i++)
            {
                aux = regVal.AcceptedDomains[i].AcceptedDomain;
                if (aux.ToLower() == cbSource.SelectedItem.ToString().ToLower())
                {
                    rootOU = regVal.AcceptedDomains[i].RootOU.ToString();
                    show = true;
                    break;
                }
            }

            // Index 0 is a blank 1x1 bitmap. Index 1 is the image beside the "Active
            // migrations..." label and marks items missing on the target. Index 2 is the image
            // beside "Loading, wait…" and marks items that exist.
            ImageList imageList1 = new ImageList();
            imageList1.Images.Add(new Bitmap(1, 1));
            imageList1.Images.Add(Properties.Resources.LimYaGHHaX);
            imageList1.Images.Add(Properties.Resources.RYJYlR1JOr);

            tvwSchoolClasses.ImageList = imageList1;

            // Find searches by node Name, which the designer sets to "all" and "sec", so changing
            // the displayed Text with counts does not break later lookups.
            TreeNode[] all = tvwSchoolClasses.Nodes.Find("all", true);
            all[0].Nodes.Clear();

            TreeNode[] sec = tvwSchoolClasses.Nodes.Find("sec", true);
            sec[0].Nodes.Clear();

            // With no domain selected, both roots get an "(empty)" child and their plain text, and
            // no groups are fetched.
            if (!show)
            {
                all[0].Text = "all";
                all[0].Tag = "group";
                TreeNode empty = new TreeNode("(empty)");
                empty.Tag = "group";
                all[0].Nodes.Add(empty);

                sec[0].Text = "sec";
                sec[0].Tag = "group";
                empty = new TreeNode("(empty)");
                empty.Tag = "group";
                sec[0].Nodes.Add(empty);

                tvwSchoolClasses.ExpandAll();
                tvwSchoolClasses.Nodes[0].EnsureVisible();
                Cursor.Current = Cursors.Default;
                return;
            }

            // Any non-zero source type is treated as type 1, and source MFA only counts for that
            // type. The target counts as cloud only when its type is exactly 1.
            int sourceType = regVal.SourceServerType == 0 ? 0 : 1;
            bool srcMFA = (regVal.SourceServerType != 0) && Convert.ToBoolean(regVal.SourceMFA);
            bool toCloud = regVal.TargetServerType == 1;
            bool trgMFA = toCloud && Convert.ToBoolean(regVal.TargetMFA);

            using (MbxMigOperations amo = new MbxMigOperations(regVal))
            {
                GroupsAndMembers = new List<GroupItem>();
                // The list is reset first so a failed or empty fetch leaves no groups from an
                // earlier domain for PushGroups_Click to match.
                if (amo.GetAllGroups(aux, ref GroupsAndMembers, sourceType == 1, srcMFA) && GroupsAndMembers.Count > 0)
                {
                    c = t = 0;
                    MbxMigOperations ops = new MbxMigOperations(regVal);
                    foreach (GroupItem u in GroupsAndMembers)
                    {
                        // Groups whose type is "all" (any case) go under the "all" root and are
                        // counted in c. Every other type goes under "sec" and is counted in t.
                        bool isFirst = u.GroupType.ToLower() == "all";
                        TreeNode[] parentNode = isFirst ? all : sec;
                        if (isFirst)
                        {
                            c++;
                        }
                        else
                        {
                            t++;
                        }

                        bool exists = ops.GroupExists(u.Group, aux, rootOU, toCloud, trgMFA);
                        int groupImg = 2;
                        TreeNode tn = new TreeNode($"{u.Group}");
                        tn.ForeColor = Color.DarkGreen;
                        // A group already on the target gets image 2 and no children. Its manager
                        // and members are not checked.
                        if (exists)
                        {
                            tn.ImageIndex = 2;
                            tn.SelectedImageIndex = 2;
                            tn.Tag = "group";
                        }
                        else
                        {
                            // Keeps only the text after the last '/'. For "dom/OU/owner" (length
                            // 12) the last '/' is at 6, giving Substring(7, 5) = "owner". This
                            // overwrites ManagedBy in the stored list, so PushGroups_Click later
                            // passes the shortened value.
                            u.ManagedBy = tempPwd(u.ManagedBy, '/', 1, true);
                            int imgIdx = ops.UserExists(u.ManagedBy, aux, rootOU, toCloud, trgMFA) ? 2 : 1;
                            tn.Nodes.Add(CreateNode($@"{u.ManagedBy}", imgIdx, imgIdx));
                            if (imgIdx == 1)
                            {
                                groupImg = 1;
                            }
                            // One missing member turns both the Members node and the group node to
                            // image 1. The manager being missing turns only the group node.
                            TreeNode members = new TreeNode($@"Members ({u.Members.Count})");
                            members.Tag = "group";
                            members.ForeColor = Color.DarkBlue;
                            int membersImg = 2;

                            foreach (string mem in u.Members)
                            {
                                int ix = ops.UserExists(mem, aux, rootOU, toCloud, trgMFA) ? 2 : 1;
                                members.Nodes.Add(CreateNode($@"{mem}", ix, ix));
                                if (ix == 1)
                                {
                                    groupImg = membersImg = 1;
                                }
                            }
                            members.ImageIndex = membersImg;
                            members.SelectedImageIndex = membersImg;
                            tn.Nodes.Add(members);
                            tn.ImageIndex = groupImg;
                            tn.SelectedImageIndex = groupImg;
                            if (groupImg == 1)
                            {
                                tn.Tag = "group";
                            }
                        }
                        parentNode[0].Tag = "group";
                        parentNode[0].Nodes.Add(tn);
                    }
                    ops.Dispose();

                    // Root texts show how many groups were placed under each, e.g. "all (3)".
                    all[0].Text = string.Format("all ({0})", c);
                    sec[0].Text = string.Format("sec ({0})", t);
                }
                else
                {
                    all[0].Text = "all (0)";
                    sec[0].Text = "sec (0)";
                }
                tvwSchoolClasses.ExpandAll();
                tvwSchoolClasses.Nodes[0].EnsureVisible();
            }

            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Each child node is tagged "group" and drawn in the tree's font family at 8.25 points,
        /// regular.
        /// </summary>
        private TreeNode CreateNode(string n, int a = 0, int b = 0)
        {
            TreeNode mem = new TreeNode(n, a, b);
            mem.Tag = "group";
            mem.NodeFont = new Font(new System.Drawing.FontFamily(tvwSchoolClasses.Font.Name), 8.25f, FontStyle.Regular);
            return mem;
        }
        /// <summary>
        /// Returns the part of str after the first tok, or after the last one when invert is true,
        /// dropping offset - 1 trailing characters. With the defaults, "\"x\"" gives "x". If tok is
        /// absent the search starts at 0, and with offset 1 the whole string is returned.
        /// </summary>
        private string tempPwd(string str, char tok = '"', int offset = 2, bool invert = false)
        {
            int A = invert ? str.LastIndexOf(tok) : str.IndexOf(tok);
            return str.Substring(A + 1, str.Length - (A + offset));
        }

        private void TestOrPush_Click(object sender, EventArgs e)
        {
            // Handles the dropdown's SelectedIndexChanged, so every selection change refetches
            // groups and rechecks the target.
            PopulateTreeView(cbSource.SelectedIndex);
        }
        private void PushGroups_Click(object sender, EventArgs e)
        {
            string aux = string.Empty;
            string rootOU = string.Empty;

            Cursor.Current = Cursors.WaitCursor;
            for (int i = 0; i < regVal.AcceptedDomains.Count; i++)
            {
                aux = regVal.AcceptedDomains[i].AcceptedDomain;
                if (aux.ToLower() == cbSource.SelectedItem.ToString().ToLower())
                {
                    rootOU = regVal.AcceptedDomains[i].RootOU.ToString();
                    break;
                }
            }

            // Any non-zero target type counts as cloud for creating groups and members.
            bool toCloud = regVal.TargetServerType != 0;
            bool trgMFA = toCloud && Convert.ToBoolean(regVal.TargetMFA);
            MbxMigOperations amo = new MbxMigOperations(regVal);
            bool addEmAll = false;
            // The orgUnit passed on below is "all" for a GroupType of "all", ignoring case.
            // This matches the case-insensitive check used when building the tree.
            foreach (string nodeName in new[] { "all", "sec" })
            {
                TreeNode[] nd = tvwSchoolClasses.Nodes.Find(nodeName, true);
                // Only direct children of each root are checked here, so ticking a member or
                // manager node alone migrates nothing.
                foreach (TreeNode c in nd[0].Nodes)
                {
                    if (c.Checked)
                    {
                        foreach (GroupItem item in GroupsAndMembers)
                        {
                            // Group names are compared ignoring case. Only the first matching
                            // stored group is migrated, because of the break below.
                            if (c.Text.ToLower() == item.Group.ToLower())
                            {
                                string orgUnit = item.GroupType.ToLower() == "all" ? "all" : "sec";
                                amo.AddGroup(aux, rootOU, item.Group, item.SAMaccountName, item.ManagedBy, orgUnit, item.PrimarySMTPaddress, item.SenderAuth, toCloud, trgMFA);
                                foreach (string mem in item.Members)
                                {
                                    amo.AddGroupMembers(aux, item.Group, mem, toCloud, trgMFA);
                                }
                                // The group name is used as both the source and target account
                                // name. Admin passwords are copied character by character into
                                // SecureStrings. A failure shows a message box for that group, and
                                // the loop carries on with the rest.
                                if (Convert.ToBoolean(regVal.MigrateSID))
                                {
                                    try
                                    {
                                        string username = item.Group.ToString();
                                        SecureString srcAdminPwd = new SecureString();
                                        string pwd = regVal.SourceDCadminPwd;
                                        for (int i = 0; i < pwd.Length; i++)
                                        {
                                            srcAdminPwd.AppendChar(pwd[i]);
                                        }
                                        SecureString trgtAdminPwd = new SecureString();
                                        pwd = regVal.TargetDCadminPwd;
                                        for (int i = 0; i < pwd.Length; i++)
                                        {
                                            trgtAdminPwd.AppendChar(pwd[i]);
                                        }

                                        SidCloner.CloneSid(username, regVal.SourceDomain, regVal.SourceDC, regVal.SourceDCadmin,
                                            srcAdminPwd, username, regVal.TargetDomain, regVal.TargetDC,
                                            regVal.TargetDCadmin, trgtAdminPwd);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message, "User Security Id cloning operation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                                // Clearing the children removes the manager and Members nodes
                                // until the tree is rebuilt after the loop.
                                c.Nodes.Clear();
                                break;
                            }
                        }

                        // Set for any checked group node, even when no stored group matched its
                        // text.
                        addEmAll = true;
                    }
                }
            }
            amo.Dispose();
            Cursor.Current = Cursors.Default;

            // The parent is notified and the tree is rebuilt, rechecking existence, only if at
            // least one group node was checked.
            if (addEmAll)
            {
                _parentForm.NotifyMe("Groups migration finished", false, _startMinimized, "Information");
                PopulateTreeView(cbSource.SelectedIndex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            TreeNode treeNode2 = new TreeNode("all");
            TreeNode treeNode3 = new TreeNode("sec");
            tvwSchoolClasses = new MyTreeView();
            cbSource = new ComboBox();
            label7 = new Label();
            btnPushGroups = new Button();
            pictureBox1 = new PictureBox();
            pictureBox3 = new PictureBox();
            label6 = new Label();
            label5 = new Label();
            ((ISupportInitialize)(pictureBox1)).BeginInit();
            ((ISupportInitialize)(pictureBox3)).BeginInit();
            SuspendLayout();
            // 
            // tvwSchoolClasses
            // 
            tvwSchoolClasses.Location = new Point(21, 48);
            tvwSchoolClasses.Name = "tvwSchoolClasses";
            treeNode2.Name = "all";
            treeNode2.Text = "all";
            treeNode3.Name = "sec";
            treeNode3.Text = "sec";
            tvwSchoolClasses.Nodes.AddRange(new TreeNode[] { treeNode2, treeNode3 });
            tvwSchoolClasses.Size = new Size(565, 555);
            tvwSchoolClasses.TabIndex = 0;
            // 
            // cbSource
            // 
            cbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSource.FormattingEnabled = true;
            cbSource.Location = new Point(221, 17);
            cbSource.Name = "cbCloudSource";
            cbSource.Size = new Size(365, 21);
            cbSource.TabIndex = 4;
            cbSource.SelectedIndexChanged += TestOrPush_Click;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(21, 21);
            label7.Name = "label7";
            label7.Size = new Size(131, 13);
            label7.TabIndex = 3;
            label7.Text = "Select school to migrate: ";
            // 
            // btnPushGroups
            // 
            btnPushGroups.Location = new Point(463, 609);
            btnPushGroups.Name = "btnPushGroup";
            btnPushGroups.Size = new Size(123, 23);
            btnPushGroups.TabIndex = 5;
            btnPushGroups.Text = "Migrate selected groups";
            btnPushGroups.UseVisualStyleBackColor = true;
            btnPushGroups.Click += PushGroups_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Properties.Resources.RYJYlR1JOr;
            pictureBox1.Location = new Point(21, 609);
            pictureBox1.Name = "loadingPicture";
            pictureBox1.Size = new Size(16, 16);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 6;
            pictureBox1.TabStop = false;
            // 
            // pictureBox3
            // 
            pictureBox3.Image = Properties.Resources.LimYaGHHaX;
            pictureBox3.Location = new Point(240, 609);
            pictureBox3.Name = "pnlActive";
            pictureBox3.Size = new Size(16, 16);
            pictureBox3.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox3.TabIndex = 7;
            pictureBox3.TabStop = false;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(43, 612);
            label6.Name = "label6";
            label6.Size = new Size(87, 13);
            label6.TabIndex = 8;
            label6.Text = "Loading, wait…";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(259, 612);
            label5.Name = "label5";
            label5.Size = new Size(92, 13);
            label5.TabIndex = 9;
            label5.Text = "Active migrations...";
            // 
            // Form10
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(609, 639);
            Controls.Add(label5);
            Controls.Add(label6);
            Controls.Add(pictureBox3);
            Controls.Add(pictureBox1);
            Controls.Add(btnPushGroups);
            Controls.Add(cbSource);
            Controls.Add(label7);
            Controls.Add(tvwSchoolClasses);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "Form10";
            Text = "Efflux Migrator for Emails - Groups migration administration module";
            ((ISupportInitialize)(pictureBox1)).EndInit();
            ((ISupportInitialize)(pictureBox3)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        /// <summary>
        /// The designer gives this tree the two root nodes named "all" and "sec". PopulateTreeView
        /// and PushGroups_Click find them by those names and index the first result.
        /// </summary>
        private MyTreeView tvwSchoolClasses;
        /// <summary>
        /// A drop-down list whose item 0 is the "Select a source domain" placeholder.
        /// </summary>
        private ComboBox cbSource;
        private Label label7;
        /// <summary>
        /// Its Click event runs PushGroups_Click for the checked group nodes.
        /// </summary>
        private Button btnPushGroups;
        private PictureBox pictureBox1;
        private PictureBox pictureBox3;
        private Label label6;
        private Label label5;
    }
}
