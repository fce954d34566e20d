using System;
using System.IO;
using System.Net;
using StandIns;
using Xunit;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public class StorageSystemTests
    {
        /// <summary>
        /// Console.Out and Console.Error are process-wide, so the finally block restores them even
        /// when Main throws. Without it, later tests would write into these StringWriters.
        /// </summary>
        private static int RunMain(StringWriter output, StringWriter error, params string[] args)
        {
            TextWriter oldOutput = Console.Out;
            TextWriter oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(oldOutput);
                Console.SetError(oldError);
            }
        }

        /// <summary>
        /// The host name carries the port, and the credentials match those given to
        /// StorageSystem.Start in these tests.
        /// </summary>
        private static StorageSystemAccessDetails Details(int port)
        {
            return new StorageSystemAccessDetails { HostName = "localhost:" + port, UserName = "root", Password = "secret" };
        }

        [Fact]
        public void AsupFetchPrintsEverySectionOfTheStorageSystem()
        {
            int port = Loopback.FreePort();
            using (HttpListener storageSystem = StorageSystem.Start(port, "root", "secret", "sample"))
            {
                StringWriter output = new StringWriter();

                Assert.Equal(0, RunMain(output, new StringWriter(), "localhost:" + port, "root", "secret"));
                Assert.Contains("===== DF =====\n" + File.ReadAllText(Path.Combine("sample", "df.txt")) + "\n", output.ToString());
                Assert.Contains("===== CIFS-SHARES =====\n" + File.ReadAllText(Path.Combine("sample", "cifs shares.txt")) + "\n", output.ToString());
                Assert.Contains("===== CIFS-DOMAININFO =====\n", output.ToString());
            }
        }

        [Fact]
        public void AsupFetchReportsMissingArgumentsAndWrongPasswords()
        {
            int port = Loopback.FreePort();
            using (HttpListener storageSystem = StorageSystem.Start(port, "root", "secret", "sample"))
            {
                StringWriter usage = new StringWriter();
                StringWriter error = new StringWriter();

                Assert.Equal(1, RunMain(usage, new StringWriter(), "localhost:" + port, "root"));
                Assert.Equal(1, RunMain(new StringWriter(), error, "localhost:" + port, "root", "wrong"));
                Assert.StartsWith("Usage: AsupFetch [-t HTTP|HTTPS] hostname username password", usage.ToString());
                Assert.StartsWith("Authorization failed", error.ToString());
            }
        }

        [Fact]
        public void CommandRunnerMapsFailuresToStatuses()
        {
            string folder = Loopback.TempFolder();
            File.WriteAllText(Path.Combine(folder, "df.txt"), "Permission denied, user lacks capability cli-df.");
            int storagePort = Loopback.FreePort();
            int webPort = Loopback.FreePort();
            int galdaLorPort = Loopback.FreePort();
            // No server is started on closedPort, so connecting to it fails.
            int closedPort = Loopback.FreePort();
            RunsCommandsAgainstStorageSystems runner = new RunsCommandsAgainstStorageSystems();

            using (HttpListener storageSystem = StorageSystem.Start(storagePort, "root", "secret", folder))
            using (HttpListener web = Loopback.Serve(webPort, 404, null, "Not Found"))
            using (HttpListener galdaLor = Loopback.Serve(galdaLorPort, 404, "GaldaLor/1.0", "Not Found"))
            {
                Assert.Equal(CommandRunnerExceptionStatus.UserRoleLacksRequiredCapability, Assert.Throws<CommandRunnerException>(() => runner.RunCommand(Details(storagePort), "df")).Status);
                // Both servers answer 404, and only the Server header differs: without one the
                // host counts as NotAStorageSystem, while "GaldaLor/1.0" gives
                // ApiNotAvailableOnThisTransport.
                Assert.Equal(CommandRunnerExceptionStatus.NotAStorageSystem, Assert.Throws<CommandRunnerException>(() => runner.RunCommand(Details(webPort), "df")).Status);
                Assert.Equal(CommandRunnerExceptionStatus.ApiNotAvailableOnThisTransport, Assert.Throws<CommandRunnerException>(() => runner.RunCommand(Details(galdaLorPort), "df")).Status);
                Assert.Equal(CommandRunnerExceptionStatus.ConnectFailure, Assert.Throws<CommandRunnerException>(() => runner.RunCommand(Details(closedPort), "df")).Status);
            }
        }

        [Fact]
        public void ClusterModeRunsCommandsThroughTheNode()
        {
            string folder = Loopback.TempFolder();
            File.WriteAllText(Path.Combine(folder, "system node run -node node1 df.txt"), "node1 df output");
            int port = Loopback.FreePort();
            StorageSystemAccessDetails details = Details(port);
            details.NodeName = "node1";

            using (HttpListener storageSystem = StorageSystem.Start(port, "root", "secret", folder))
            {
                Assert.Equal("node1 df output", new ProvidesAsupSectionContentFromStorageSystem(details)["DF"]);
            }
        }
    }
}
