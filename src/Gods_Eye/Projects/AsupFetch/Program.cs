/*
 * Command-line entry point that fetches the wanted sections from one storage system and prints
 * each one as it loads. It takes an optional "-t TRANSPORT" pair followed by host name, user name
 * and password. It returns 0 on success and 1 for bad usage or a CommandRunnerException.
 */
using System;
using System.Linq;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class Program
    {
        public static int Main(string[] args)
        {
            StorageSystemAccessDetails details = new StorageSystemAccessDetails();
            // Example: "-t https filer1 admin pw" sets Transport to "HTTPS" and leaves [filer1,
            // admin, pw]. "-t HTTPS" alone has only two arguments, so it falls through to the
            // usage message.
            if (args.Length > 2 && args[0].Equals("-t"))
            {
                details.Transport = args[1].ToUpper();
                args = args.Skip(2).ToArray();
            }

            if (args.Length < 3)
            {
                Console.WriteLine("Usage: AsupFetch [-t HTTP|HTTPS] hostname username password");
                return 1;
            }

            details.HostName = args[0];
            details.UserName = args[1];
            details.Password = args[2];

            LoadsAsupSectionsViaProvidersAndReportsProgress loader = new LoadsAsupSectionsViaProvidersAndReportsProgress();
            // Each section is printed as a "===== NAME =====" header followed by its content.
            loader.ProgressReported += (sender, e) => Console.Write("===== {0} =====\n{1}\n", e.RecentlyLoadedSection.Section, e.RecentlyLoadedSection.Content);

            try
            {
                ProvidesAsupSectionContentFromStorageSystem provider = new ProvidesAsupSectionContentFromStorageSystem(details);
                loader.AddConfiguredProvider(provider);
                // Null options mean the default SkipUsualSuspects filtering. Exceptions other than
                // CommandRunnerException are not caught here.
                loader.Load(null);
            }
            catch (CommandRunnerException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
