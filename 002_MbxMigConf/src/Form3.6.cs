using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        // Private Methods
        private void btnStart_Click(object sender, EventArgs e)
        {
            SQLite dBase;
            bool alreadyQueued;

            if (jBLjZjoDj8.Text == "")
            {
                jBLjZjoDj8.Focus();
                lJQAXFUpFs.Enabled = true;
                return;
            }

            // An entry starting with "Auto" is accepted even with spaces; any other entry
            // containing a space is rejected, and an empty entry passes.
            if (!bH3ANDdGVe.Text.StartsWith("Auto") && bH3ANDdGVe.Text.ToLower().Contains(" "))
            {
                MessageBox.Show("Please enter a valid target database.");
                bH3ANDdGVe.SelectionStart = 0;
                bH3ANDdGVe.SelectionLength = bH3ANDdGVe.Text.Length;
                bH3ANDdGVe.Focus();
                return;
            }

            // The archive database is checked only when the primary-only option is off, because
            // only then is the archive target used for the move.
            if (!ASOA64FSiC.Checked)
            {
                if (!zLCATAm2lc.Text.StartsWith("Auto") && zLCATAm2lc.Text.ToLower().Contains(" "))
                {
                    MessageBox.Show("Please enter a valid archive database.");
                    zLCATAm2lc.SelectionStart = 0;
                    zLCATAm2lc.SelectionLength = zLCATAm2lc.Text.Length;
                    zLCATAm2lc.Focus();
                    return;
                }
            }

            hYBjDTbpCV = new MoveParameters();
            hYBjDTbpCV.TargetDatabase = bH3ANDdGVe.Text;
            hYBjDTbpCV.ArchiveDatabase = zLCATAm2lc.Text;
            hYBjDTbpCV.PrimaryOnly = ASOA64FSiC.Checked;
            hYBjDTbpCV.BadItemLimit = gHaAmovv9L.SelectedItem.ToString();
            hYBjDTbpCV.SuspendWhenReadyToComplete = NCPAU4m0ay.Checked;
            hYBjDTbpCV.AcceptLargeDataLoss = Dy8AwNsH37.Checked;

            // Index 0 is a plain text entry, while the other entries are ComboBoxItem objects
            // whose Value is stored instead of their display text.
            if (hEqALLCh9m.SelectedIndex != 0)
            {
                hYBjDTbpCV.Priority = ((ComboBoxItem)hEqALLCh9m.SelectedItem).Value.ToString();
            }
            else
            {
                hYBjDTbpCV.Priority = hEqALLCh9m.SelectedItem.ToString();
            }

            if (kDHAvcLckU.Checked)
            {
                hYBjDTbpCV.StartAfter = kDHAvcLckU.Value;
            }
            else
            {
                // DateTime.MinValue marks "no start time" when the picker is unchecked; the same
                // rule applies to the completion time below.
                hYBjDTbpCV.StartAfter = DateTime.MinValue;
            }

            if (o7fAtajIOY.Checked)
            {
                hYBjDTbpCV.CompleteAfter = o7fAtajIOY.Value;
            }
            else
            {
                hYBjDTbpCV.CompleteAfter = DateTime.MinValue;
            }

            // The queue check opens its own connection and disconnects before any move starts, so
            // the lookup is made once per click and no connection stays open across the background
            // thread.
            dBase = new SQLite(E1KjegUpDM.InstallationPath, E1KjegUpDM.LogType, E1KjegUpDM.LogPath);
            alreadyQueued = dBase.MailboxExists(jBLjZjoDj8.Text, uZrA4dGi9e.Text);
            dBase.Close();

            if (alreadyQueued)
            {
                MessageBox.Show("This mailbox is already queued for a move.", "Mailbox Migration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                jBLjZjoDj8.Focus();
                lJQAXFUpFs.Enabled = true;
                return;
            }

            // Hiding the control box and disabling the inputs keeps the form from being closed or
            // edited while the worker thread runs; the timer restores the control box once the
            // thread ends.
            ControlBox = false;

            lJQAXFUpFs.Enabled = false;
            joFAkrbUjh.Enabled = false;
            SqQAqjKqVO.Enabled = false;
            jSaA0KtlC5.Enabled = false;
            dIsAdRholL.Enabled = false;
            aL3Aperbqj.Enabled = false;
            SDbAhAt4kX.Enabled = false;
            IviAj8lgal.Enabled = false;
            hEqALLCh9m.Enabled = false;
            vxnAYy1Zai.Visible = true;
            ajCjWMnnwB.Items.Clear();

            // Only three source and target pairs start a thread; for any other pair no thread is
            // created, and the timer stops on its first tick because the thread field is null.
            if (E1KjegUpDM.SourceServerType == 0)
            {
                if (E1KjegUpDM.TargetServerType == 0)
                {
                    YG5jIUqipm = new Thread(nextMailbox);
                    YG5jIUqipm.Start();
                }
                else if (E1KjegUpDM.TargetServerType == 1)
                {
                    YG5jIUqipm = new Thread(GZ7jo0rbFs);
                    YG5jIUqipm.Start();
                }
            }
            else if (E1KjegUpDM.SourceServerType == 1)
            {
                if (E1KjegUpDM.TargetServerType == 0)
                {
                    YG5jIUqipm = new Thread(StartMoveForeground);
                    YG5jIUqipm.Start();
                }
            }

            // Polls the worker thread every 100 milliseconds.
            MawAsQkbQB.Interval = 100;
            MawAsQkbQB.Start();
        }

        private void lsvMoveQueue_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hitInfo;

            hitInfo = ajCjWMnnwB.HitTest(e.Location);

            // The hand cursor marks a clickable detail cell: column 3 of a row whose status cell
            // (column 2) is shown in red.
            if ((hitInfo.SubItem != null) && (hitInfo.SubItem == hitInfo.Item.SubItems[3]))
            {
                if (hitInfo.Item.SubItems[2].ForeColor == Color.Red)
                {
                    ajCjWMnnwB.Cursor = Cursors.Hand;
                    return;
                }
            }

            ajCjWMnnwB.Cursor = Cursors.Default;
        }

        private void lsvMoveQueue_Click(object sender, EventArgs e)
        {
            Point clickPoint;
            ListViewHitTestInfo hitInfo;
            ListViewItem entry;
            string mbxAlias, detailField;

            if (ajCjWMnnwB.SelectedItems.Count <= 0)
            {
                return;
            }

            clickPoint = ajCjWMnnwB.PointToClient(Cursor.Position);
            hitInfo = ajCjWMnnwB.HitTest(clickPoint);

            // Any exception from the hit test or the list access, such as a click outside any row,
            // is swallowed so the click does nothing.
            try
            {
                int columnIndex = hitInfo.Item.SubItems.IndexOf(hitInfo.SubItem);
                entry = ajCjWMnnwB.SelectedItems[0];

                if (columnIndex == 0)
                {
                    mbxAlias = entry.SubItems[1].Text;
                    detailField = entry.SubItems[3].Text;
                    // Clicking the first column copies the alias with its detail text, for example
                    // "alias (detail)".
                    Clipboard.SetDataObject(string.Format("{0} ({1})", mbxAlias, detailField), true);
                }
                else if (columnIndex == 3)
                {
                    if (entry.SubItems[2].ForeColor == Color.Red)
                    {
                        // A row without a Tag carries only a message, which is copied and shown; a
                        // tagged row holds a dependency list opened in a modal dialog.
                        if (hitInfo.Item.Tag == null)
                        {
                            Clipboard.SetDataObject(hitInfo.SubItem.Text, true);
                            MessageBox.Show(hitInfo.SubItem.Text, "Mailbox Migration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            Form4 dependencyForm = new Form4((List<MailboxDependencyItem>)hitInfo.Item.Tag);
                            dependencyForm.ShowInTaskbar = false;
                            dependencyForm.StartPosition = FormStartPosition.CenterParent;
                            dependencyForm.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void chkMoveOption_CheckedChanged(object sender, EventArgs e)
        {
            // The start button is enabled when either move option is checked and disabled only
            // when both are unchecked; the migrate handler applies the same rule.
            if (SqQAqjKqVO.Checked)
            {
                lJQAXFUpFs.Enabled = true;
                return;
            }

            if (jSaA0KtlC5.Checked)
            {
                lJQAXFUpFs.Enabled = true;
            }
            else
            {
                lJQAXFUpFs.Enabled = false;
            }
        }

        private void chkMigrateOption_CheckedChanged(object sender, EventArgs e)
        {
            if (SqQAqjKqVO.Checked)
            {
                lJQAXFUpFs.Enabled = true;
                return;
            }

            if (jSaA0KtlC5.Checked)
            {
                lJQAXFUpFs.Enabled = true;
            }
            else
            {
                lJQAXFUpFs.Enabled = false;
            }
        }

        //The winform timer is used to track task progress and restore the user interface once the move has finished
        private void mdlTimer_Tick(object sender, EventArgs e)
        {
            if ((YG5jIUqipm == null))
            {
                MawAsQkbQB.Stop();
                return;
            }

            // The timer keeps running until the worker thread has ended.
            if ((YG5jIUqipm.IsAlive))
            {
                return;
            }

            MawAsQkbQB.Stop();
            YG5jIUqipm = null;
            vxnAYy1Zai.Visible = false;

            // The start button is re-enabled only when the move did not succeed, so a moved
            // mailbox cannot be queued again from this form.
            if (mailboxMoved == false)
            {
                lJQAXFUpFs.Enabled = true;
            }

            ControlBox = true;
        }

        private void chkManageLocal_CheckedChanged(object sender, EventArgs e)
        {
            // The archive database entry stays editable only while primary-only is unchecked,
            // unless the XhRjQol4JG flag is set.
            if (XhRjQol4JG == false)
            {
                zLCATAm2lc.Enabled = !ASOA64FSiC.Checked;
            }
        }
    }
}
