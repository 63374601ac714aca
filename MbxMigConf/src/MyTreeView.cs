/*
 * Tree view with checkboxes that, after default node drawing, paints over each node's checkbox
 * area: nodes whose tag matches a localized string get it covered with the background color, and
 * all others get a white and black box outline.
 */
using System.Drawing;
using System.Windows.Forms;
using EffluxMigratorLib.LanguageHandling;

namespace MbxMigConf
{
    public partial class MyTreeView : TreeView
    {
        public MyTreeView()
        {
            InitializeComponent();
            // OwnerDrawText makes OnDrawNode run for each node, which is where the extra painting
            // happens.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
            CheckBoxes = true;
            Font font = new Font((string)LanguageManager.GetString(8902), 8.25f, FontStyle.Regular);
            Font = font;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);

            // A null tag is treated as empty text so the ToString comparison below cannot fail.
            object tag = e.Node.Tag;
            if (tag == null)
            {
                tag = "";
            }

            Rectangle bounds = e.Bounds;
            if (tag.ToString() == (string)LanguageManager.GetString(8132))
            {
                e.Graphics.FillRectangle(new SolidBrush(BackColor), bounds.Left - 32, bounds.Top, 14, bounds.Height);
            }
            else
            {
                e.Graphics.DrawRectangle(new Pen(Color.White), bounds.Left - 31, bounds.Top + 2, 12, bounds.Height - 6);
                e.Graphics.DrawRectangle(new Pen(Color.Black), bounds.Left - 31, bounds.Top + 2, 11, bounds.Height - 7);
            }
        }
    }
}
