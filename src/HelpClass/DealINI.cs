/*
 * Wraps the Windows profile-string API in kernel32. Values are written to an INI file whose path
 * the caller supplies, and read from the file named by ApplicationConfig._iniPath.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace HelpClass
{
    public static class DealINI
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        public static void IniWriteValue(string Section, string Key, string Value, string iniPath)
        {
            WritePrivateProfileString(Section, Key, Value, iniPath);
        }

        public static string IniReadValue(string Section, string Key)
        {
            try
            {
                // Reads at most 500 characters, so longer values come back truncated; a missing
                // section or key yields the empty default.
                StringBuilder temp = new StringBuilder(500);
                GetPrivateProfileString(Section, Key, "", temp, 500, ApplicationConfig._iniPath);
                return temp.ToString();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

     
    }
}
