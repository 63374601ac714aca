/*
 * Routes menu clicks to Form1 actions by comparing the clicked MenuItem's text, and turns list
 * views into text for the clipboard or a CSV file. The task menu handlers read the task id from
 * the item's Tag, so the code that builds those menus must store the id there and use exactly
 * these texts; a text that matches none does nothing. ItemsAsText is shared by the clipboard copy
 * and the CSV export, which differ only in the separator and the header line.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    // Members of Form1 that the other parts call: the handlers of the menus
    // the task list and the setup button build, and the helpers of the list context menu.
    public partial class Form1 : Form
    {
        // Setup button menu: "Account Setup" runs the migration, "Active Directory" the directory
        // setup.
        private void SetupMenuItem_Click(object sender, EventArgs e)
        {
            // A sender that is not a MenuItem ends the handler without any action.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            // Each text is tested separately, and the texts differ, so at most one action runs per
            // click.
            if (menuItem.Text == "Account Setup")
            {
                RunMigration();
            }
            if (menuItem.Text == "Active Directory")
            {
                RunDirectorySetup();
            }
        }

        // Task menu of the "Activate" action; the Tag holds the task id.
        private void spPieiCpK(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            // Convert.ToInt32 turns a null Tag into 0, and a Tag such as "12" into 12; a
            // non-numeric string throws a FormatException.
            int id = Convert.ToInt32(menuItem.Tag);
            if (menuItem.Text == "Activate")
            {
                populateExistingUser(id);
            }
            if (menuItem.Text == "Deactivate")
            {
                simpleButton5_Click(id);
            }
            if (menuItem.Text == "Pause sync")
            {
                simpleButton3_Click(id);
            }
            // Shares populateExistingUser with "Activate", but passes true as the second argument.
            if (menuItem.Text == "Recreate")
            {
                populateExistingUser(id, true);
            }
            if (menuItem.Text == "Uninstall")
            {
                cmdDelNewUsers(id);
            }
        }

        // Task menu of the "Retry" action.
        private void RetryMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            // The task id comes from the Tag, as in spPieiCpK, and the actions map the same way:
            // "Retry" calls populateExistingUser with true, like "Recreate", and the delete entry
            // calls simpleButton5_Click, like "Deactivate".
            int id = Convert.ToInt32(menuItem.Tag);
            if (menuItem.Text == "Delete problematic task")
            {
                simpleButton5_Click(id);
            }
            if (menuItem.Text == "Retry")
            {
                populateExistingUser(id, true);
            }
        }

        // Task menu of the "Repair..." action.
        private void RepairMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            int id = Convert.ToInt32(menuItem.Tag);
            if (menuItem.Text == "Repair...")
            {
                btnLogUserConguration_Click(id);
            }
            if (menuItem.Text == "Delete task")
            {
                // Calls the same method as "Uninstall" in spPieiCpK.
                cmdDelNewUsers(id);
            }
        }

        // After a domain is deleted, its entry leaves the settings held by this form too.
        private void MoveDataToConfig(ComboBoxItem item, string szDomain)
        {
            // Text and Value both take the domain name.
            item.Text = szDomain;
            item.Value = szDomain;
            // Matching ignores case and removes every match, so "Example.com" removes both
            // "example.com" and "EXAMPLE.COM" if both were present.
            registry.AcceptedDomains.RemoveAll(d => string.Equals(d.AcceptedDomain, szDomain, StringComparison.OrdinalIgnoreCase));
        }

        private void SetAllItemsChecked(ListView listView, bool bolChecked)
        {
            foreach (ListViewItem item in listView.Items)
            {
                item.Checked = bolChecked;
            }
        }

        private void InvertItemsChecked(ListView listView)
        {
            foreach (ListViewItem item in listView.Items)
            {
                item.Checked = !item.Checked;
            }
        }

        // Selected rows, or all rows when none is selected, one line each with tab-separated cells.
        private string ItemsAsText(ListView listView, string szSeparator)
        {
            StringBuilder sb = new StringBuilder();
            // Both collections yield ListViewItem objects, so one loop serves either case.
            System.Collections.IEnumerable rows = listView.SelectedItems.Count > 0 ? listView.SelectedItems : listView.Items;
            foreach (ListViewItem item in rows)
            {
                // Index 0 of SubItems is the item's own text, so the first column is included.
                string[] cells = new string[item.SubItems.Count];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = item.SubItems[i].Text;
                }
                // AppendLine ends every row with a line break, so an empty list returns "".
                sb.AppendLine(string.Join(szSeparator, cells));
            }
            return sb.ToString();
        }

        private void CopyItemsToClipboard(ListView listView)
        {
            string szText = ItemsAsText(listView, "\t");
            // An empty list leaves the clipboard untouched; passing true keeps the copied text
            // after the application exits.
            if (szText != "")
            {
                Clipboard.SetDataObject(szText, true);
            }
        }

        private void ExportItemsToCsv(ListView listView)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV files (*.csv)|*.csv";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                StringBuilder sb = new StringBuilder();
                // The header takes every column, while each row takes only its SubItems; for
                // example, a row with 3 subitems under 9 columns gives 3 fields.
                string[] headers = new string[listView.Columns.Count];
                for (int i = 0; i < headers.Length; i++)
                {
                    headers[i] = listView.Columns[i].Text;
                }
                sb.AppendLine(string.Join(",", headers));
                sb.Append(ItemsAsText(listView, ","));
                // WriteAllText replaces any existing file at that path.
                File.WriteAllText(dialog.FileName, sb.ToString());
            }
            dialog.Dispose();
        }
    }
}
