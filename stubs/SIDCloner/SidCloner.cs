// Stand-in for the SID-history cloning library: cloning a SID asks the source and target domain
// controllers to copy an account's security identifier, and there are no domain controllers
// here. It has the one member the settings program calls, and that call always fails.
using System;
using System.Security;

namespace SIDCloner
{
    public static class SidCloner
    {
        public static void CloneSid(string sourcePrincipal, string sourceDomain, string sourceDC, string sourceUser, SecureString sourcePassword,
            string targetPrincipal, string targetDomain, string targetDC, string targetUser, SecureString targetPassword)
        {
            throw new InvalidOperationException("SID cloning needs the domain controllers " + sourceDC + " and " + targetDC + ", which cannot be reached.");
        }
    }
}

namespace SIDCloner.Helper
{
    // The settings program imports this namespace and uses nothing from it.
    internal static class Placeholder
    {
    }
}
