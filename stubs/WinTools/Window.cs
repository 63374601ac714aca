// Stand-in for the WinTools window helpers: only the members the settings program calls. There is
// no desktop-wide window list here, so it lists the open windows of this program.
using System;
using System.Linq;
using System.Windows.Forms;

namespace WinTools
{
    public class Window
    {
        public string Title { get; private set; }
        public IntPtr Handle { get; private set; }

        public static Window[] GetAllWindows()
        {
            return Application.OpenForms.Cast<Form>().Select(f => new Window { Title = f.Text, Handle = f.Handle }).ToArray();
        }
    }
}
