/*
 * Turns a section file name into its section name by dropping the last extension and upper-casing
 * the rest, except ASUP_INFO, which is returned lower-case. For example, "sysconfig-a.txt" gives
 * "SYSCONFIG-A" and "asup_info.xml" gives "asup_info".
 */
using System;
using System.IO;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public static class DealsWithAsupSectionFileNames
    {
        public static string GetSectionName(string filename)
        {
            string name = Path.GetFileNameWithoutExtension(filename).ToUpper();
            if (name.Equals("ASUP_INFO"))
            {
                return name.ToLower();
            }
            return name;
        }

        public static string GetSectionName(FileInfo file)
        {
            return GetSectionName(file.Name);
        }
    }
}
