/*
 * Tests that ProvidesAsupSectionContentFromRepository reads sections from the JSON that a local
 * HTTP server returns in place of the repository.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public void RepositoryMapsSectionsUnderTheUrlsLastSegment()
        {
            int port = Loopback.FreePort();
            using (HttpListener server = Loopback.Serve(port, 200, null, "{\"2012103019\": {\"SYSCONFIG-A\": \"sysconfig output\", \"DF\": \"df output\"}}"))
            {
                // The URL's last segment, "2012103019", selects the JSON object under that same
                // key. The keys come back in the JSON's order, not sorted.
                ProvidesAsupSectionContentFromRepository provider = new ProvidesAsupSectionContentFromRepository("http://localhost:" + port + "/asups/2012103019", "weekly", new DateTime(2012, 10, 30));

                Assert.Equal(new[] { "SYSCONFIG-A", "DF" }, provider.Keys.ToArray());
                // Reading Keys a second time gives the same list.
                Assert.Equal(new[] { "SYSCONFIG-A", "DF" }, provider.Keys.ToArray());
                Assert.Equal("df output", provider["DF"]);
            }
        }
    }
}
