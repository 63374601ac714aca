/*
 * Turns clicks on the mailbox list into actions, depending on which column of the selected row was
 * hit. The first column copies a tab-separated summary of the row. The source column copies its
 * text, and the action column runs an action or opens a context menu. The column-6 cell places a
 * license combo box over itself, and column 8 shows a dialog of mailbox dependencies read from
 * SQLite. Menu items carry the row's Name in their Tag, and TaskMenuItem_Click dispatches on the
 * menu item text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        private void TaskListView_MouseClick(object e, EventArgs o)
        {
            // The click position is read from the cursor because the handler receives only plain
            // EventArgs.
            Point point = mailboxListView.PointToClient(Cursor.Position);
            ListViewHitTestInfo listViewHitTestInfo = mailboxListView.HitTest(point);
            try
            {
                // The column is the index of the hit subitem within its row; if no subitem was
                // hit, the result matches no branch below.
                int column = listViewHitTestInfo.Item.SubItems.IndexOf(listViewHitTestInfo.SubItem);
                // Acts on the first selected row, not the row found by the hit test; with nothing
                // selected this throws and the catch below ignores the click.
                ListViewItem listViewItem = mailboxListView.SelectedItems[0];
                if (column == 0)
                {
                    string source = listViewItem.SubItems[1].Text;
                    string target = listViewItem.SubItems[2].Text;
                    string type = listViewItem.SubItems[3].Text;
                    string state = listViewItem.SubItems[4].Text;
                    string destination = listViewItem.SubItems[6].Text;
                    // Keeps only the text after the colon, skipping the colon and the following
                    // character, e.g. "Plan: Basic" becomes "Basic"; text without a colon is
                    // copied whole.
                    int separator = destination.IndexOf(':');
                    if (separator != -1)
                    {
                        destination = destination.Substring(separator + 2);
                    }
                    // Fields are joined by tabs so a paste splits them into separate cells;
                    // passing true keeps the data on the clipboard after the program exits.
                    Clipboard.SetDataObject(string.Format("{0}\t{1}\t{2}\t{3}\t{4}", new object[] { source, target, type, state, destination }), true);
                }
                else if (column == 1)
                {
                    Clipboard.SetDataObject(listViewItem.SubItems[1].Text.ToString(), true);
                }
                else if (column == 5)
                {
                    string action = listViewItem.SubItems[5].Text;
                    // The action is chosen by the exact text shown in column 5, so these literals
                    // must match the text the list writes there.
                    if (action == "Start")
                    {
                        StartMoveForSelected(mailboxListView);
                    }
                    else if (action == "Edit item")
                    {
                        ShowMoveParametersDialog(mailboxListView);
                    }
                    else if (action == "Copy to clipboard")
                    {
                        MenuItem[] menuItems = new MenuItem[]
                        {
                            new MenuItem("Copy to clipboard", new EventHandler(TaskMenuItem_Click)),
                            new MenuItem("Edit item", new EventHandler(TaskMenuItem_Click))
                        };
                        // Both items carry the row Name so the shared handler can tell which row
                        // the menu belongs to.
                        menuItems[0].Tag = listViewItem.Name;
                        menuItems[1].Tag = listViewItem.Name;
                        new ContextMenu(menuItems).Show(mailboxListView, mailboxListView.PointToClient(Cursor.Position));
                    }
                    else if (action == "Activate")
                    {
                        // Length must equal the number of items added: 4 in mode 0, 5 otherwise,
                        // because "Pause sync" is added only when TargetServerType is not 0. A
                        // mismatch leaves a null entry or overflows the array.
                        MenuItem[] array = new MenuItem[MigrationSettings.TargetServerType == 0 ? 4 : 5];
                        int index = 0;
                        // The post-increment moves index only after the Tag is set on the item
                        // just created.
                        array[index] = new MenuItem("Activate", new EventHandler(spPieiCpK));
                        array[index++].Tag = listViewItem.Name;
                        array[index] = new MenuItem("Deactivate", new EventHandler(spPieiCpK));
                        array[index++].Tag = listViewItem.Name;
                        if (MigrationSettings.TargetServerType != 0)
                        {
                            array[index] = new MenuItem("Pause sync", new EventHandler(spPieiCpK));
                            array[index++].Tag = listViewItem.Name;
                        }
                        array[index] = new MenuItem("Recreate", new EventHandler(spPieiCpK));
                        array[index++].Tag = listViewItem.Name;
                        array[index] = new MenuItem("Uninstall", new EventHandler(spPieiCpK));
                        array[index++].Tag = listViewItem.Name;
                        new ContextMenu(array).Show(mailboxListView, mailboxListView.PointToClient(Cursor.Position));
                    }
                    else if (action == "Retry")
                    {
                        MenuItem[] menuItems = new MenuItem[]
                        {
                            new MenuItem("Delete problematic task", new EventHandler(RetryMenuItem_Click)),
                            new MenuItem("Retry", new EventHandler(RetryMenuItem_Click))
                        };
                        menuItems[0].Tag = listViewItem.Name;
                        menuItems[1].Tag = listViewItem.Name;
                        new ContextMenu(menuItems).Show(mailboxListView, mailboxListView.PointToClient(Cursor.Position));
                    }
                    else if (action == "Repair...")
                    {
                        MenuItem[] menuItems = new MenuItem[]
                        {
                            new MenuItem("Repair...", new EventHandler(RepairMenuItem_Click)),
                            new MenuItem("Delete task", new EventHandler(RepairMenuItem_Click))
                        };
                        menuItems[0].Tag = listViewItem.Name;
                        menuItems[1].Tag = listViewItem.Name;
                        new ContextMenu(menuItems).Show(mailboxListView, mailboxListView.PointToClient(Cursor.Position));
                    }
                }
                else if (column == 6)
                {
                    // The license editor is offered only when TargetServerType is 0, the row type
                    // is "Exchange" or "*Free", and the action column is not empty.
                    if (MigrationSettings.TargetServerType != 0)
                    {
                        return;
                    }
                    string type = listViewItem.SubItems[3].Text;
                    if (type != "Exchange" && type != "*Free")
                    {
                        return;
                    }
                    if (listViewItem.SubItems[5].Text == string.Empty)
                    {
                        return;
                    }
                    // The row being edited is stored in a form field rather than a local, so it
                    // outlives this handler.
                    editedMailboxItem = mailboxListView.SelectedItems[0];
                    if (editedMailboxItem == null)
                    {
                        return;
                    }
                    Rectangle bounds = editedMailboxItem.SubItems[6].Bounds;
                    int columnWidth = mailboxListView.Columns[6].Width;
                    int listWidth = mailboxListView.ClientRectangle.Width;
                    // If the column is scrolled completely off the left edge, no editor is shown.
                    if (bounds.Left + columnWidth < 0)
                    {
                        return;
                    }
                    // Fits the editor to the visible part of the column. Partly scrolled left:
                    // width = column width + Left, the negative offset. Wider than the list: width
                    // = list width.
                    if (bounds.Left >= 0)
                    {
                        if (columnWidth <= listWidth)
                        {
                            bounds.Width = columnWidth;
                            bounds.X = 2;
                        }
                        else
                        {
                            bounds.Width = listWidth;
                        }
                    }
                    else if (bounds.Left + columnWidth <= listWidth)
                    {
                        bounds.Width = columnWidth + bounds.Left;
                        bounds.X = 2;
                    }
                    else
                    {
                        bounds.Width = listWidth;
                        bounds.X = 0;
                    }
                    bounds.Y += mailboxListView.Top;
                    // Adds the list's position and the widths of columns 0 to 5. For example, with
                    // Left 10, six columns of 100 and column 6 fitting, X = 2 + 10 + 600 = 612.
                    bounds.X += mailboxListView.Left + mailboxListView.Columns[0].Width + mailboxListView.Columns[1].Width +
                                mailboxListView.Columns[2].Width + mailboxListView.Columns[3].Width +
                                mailboxListView.Columns[4].Width + mailboxListView.Columns[5].Width;
                    // The combo box is moved over the cell, loaded with the cell's current text
                    // and focused.
                    licenseComboBox.Bounds = bounds;
                    licenseComboBox.Text = editedMailboxItem.SubItems[6].Text;
                    licenseComboBox.Visible = true;
                    licenseComboBox.Enabled = true;
                    licenseComboBox.BringToFront();
                    licenseComboBox.Focus();
                }
                else if (column == 8)
                {
                    // The dependency dialog is only for rows whose action is "Repair...".
                    if (listViewItem.SubItems[5].Text != "Repair...")
                    {
                        return;
                    }
                    string mailbox = listViewItem.SubItems[1].Text;
                    SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                    // Dependencies are looked up by the mailbox in column 1 and the selected
                    // domain; an empty string means there is nothing to show.
                    string dependencies = database.GetMailboxJobTagDetail(mailbox, domainComboBox.SelectedItem.ToString());
                    if (dependencies != string.Empty)
                    {
                        // The stored text is JSON for a list of MailboxDependencyItem, and the
                        // dialog is shown modally, centred on this form.
                        Form4 form = new Form4(JsonConvert.DeserializeObject<List<MailboxDependencyItem>>(dependencies));
                        form.ShowInTaskbar = false;
                        form.StartPosition = FormStartPosition.CenterParent;
                        form.ShowDialog();
                    }
                    database.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        private void TaskMenuItem_Click(object e, EventArgs o)
        {
            // Only MenuItem senders are handled; anything else returns at once.
            MenuItem menuItem = e as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            // These literals must match the captions created for the column-5 "Copy to clipboard"
            // menu. The two checks are independent, so each caption triggers only its own action.
            if (menuItem.Text == "Copy to clipboard")
            {
                CopyItemsToClipboard(mailboxListView);
            }
            if (menuItem.Text == "Edit item")
            {
                ShowMoveParametersDialog(mailboxListView);
            }
        }
    }
}
