/*
 * Helper turns a plain string into a SecureString and probes HKLM for which Exchange version is
 * installed and where. GetExchangeVersion returns one of the Strings version constants, or an
 * empty string if none is found. That value can be passed to GetExchangeInstallationPath. Both
 * registry methods catch every exception, return an empty string and leave the message in the
 * shared static ErrorMsg.
 */
using System;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.Win32;

namespace MbxMigLib
{
    public class Helper
    {
        /// <summary>
        /// Written only by the catch blocks and never cleared, so a message from an earlier failure
        /// stays after later successful calls.
        /// </summary>
        public static string ErrorMsg = "";

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static SecureString stringToSecureString(string str)
        {
            SecureString secStr = default(SecureString);
            char[] chararr = default(char[]);
            int i = default(int);
            char ch = default(char);

            secStr = new SecureString();

            chararr = str.ToCharArray();
            for (i = 0; i < chararr.Length; i++)
            {
                ch = chararr[i];
                secStr.AppendChar(ch);
            }

            return secStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static string GetExchangeInstallationPath(string szVersion)
        {
            string sSubKey = default;
            string exchPath = default;

            // Any version other than the 2010 constant, including an empty one, reads the default
            // install key.
            sSubKey = Strings.sInstallKey;
            if (szVersion == Strings.ver2010)
            {
                sSubKey = Strings.sInstallKey2010;
            }

            exchPath = "";

            try
            {
                // A missing subkey or a missing path value makes a dereference throw, which the
                // catch turns into an empty result with ErrorMsg set; a key with no values returns
                // empty without an error.
                using (RegistryKey pathKey = Registry.LocalMachine)
                using (RegistryKey pSubKey = pathKey.OpenSubKey(sSubKey))
                    if (pSubKey.ValueCount != 0)
                    {
                        exchPath = pSubKey.GetValue(Strings.szPath).ToString();
                    }
            }

            catch (Exception ex)
            {
                exchPath = "";
                ErrorMsg = ex.Message;
            }

            return exchPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static string GetExchangeVersion()
        {
            string sSubKey2007 = default;
            string sSubKey2010 = default;
            string sSubKey2013 = default;
            string exchVer = default;

            try
            {
                exchVer = "";
                sSubKey2007 = Strings.sSubKey2007;
                sSubKey2010 = Strings.sSubKey2010;
                sSubKey2013 = Strings.sSubKey2013;

                // Probes in a fixed order, 2007 then 2013 then 2010, and stops at the first match.
                // The 2007 key counts only if it has subkeys; the others count if they have any
                // value or subkey. For example, if both the 2013 and 2010 keys are populated, the
                // 2013 constant is returned.
                using (RegistryKey pathKey = Registry.LocalMachine)
                {
                    using (RegistryKey pSubKey = pathKey.OpenSubKey(sSubKey2007))
                        if (pSubKey != null)
                            if (pSubKey.SubKeyCount != 0)
                            {
                                exchVer = Strings.ver2007;
                            }

                    if (exchVer == string.Empty)
                    {
                        using (RegistryKey pSubKey = pathKey.OpenSubKey(sSubKey2013))
                            if (pSubKey != null)
                                if (pSubKey.ValueCount != 0 || pSubKey.SubKeyCount != 0)
                                {
                                    exchVer = Strings.ver2013_16_19;
                                }

                        pathKey.Close();

                        if (exchVer == string.Empty)
                        {
                            using (RegistryKey pSubKey = pathKey.OpenSubKey(sSubKey2010))
                                if (pSubKey != null)
                                    if (pSubKey.ValueCount != 0 || pSubKey.SubKeyCount != 0)
                                    {
                                        exchVer = Strings.ver2010;
                                    }
                        }
                    }

                    pathKey.Close();
                }
            }

            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
            }

            return exchVer;
        }
    }
}
