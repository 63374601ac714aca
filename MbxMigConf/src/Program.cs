/*
 * Turns on visual styles and GDI text rendering before any window exists, then runs Parent until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace MbxMigConf
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Parent());
        }
    }
}
