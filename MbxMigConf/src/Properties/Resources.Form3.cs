// Resources used by Form3 and Form10 (group "Form3"). No .resx exists, so the images are blank
// placeholders made in code.
using System.Drawing;

namespace MbxMigConf.Properties
{
    internal partial class Resources
    {
        // Form3.OnPremisesMove nextMailbox: status images 0 success, 1 error, 2 warning.
        internal static Bitmap success => new Bitmap(16, 16);
        internal static Bitmap error => new Bitmap(16, 16);
        internal static Bitmap warning => new Bitmap(16, 16);

        // Form3.MoveFromCloud StartMoveForeground: status images 0 waiting, 1 ok, 2 error.
        internal static Bitmap StepWaiting => new Bitmap(16, 16);
        internal static Bitmap StepOk => new Bitmap(16, 16);
        internal static Bitmap StepError => new Bitmap(16, 16);

        // Form3.MoveToCloud StartMoveToCloud: status images 0 processing, 1 done, 2 error.
        internal static Bitmap Processing => new Bitmap(16, 16);
        internal static Bitmap Done => new Bitmap(16, 16);
        internal static Bitmap Error => new Bitmap(16, 16);

        // Form3.DesignerProxyHelpers GetResourceImage calls this one as a method (the progress picture).
        internal static Bitmap TURYhujCFy() => new Bitmap(16, 16);

        // Form10 legend icons, used as properties (tree image list and the two picture boxes).
        internal static Bitmap RYJYlR1JOr => new Bitmap(16, 16);
        internal static Bitmap LimYaGHHaX => new Bitmap(16, 16);
    }
}
