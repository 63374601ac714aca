using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        // Hidden-string helpers of the three naming schemes (Form3.OnPremisesMove, Form3.MoveFromCloud, Form3.MailboxPicker); each hands
        // the id on to the obfuscator runtime.
        private static string getText(int id) => LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);

        private static string GetString(int id) => LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHiddenString(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }

        /// <summary>
        /// Proxy wrapper used by RefreshMailboxQueue (Form3.MailboxPicker) for the queued rows' check mark.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewItemChecked(object e, bool o)
        {
            ((ListViewItem)e).Checked = o;
        }
    }
}
