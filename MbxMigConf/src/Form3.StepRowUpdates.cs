/*
 * Moves reads and updates of rows in the move-steps list view onto the UI thread, so worker code
 * can fetch a row by index and later mark it passed or failed. Each method checks InvokeRequired
 * and, off the UI thread, calls itself again through a delegate with Invoke, which blocks until
 * the UI thread has run it. The update overloads set the row's icon, colored status text and
 * details in columns 2 and 3, calling Wait between steps.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using MbxMigLib;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {


        private ListViewItem ListViewItem(int index)
        {
            if (this.lvMoveSteps.InvokeRequired)
            {
                Form3.GetListViewItemCallback handler = new Form3.GetListViewItemCallback(this.ListViewItem);
                // Invoke blocks until the UI thread returns the item, so the caller gets the row
                // itself; the index must lie within Items or the UI-thread call throws.
                return (ListViewItem)this.Invoke(handler, new object[]
                {
          index
                });
            }
            return this.lvMoveSteps.Items[index];
        }

        private void lv1item_update(bool success, ListViewItem item, string status, string details)
        {
            if (this.lvMoveSteps.InvokeRequired)
            {
                Form3.UpdateItemStatusCallback handler = new Form3.UpdateItemStatusCallback(this.lv1item_update);
                this.Invoke(handler, new object[]
                {
          success,
          item,
          status,
          details
                });
            }
            else
            {
                // Image index 0 marks success and 1 failure, matched by green or red status text.
                item.ImageIndex = (success ? 0 : 1);
                item.SubItems[2].Text = status;
                item.SubItems[2].BackColor = System.Drawing.Color.White;
                item.SubItems[2].ForeColor = (success ? System.Drawing.Color.Green : System.Drawing.Color.Red);
                this.Wait(500);
                item.SubItems[3].Text = details;
                this.Wait(200);
            }
        }

        private void lv1item_update(bool success, ListViewItem item, string status, string details, List<MailboxDependencyItem> dependencies)
        {
            if (this.lvMoveSteps.InvokeRequired)
            {
                Form3.UpdateItemDependenciesCallback handler = new Form3.UpdateItemDependenciesCallback(this.lv1item_update);
                this.Invoke(handler, new object[]
                {
          success,
          item,
          status,
          details,
          dependencies
                });
            }
            else
            {
                // The dependency list is kept on the row's Tag for later reads; the rest matches
                // the four-argument overload.
                item.Tag = dependencies;
                item.ImageIndex = (success ? 0 : 1);
                item.SubItems[2].Text = status;
                item.SubItems[2].BackColor = System.Drawing.Color.White;
                item.SubItems[2].ForeColor = (success ? System.Drawing.Color.Green : System.Drawing.Color.Red);
                this.Wait(500);
                item.SubItems[3].Text = details;
                this.Wait(200);
            }
        }
    }
}
