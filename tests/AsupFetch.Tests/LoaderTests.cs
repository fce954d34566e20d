/*
 * Tests which sections LoadsAsupSectionsViaProvidersAndReportsProgress loads from one configured
 * text-file provider for each SectionSkipOptions value, and what it does when the options are
 * null. The tests also check the progress events it raises per loaded section and how a cancel
 * callback stops it partway.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// Four sections in this order. From the expected results, SkipCompressedOnly drops only
        /// EMS.gz, and SkipUsualSuspects drops both MESSAGES and EMS.gz.
        /// </summary>
        private static LoadsAsupSectionsViaProvidersAndReportsProgress LoaderOfFourSections()
        {
            string path = Path.Combine(Loopback.TempFolder(), "asup.txt");
            File.WriteAllText(path, "===== SYSCONFIG-A =====\nsysconfig\n===== DF =====\ndf\n===== MESSAGES =====\nmessages\n===== EMS.gz =====\nems\n");
            LoadsAsupSectionsViaProvidersAndReportsProgress loader = new LoadsAsupSectionsViaProvidersAndReportsProgress();
            loader.AddConfiguredProvider(new ProvidesAsupSectionContentFromSingleTextFile(path));
            return loader;
        }

        /// <summary>
        /// Results keep the file's section order. For example, LoadSpecifiedSections with "EMS.gz"
        /// adds EMS.gz back onto the SkipUsualSuspects set of SYSCONFIG-A and DF, while
        /// LoadOnlySpecifiedSections with "DF" loads DF alone. An empty specified string splits
        /// into one empty name, which matches no section.
        /// </summary>
        [Theory]
        [InlineData(SectionSkipOptions.SkipNothing, "", "SYSCONFIG-A DF MESSAGES EMS.gz")]
        [InlineData(SectionSkipOptions.SkipCompressedOnly, "", "SYSCONFIG-A DF MESSAGES")]
        [InlineData(SectionSkipOptions.SkipUsualSuspects, "", "SYSCONFIG-A DF")]
        [InlineData(SectionSkipOptions.LoadSpecifiedSections, "EMS.gz", "SYSCONFIG-A DF EMS.gz")]
        [InlineData(SectionSkipOptions.LoadOnlySpecifiedSections, "DF", "DF")]
        public void SkipOptionsChooseTheSectionsToLoad(SectionSkipOptions skipOptions, string specified, string expected)
        {
            AsupSectionFilterOptions options = new AsupSectionFilterOptions { SkipOptions = skipOptions, SpecifiedSections = specified.Split(' ') };

            IEnumerable<LoadsAsupSectionsViaProvidersAndReportsProgress.FetchedAsupSectionDetail> loaded = LoaderOfFourSections().Load(options);

            Assert.Equal(expected, string.Join(" ", loaded.Select(detail => detail.Section)));
        }

        [Fact]
        public void LoadWithoutOptionsSkipsUsualSuspectsAndReportsProgress()
        {
            LoadsAsupSectionsViaProvidersAndReportsProgress loader = LoaderOfFourSections();
            List<string> reports = new List<string>();
            loader.ProgressReported += (sender, e) => reports.Add(e.NumberOfSectionsLoaded + "/" + e.ExpectedNumberOfSections + " " + e.RecentlyLoadedSection.Content.Trim());

            // Null options load the same two sections as SkipUsualSuspects.
            // ExpectedNumberOfSections counts only the selected sections (2, not 4), so the
            // reports read 1/2 and then 2/2.
            loader.Load(null);

            Assert.Equal(new[] { "1/2 sysconfig", "2/2 df" }, reports);
        }

        [Fact]
        public void CancelStopsTheLoad()
        {
            LoadsAsupSectionsViaProvidersAndReportsProgress loader = LoaderOfFourSections();
            int reports = 0;
            loader.ProgressReported += (sender, e) => reports++;
            // The callback asks to cancel once the first report has arrived, so only one section
            // is loaded. ToList forces the whole enumeration.
            loader.TellsMeWhetherToCancel = () => reports == 1;

            List<LoadsAsupSectionsViaProvidersAndReportsProgress.FetchedAsupSectionDetail> loaded = loader.Load(null).ToList();

            Assert.Equal(1, reports);
            // The second selected section is still in the result after the cancel, but it has no
            // content.
            Assert.Null(loaded[1].Content);
        }
    }
}
