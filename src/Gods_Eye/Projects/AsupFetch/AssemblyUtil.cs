/*
 * Exposes one shared instance whose method reports the directory the running application was
 * loaded from, via AppContext.BaseDirectory.
 */
using System;

namespace GaldaLor.Synergy.BootStrap
{
    public class AssemblyUtil
    {
        private static readonly AssemblyUtil instance = new AssemblyUtil();

        public static AssemblyUtil Instance
        {
            get
            {
                return instance;
            }
        }

        public string GetApplicationDirectory()
        {
            return AppContext.BaseDirectory;
        }
    }
}
