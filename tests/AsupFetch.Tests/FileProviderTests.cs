/*
 * Tests the file-based ASUP section providers: a single text file split at "===== NAME ====="
 * header lines, a folder of section files, a zip or 7z bundle, and the chooser that picks one of
 * them by dialog filter index. The tests also cover the errors each one reports and the metadata a
 * provider builds about itself. Each test writes its inputs into a new folder from
 * Loopback.TempFolder, so no two tests share files.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public class FileProviderTests
    {
        /// <summary>
        /// Overwrites any file already at that name and returns the full path, so callers can hand
        /// it straight to a provider.
        /// </summary>
        private static string WriteFile(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The delete comes first because ZipArchiveMode.Create cannot open a path that already
        /// exists, and BundleReadsSysconfigAOnOpeningAndOtherSectionsWhenAsked writes the same path
        /// twice. The entries end in ".txt", but the providers' keys drop that extension
        /// ("SYSCONFIG-A.txt" is read as "SYSCONFIG-A").
        /// </summary>
        private static void WriteZip(string path, string sysconfig, string df)
        {
            File.Delete(path);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("SYSCONFIG-A.txt").Open()))
                {
                    writer.Write(sysconfig);
                }
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("DF.txt").Open()))
                {
                    writer.Write(df);
                }
            }
        }

        [Fact]
        public void SingleTextFileSplitsSectionsAtHeaderLines()
        {
            // The header "VOL STATUS" comes back as the key "VOL-STATUS", so spaces in a header
            // name become hyphens. The file uses "\n", yet the section content ends in
            // Environment.NewLine, so the provider rebuilds each line rather than copying the raw
            // text.
            string path = WriteFile(Loopback.TempFolder(), "asup.txt", "===== SYSCONFIG-A =====\nSystem ID: 0151234567 (filer1)\n===== VOL STATUS =====\nvol0 online\n");

            ProvidesAsupSectionContentFromSingleTextFile provider = new ProvidesAsupSectionContentFromSingleTextFile(path);

            Assert.Equal(new[] { "SYSCONFIG-A", "VOL-STATUS" }, provider.Keys.ToArray());
            Assert.Equal("vol0 online" + Environment.NewLine, provider["VOL-STATUS"]);
            // Holding the file open for writing with FileShare.ReadWrite shows that the provider
            // still reads a file that another process has open, for example an ASUP file that is
            // still being written.
            using (FileStream heldOpen = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                Assert.Equal(provider.Keys, new ProvidesAsupSectionContentFromSingleTextFile(path).Keys);
            }
        }

        [Fact]
        public void SingleTextFileRejectsMissingFilesAndFilesWithoutHeaders()
        {
            string folder = Loopback.TempFolder();
            string path = WriteFile(folder, "notes.txt", "no sections here\n");

            // A file with no header lines and a path that does not exist are both rejected with
            // ArgumentException, and their messages tell them apart.
            Assert.Equal("File has no ASUP content.", Assert.Throws<ArgumentException>(() => new ProvidesAsupSectionContentFromSingleTextFile(path)).Message);
            Assert.Equal("File does not exist.", Assert.Throws<ArgumentException>(() => new ProvidesAsupSectionContentFromSingleTextFile(Path.Combine(folder, "none.txt"))).Message);
        }

        [Fact]
        public void FolderProvidesSectionFilesByNameAndNeedsSysconfigA()
        {
            string folder = Loopback.TempFolder();
            WriteFile(folder, "DF.txt", "df output");
            WriteFile(folder, "asup_info.xml", "<asup_info/>");
            WriteFile(folder, "notes.log", "left out");
            // A folder is rejected without a SYSCONFIG-A file even though it holds other section
            // files.
            Assert.Equal("Missing file SYSCONFIG-A in folder.", Assert.Throws<ArgumentException>(() => new ProvidesAsupSectionContentFromDirectory(folder)).Message);

            WriteFile(folder, "SYSCONFIG-A", "sysconfig output");
            ProvidesAsupSectionContentFromDirectory provider = new ProvidesAsupSectionContentFromDirectory(folder);

            // Keys are the file names without their extensions (DF.txt gives DF, asup_info.xml
            // gives asup_info), and notes.log is left out. The ordinal sort puts the lowercase
            // "asup_info" last, after the uppercase names.
            Assert.Equal(new[] { "DF", "SYSCONFIG-A", "asup_info" }, provider.Keys.OrderBy(key => key, StringComparer.Ordinal).ToArray());
            Assert.Equal("df output", provider["DF"]);
        }

        [Fact]
        public void BundleReadsSysconfigAOnOpeningAndOtherSectionsWhenAsked()
        {
            string path = Path.Combine(Loopback.TempFolder(), "filer1.bundle");
            WriteZip(path, "first sysconfig", "first df");

            ProvidesAsupSectionContentFromZipFile provider = new ProvidesAsupSectionContentFromZipFile(path);
            // The bundle is rewritten after the provider opens it. SYSCONFIG-A still gives the
            // first content while DF gives the second, so SYSCONFIG-A is read when the provider is
            // built and the other sections are read from the file each time they are asked for.
            WriteZip(path, "second sysconfig", "second df");

            Assert.Equal("first sysconfig", provider["SYSCONFIG-A"]);
            Assert.Equal("second df", provider["DF"]);
        }

        [Fact]
        public void SevenZipBundleProvidesItsSections()
        {
            // Reads data/bundle.7z relative to the test's working folder, through the SevenZip
            // namespace types.
            ProvidesAsupSectionContentFromZipFile provider = new ProvidesAsupSectionContentFromZipFile(Path.Combine("data", "bundle.7z"));

            Assert.Equal(new[] { "DF", "SYSCONFIG-A" }, provider.Keys.OrderBy(key => key).ToArray());
            Assert.StartsWith("GaldaLor Release 8.1.2 7-Mode:", provider["SYSCONFIG-A"]);
            Assert.Contains("/vol/vol0/", provider["DF"]);
        }

        [Fact]
        public void BundleWithoutSysconfigAIsRejected()
        {
            string path = Path.Combine(Loopback.TempFolder(), "other.zip");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The only entry is DF.txt, which has no content, so there is no SYSCONFIG-A. The
                // message for this case differs from the one the text-file provider gives for a
                // file without headers.
                zip.CreateEntry("DF.txt");
            }

            Assert.Equal("File does not contain ASUP content.", Assert.Throws<ArgumentException>(() => new ProvidesAsupSectionContentFromZipFile(path)).Message);
        }

        [Fact]
        public void ChooserPicksProviderByFilterIndex()
        {
            string folder = Loopback.TempFolder();
            string bundle = Path.Combine(folder, "filer1.zip");
            WriteZip(bundle, "sysconfig", "df");
            string text = WriteFile(folder, "asup.txt", "===== DF =====\ndf\n");
            string sysconfig = WriteFile(folder, "SYSCONFIG-A", "sysconfig");

            // Filter index 1 gives the bundle provider and index 2 the single-text-file provider.
            // Index 3 gives a directory provider for the folder that holds the chosen file, not
            // for the file itself.
            Assert.IsType<ProvidesAsupSectionContentFromZipFile>(new ChoosesFileBasedAsupSectionProvider(bundle, 1).ChosenProvider);
            Assert.IsType<ProvidesAsupSectionContentFromSingleTextFile>(new ChoosesFileBasedAsupSectionProvider(text, 2).ChosenProvider);
            ProvidesAsupSectionContentFromDirectory directory = Assert.IsType<ProvidesAsupSectionContentFromDirectory>(new ChoosesFileBasedAsupSectionProvider(sysconfig, 3).ChosenProvider);
            Assert.Equal(folder, directory.FolderPath);
        }

        [Fact]
        public void ChooserReportsEmptyPathsReadOnlyFilesAndFilesWithoutAsupContent()
        {
            string folder = Loopback.TempFolder();
            string notes = WriteFile(folder, "notes.txt", "no sections here\n");
            string readOnly = WriteFile(folder, "read-only.txt", "===== DF =====\n");
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);

            // An empty path and a read-only file are reported through ErrorMessage, with a null
            // ChosenProvider, instead of throwing. A readable file without ASUP content still
            // throws ArgumentException from the chooser's constructor.
            ChoosesFileBasedAsupSectionProvider empty = new ChoosesFileBasedAsupSectionProvider("", 2);
            ChoosesFileBasedAsupSectionProvider locked = new ChoosesFileBasedAsupSectionProvider(readOnly, 2);

            Assert.Equal("File does not exist.", empty.ErrorMessage);
            Assert.Null(empty.ChosenProvider);
            Assert.Equal("Can't open a Read-Only file", locked.ErrorMessage);
            Assert.Null(locked.ChosenProvider);
            Assert.Throws<ArgumentException>(() => new ChoosesFileBasedAsupSectionProvider(notes, 2));
        }

        [Fact]
        public void ProviderDescribesItselfInItsMetaData()
        {
            string path = WriteFile(Loopback.TempFolder(), "asup.txt", "===== DF =====\ndf\n");

            // GenerationDate is the file's creation time, Identifier is the full path and
            // ShortIdentifier is only the file name.
            AsupMetaData metaData = new ProvidesAsupSectionContentFromSingleTextFile(path).AsupMetaData;

            Assert.Equal("Fetched from local file.", metaData.Comment);
            Assert.Equal(File.GetCreationTime(path), metaData.GenerationDate);
            Assert.Equal(path, metaData.Identifier);
            Assert.Equal("asup.txt", metaData.ShortIdentifier);
            Assert.Equal("file", metaData.SourceNoun);
        }
    }
}
