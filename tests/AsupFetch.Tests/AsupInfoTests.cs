/*
 * Checks how BuildsSyntheticAsupInfoSection turns sysconfig text into AsupInfo, which the expected
 * strings show as one "key:value" line per value, each ending in "\n" and listed in sorted key
 * order. Both tests share the release line and the trailing lines and differ only in the System ID
 * line, so they show that a partner ID adds the p0_ entries and that they are absent otherwise.
 */
using Xunit;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public class AsupInfoTests
    {
        private const string Release = "GaldaLor Release 8.1.2 7-Mode: Tue Oct 30 19:56:51 PDT 2012\n";

        private const string Rest = "System Serial Number: 700000123456 (filer1)\nSystem Rev: B1\n\tslot 0: System Board 2.3 GHz (System Board XVI B1)\n\t\tModel Name:         FAS3240\n";

        [Fact]
        public void AsupInfoListsSysconfigValuesSortedWithPartner()
        {
            BuildsSyntheticAsupInfoSection builder = new BuildsSyntheticAsupInfoSection(Release + "System ID: 0151234567 (filer1); partner ID: 0151234568 (filer2)\n" + Rest);

            // Worked mapping: the release line gives sys_version 8.1.2 and sys_version_type
            // 7-Mode, "System ID: 0151234567 (filer1)" gives system_id and hostname, and the
            // partner part "0151234568 (filer2)" gives p0_system_id and p0_hostname.
            Assert.Equal("hostname:filer1\np0_hostname:filer2\np0_system_id:0151234568\nsys_model:FAS3240\nsys_serialno:700000123456\nsys_version:8.1.2\nsys_version_type:7-Mode\nsystem_id:0151234567\n", builder.AsupInfo);
        }

        [Fact]
        public void AsupInfoListsSysconfigValuesSortedWithoutPartner()
        {
            BuildsSyntheticAsupInfoSection builder = new BuildsSyntheticAsupInfoSection(Release + "System ID: 0151234567 (filer1)\n" + Rest);

            Assert.Equal("hostname:filer1\nsys_model:FAS3240\nsys_serialno:700000123456\nsys_version:8.1.2\nsys_version_type:7-Mode\nsystem_id:0151234567\n", builder.AsupInfo);
        }
    }
}
