// Resources used by Source and Target (group "Source/Target"). No .resx exists, so the images are
// blank placeholders made in code.
using System.Drawing;

namespace MbxMigConf.Properties
{
    internal partial class Resources
    {
        // Source.Connectivity CheckPreRequisites: result of each prerequisite check.
        internal static Bitmap GreenTick => new Bitmap(16, 16);
        internal static Bitmap RedCross => new Bitmap(16, 16);

        // Target.LoadAndValidate CheckTargetConfiguration: whether the target is configured.
        internal static Bitmap Configured => new Bitmap(16, 16);
        internal static Bitmap NotConfigured => new Bitmap(16, 16);
    }
}
