/*
 * Handles a click in the user list by checking which column was hit under the cursor. Each handled
 * column does one thing: copy the row, copy one cell, delete the row, edit its exceptions in a
 * dialog, or show an error cell. Any exception inside the handler is swallowed, so a failed action
 * leaves the form as it was, without a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        // Clicking a cell in the user list copies, deletes, edits or shows the data
        // that belongs to the clicked column.
        private void listView1_MouseClick(object sender, EventArgs e)
        {

            // The click arguments carry no position, so the current screen cursor position is
            // converted into list coordinates for the hit test.
            System.Drawing.Point pnt = listView1.PointToClient(Control.MousePosition);

            ListViewHitTestInfo row = listView1.HitTest(pnt);
            // A click on empty space leaves the hit item null, and an empty selection has no index
            // 0. Either one throws here, and the empty catch below silently ends the handler.
            try
            {
                // The column number is the clicked sub-item's position in its row, where 0 is the
                // first cell.
                int column = row.Item.SubItems.IndexOf(row.SubItem);
                // The action works on the first selected row, which is not taken from the hit
                // test.
                ListViewItem item = listView1.SelectedItems[0];
                switch (column)
                {
                    case 0:
                        {
                            string first = item.SubItems[1].Text;
                            string second = item.SubItems[2].Text;
                            string third = item.SubItems[3].Text;
                            string fourth = item.SubItems[4].Text;
                            string fifth = item.SubItems[5].Text;
                            string sixth = item.SubItems[6].Text;
                            string seventh = item.SubItems[7].Text;
                            // Copies columns 1 to 7 as one tab-separated line, such as
                            // "a\tb\tc\td\te\tf\tg". Passing true keeps the data on the clipboard
                            // after the application exits.
                            Clipboard.SetDataObject(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", new object[] { first, second, third, fourth, fifth, sixth, seventh }), true);
                            break;
                        }
                    case 1:
                        {
                            Clipboard.SetDataObject(item.SubItems[1].Text.ToString(), true);
                            break;
                        }
                    case 2:
                        {
                            Clipboard.SetDataObject(item.SubItems[2].Text.ToString(), true);
                            break;
                        }
                    case 9:
                        {
                            // Any answer other than Yes leaves everything unchanged.
                            if (MessageBox.Show("Do you want to delete this item?", "Deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                break;
                            }

                            SQLite sqic = new SQLite(registry.InstallationPath, registry.LogType, registry.LogPath);
                            // The database row is removed first. The combo box, list and cached
                            // domains change only after this succeeds, so a failure leaves the UI
                            // consistent with the database.
                            bool deleted = sqic.DeleteAcceptedDomain(item.SubItems[1].Text.ToString());
                            sqic.Close();
                            if (!deleted)
                            {
                                parent.NotifyMe("The user could not be deleted.", true, imapServerExists, "Delete User");
                                break;
                            }

                            MoveDataToConfig(new ComboBoxItem(), item.SubItems[1].Text.ToString());

                            // Entries are compared case-insensitively against the deleted name.
                            int comboindex = 0;
                            while (comboindex < comboBox6.Items.Count)
                            {
                                if (string.Equals(comboBox6.Items[comboindex].ToString().ToLower(), item.SubItems[1].Text.ToLower()))
                                {
                                    int selected = comboBox6.SelectedIndex;
                                    comboBox6.Items.RemoveAt(comboindex);
                                    if (selected == comboindex)
                                    {
                                        // If the removed entry was selected, the selection moves
                                        // to the previous index. For index 0 this becomes -1,
                                        // which clears the selection.
                                        comboBox6.SelectedIndex = comboindex - 1;
                                    }
                                }
                                comboindex++;
                            }

                            listView1.Items.Remove(item);

                            // A fresh connection reloads the full list into the registry, so the
                            // cached domains match the database after the delete.
                            sqic = new SQLite(registry.InstallationPath, registry.LogType, registry.LogPath);
                            registry.AcceptedDomains = sqic.GetAllAcceptedDomains();
                            sqic.Close();
                            parent.NotifyMe("The user has been deleted.", false, imapServerExists, "Delete User");
                            break;
                        }
                    case 8:
                        {
                            SQLite sqlite = new SQLite(registry.InstallationPath, registry.LogType, registry.LogPath);
                            string ignored = sqlite.GetAcceptedDomainExceptions(item.SubItems[1].Text.ToString());
                            // The dialog is given the name, the registry and the current
                            // exceptions string.
                            Form8 toBeUpdated = new Form8(item.SubItems[1].Text.ToString(), registry, ignored);
                            toBeUpdated.ShowInTaskbar = false;
                            toBeUpdated.StartPosition = FormStartPosition.CenterParent;
                            // The new exceptions are written through the still-open connection
                            // only when the dialog returns OK. Cancel writes nothing.
                            if (toBeUpdated.ShowDialog() == DialogResult.OK)
                            {
                                sqlite.SetAcceptedDomainExceptions(item.SubItems[1].Text.ToString(), toBeUpdated.toBeIgnored);
                                parent.NotifyMe("The user has been updated.", false, imapServerExists, "Update User");
                            }
                            // The connection is closed whatever the dialog result was.
                            sqlite.Close();
                            break;
                        }
                    case 7:
                        {
                            // Only a red cell counts as an error, and its text is shown in a
                            // message box. Other cells in this column do nothing.
                            if (row.SubItem.ForeColor == System.Drawing.Color.Red)
                            {
                                MessageBox.Show(row.SubItem.Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            break;
                        }
                }


            }
            // An exception case where the sub-item is null
            catch (Exception)
            {

            }
        }
    }


}
