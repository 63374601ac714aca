using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EffluxMigratorLib;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using LiveCharts.Wpf;

namespace MbxMigConf
{
    public partial class Target : System.Windows.Forms.Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WorkerTimer_Tick(object sender, EventArgs e)
        {
            // With no task tracked, only the refresh call runs; the task field stays null and
            // nothing is hidden.
            if (syO3hWNfxm == null)
            {
                SckG2t3Tuy42U8UVciF(NoBYccdu4f);
                return;
            }
            // A non-null task still running returns early, leaving the hint and the control hidden
            // by the final step untouched until a later tick sees it finished.
            if (IsThreadAlive(syO3hWNfxm))
            {
                return;
            }
            // The refresh runs before the field is cleared, so it still sees the finished task.
            SckG2t3Tuy42U8UVciF(NoBYccdu4f);
            syO3hWNfxm = null;
            sDbvBKnZbnj3xrOC1wD(QUS3KUF0Eg, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            string text = (string)GetToolTipText(sender as ToolTip, eZjvLf3olhJ32WZKj3X(e));
            Graphics graphics = (Graphics)CreateControlGraphics(eZjvLf3olhJ32WZKj3X(e));
            // The graphics object is disposed in finally so it is released even if measuring or
            // resizing throws.
            try
            {
                // The measured text size is padded by 2 horizontally and 7 vertically so the drawn
                // text, offset by 5 and 2 in the draw handler, does not clip.
                Size size = AddSizes(MeasureText(graphics, text, new Font((string)YQtWg0nuse87qjoaACm(20252), 9f), Size.Empty, TextFormatFlags), new Size(2, 7));
                SetToolTipSize(e, size);
            }
            finally
            {
                if (graphics != null)
                {
                    u2hlhN32yLPuhtV0IAB(graphics);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            DrawToolTipBackground(e);
            DrawToolTipBorder(e);
            // The same font as in the popup handler must be used here, or the measured size and
            // the drawn text will disagree.
            DrawString(GetToolTipGraphics(e), GetToolTipText(e), new Font((string)YQtWg0nuse87qjoaACm(20252), 9f), ColorsEqual(GetForeColor(GetToolTipAssociatedControl(e)), GetWhite()) ? GetSnowBrush() : GetWhiteBrush(), new PointF(5f, 2f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // An empty path falls back to a fixed start folder; otherwise the dialog opens in the
            // folder of the current file. A non-empty value that is not a valid path makes the
            // FileInfo constructor throw.
            SetInitialDirectory(dialog, StringEquals(UqmwsGLN26ji4tAKORP(Qmi3Ptsais), "") ? YQtWg0nuse87qjoaACm(29920) : GetFullName(GetFileDirectory(new FileInfo((string)UqmwsGLN26ji4tAKORP(Qmi3Ptsais)))));
            SetFilter(dialog, YQtWg0nuse87qjoaACm(29944));
            // Cancelling leaves the existing path unchanged.
            if (ShowCommonDialog(dialog) != DialogResult.OK)
            {
                return;
            }
            TW7sBZnz6oZrhiEAlN6(Qmi3Ptsais, GetFileName(dialog).ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearButton_Click(object sender, EventArgs e)
        {
            TW7sBZnz6oZrhiEAlN6(Qmi3Ptsais, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SameValuesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // While checked, the two target fields mirror the source fields and are locked; edits
            // made to the sources afterwards are not copied again until the box is toggled.
            if (ePoGxVLoly9MGyjKcKY(fiE3CGyFBm))
            {
                TW7sBZnz6oZrhiEAlN6(oXc3z59ejD, UqmwsGLN26ji4tAKORP(JZhYAEoLmN));
                TW7sBZnz6oZrhiEAlN6(UYa3uPO3Kk, UqmwsGLN26ji4tAKORP(VJRY2OoO7R));
                d34xDgLHKlOWkElxgtY(oXc3z59ejD, false);
                d34xDgLHKlOWkElxgtY(UYa3uPO3Kk, false);
            }
            else
            {
                // Unchecking unlocks the fields but keeps the copied values.
                d34xDgLHKlOWkElxgtY(oXc3z59ejD, true);
                d34xDgLHKlOWkElxgtY(UYa3uPO3Kk, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            TW7sBZnz6oZrhiEAlN6(pFqYqi6opR, GetSelectedItem(ruVY009o4X).ToString());
            // Index 0 shows the full field set and the tall layout; index 1 hides those fields and
            // shrinks the form. Any other index changes nothing except the text set above.
            if (UymJkELaJI7sLrpU3LT(ruVY009o4X) == 0)
            {
                sDbvBKnZbnj3xrOC1wD(PotYdqWhUb, false);
                sDbvBKnZbnj3xrOC1wD(oE73tvytg7, false);
                TW7sBZnz6oZrhiEAlN6(KobY80l8ra, YQtWg0nuse87qjoaACm(30034));
                sDbvBKnZbnj3xrOC1wD(Ixr3QIVZJl, true);
                sDbvBKnZbnj3xrOC1wD(kEBY6COwO1, true);
                sDbvBKnZbnj3xrOC1wD(uUn3EmkaPL, true);
                sDbvBKnZbnj3xrOC1wD(u8s3IVKUsJ, true);
                sDbvBKnZbnj3xrOC1wD(bkV31YtEHM, true);
                sDbvBKnZbnj3xrOC1wD(B6N3DyCg4Q, true);
                sDbvBKnZbnj3xrOC1wD(h4e3ZMimmk, true);
                sDbvBKnZbnj3xrOC1wD(NHDY4SiAEO, true);
                sDbvBKnZbnj3xrOC1wD(M5r3HEhWAx, true);
                sDbvBKnZbnj3xrOC1wD(WhaYjRA3qJ, true);
                sDbvBKnZbnj3xrOC1wD(BLwYXBRmNU, true);
                sDbvBKnZbnj3xrOC1wD(FqZYsLrQ2U, true);
                sDbvBKnZbnj3xrOC1wD(qqe3Ji2yYn, true);
                sDbvBKnZbnj3xrOC1wD(PwhYSA72MB, true);
                sDbvBKnZbnj3xrOC1wD(iw13BapGJH, true);
                sDbvBKnZbnj3xrOC1wD(Qmi3Ptsais, true);
                sDbvBKnZbnj3xrOC1wD(KZY3ikxx0M, true);
                sDbvBKnZbnj3xrOC1wD(IrQ3yfxvJf, true);
                sDbvBKnZbnj3xrOC1wD(GLJ3edOHB5, true);
                sDbvBKnZbnj3xrOC1wD(TtbYrwiLx8, true);
                sDbvBKnZbnj3xrOC1wD(fiE3CGyFBm, true);
                // This control is hidden in both modes.
                sDbvBKnZbnj3xrOC1wD(D7dY5F25MA, false);
                sDbvBKnZbnj3xrOC1wD(oXc3z59ejD, true);
                sDbvBKnZbnj3xrOC1wD(UYa3uPO3Kk, true);
                // Heights 498 and 217 pair with the button rows at y 370 to 412 and 113 to 155;
                // both branches shift the same four controls by 257 to 258, so moving one without
                // the others misaligns the bottom row.
                LIVt9GLUnnaLNDJD7v2(this, new Size(507, 498));
                Q3bPxuLRYwZS77hMYMn(QUS3KUF0Eg, new Point(131, 370));
                Q3bPxuLRYwZS77hMYMn(li93bdQ6GT, new Point(197, 373));
                Q3bPxuLRYwZS77hMYMn(NVG3xHhnSe, new Point(386, 381));
                Q3bPxuLRYwZS77hMYMn(Qht3WY7wCk, new Point(17, 412));
            }
            else if (UymJkELaJI7sLrpU3LT(ruVY009o4X) == 1)
            {
                sDbvBKnZbnj3xrOC1wD(PotYdqWhUb, true);
                sDbvBKnZbnj3xrOC1wD(oE73tvytg7, true);
                TW7sBZnz6oZrhiEAlN6(KobY80l8ra, YQtWg0nuse87qjoaACm(26778));
                sDbvBKnZbnj3xrOC1wD(Ixr3QIVZJl, false);
                sDbvBKnZbnj3xrOC1wD(kEBY6COwO1, false);
                sDbvBKnZbnj3xrOC1wD(uUn3EmkaPL, false);
                sDbvBKnZbnj3xrOC1wD(u8s3IVKUsJ, false);
                sDbvBKnZbnj3xrOC1wD(bkV31YtEHM, false);
                sDbvBKnZbnj3xrOC1wD(B6N3DyCg4Q, false);
                sDbvBKnZbnj3xrOC1wD(h4e3ZMimmk, false);
                sDbvBKnZbnj3xrOC1wD(NHDY4SiAEO, false);
                sDbvBKnZbnj3xrOC1wD(M5r3HEhWAx, false);
                sDbvBKnZbnj3xrOC1wD(WhaYjRA3qJ, false);
                sDbvBKnZbnj3xrOC1wD(BLwYXBRmNU, false);
                sDbvBKnZbnj3xrOC1wD(FqZYsLrQ2U, false);
                sDbvBKnZbnj3xrOC1wD(qqe3Ji2yYn, false);
                sDbvBKnZbnj3xrOC1wD(PwhYSA72MB, false);
                sDbvBKnZbnj3xrOC1wD(iw13BapGJH, false);
                sDbvBKnZbnj3xrOC1wD(Qmi3Ptsais, false);
                sDbvBKnZbnj3xrOC1wD(KZY3ikxx0M, false);
                sDbvBKnZbnj3xrOC1wD(IrQ3yfxvJf, false);
                sDbvBKnZbnj3xrOC1wD(GLJ3edOHB5, false);
                sDbvBKnZbnj3xrOC1wD(TtbYrwiLx8, false);
                sDbvBKnZbnj3xrOC1wD(fiE3CGyFBm, false);
                sDbvBKnZbnj3xrOC1wD(D7dY5F25MA, false);
                sDbvBKnZbnj3xrOC1wD(oXc3z59ejD, false);
                sDbvBKnZbnj3xrOC1wD(UYa3uPO3Kk, false);
                LIVt9GLUnnaLNDJD7v2(this, new Size(507, 217));
                Q3bPxuLRYwZS77hMYMn(QUS3KUF0Eg, new Point(131, 113));
                Q3bPxuLRYwZS77hMYMn(li93bdQ6GT, new Point(197, 116));
                Q3bPxuLRYwZS77hMYMn(NVG3xHhnSe, new Point(386, 124));
                Q3bPxuLRYwZS77hMYMn(Qht3WY7wCk, new Point(17, 155));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // When the option is set, its hints take priority over the mode-specific label and the
            // method returns before the mode check.
            if (ePoGxVLoly9MGyjKcKY(PotYdqWhUb))
            {
                TW7sBZnz6oZrhiEAlN6(KobY80l8ra, YQtWg0nuse87qjoaACm(26778));
                TW7sBZnz6oZrhiEAlN6(c6WY9FsNJX, YQtWg0nuse87qjoaACm(26810));
                TW7sBZnz6oZrhiEAlN6(gATY7Kqm7g, YQtWg0nuse87qjoaACm(26846));
                return;
            }
            // This must match the label chosen for each mode in the mode handler, so clearing the
            // option restores the mode's own hint.
            if (UymJkELaJI7sLrpU3LT(ruVY009o4X) == 0)
            {
                TW7sBZnz6oZrhiEAlN6(KobY80l8ra, YQtWg0nuse87qjoaACm(30034));
            }
            else if (UymJkELaJI7sLrpU3LT(ruVY009o4X) == 1)
            {
                TW7sBZnz6oZrhiEAlN6(KobY80l8ra, YQtWg0nuse87qjoaACm(26778));
            }
            TW7sBZnz6oZrhiEAlN6(c6WY9FsNJX, YQtWg0nuse87qjoaACm(26898));
            TW7sBZnz6oZrhiEAlN6(gATY7Kqm7g, YQtWg0nuse87qjoaACm(26922));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            StartProcess(YQtWg0nuse87qjoaACm(26946));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This field may be null if it was never created, so it is checked before
                // disposing.
                if (vAp3vOEN97 != null)
                {
                    u2hlhN32yLPuhtV0IAB(vAp3vOEN97);
                }
            }
            // The base Dispose runs in both paths so the form's own resources are always released.
            base.Dispose(disposing);
        }
    }
}
