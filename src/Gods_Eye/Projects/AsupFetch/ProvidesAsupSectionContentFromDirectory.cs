/*
 * Serves sections from a folder of loose files, one file per section. The constructor scans the
 * folder once and maps section names to file paths for files with no extension or with a .txt/.xml
 * extension. It rejects a folder that has no SYSCONFIG-A entry. Content is read from disk only
 * when a section is asked for, and the creation time of the SYSCONFIG-A file serves as the
 * generation date.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaldaLor.Synergy.Asup.Fetch.Properties;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class ProvidesAsupSectionContentFromDirectory : ProvidesAsupSectionContentFromFilesystem
    {
        /// <summary>
        /// Section name to full file path. Built once in the constructor and not refreshed
        /// afterwards.
        /// </summary>
        private Dictionary<string, string> sectionPathMap;

        public ProvidesAsupSectionContentFromDirectory(string folderPath)
        {
            FolderPath = folderPath;
            BuildSectionPathMap();
            // This check runs after the map is built. ChoosesFileBasedAsupSectionProvider replaces
            // the resulting ArgumentException with one carrying its own message.
            if (!sectionPathMap.ContainsKey("SYSCONFIG-A"))
            {
                throw new System.ArgumentException(Resources.SysConfigAFileMissingMessage);
            }
        }

        public string FolderPath { get; private set; }

        protected override string GetProviderNoun()
        {
            return Resources.FilesProviderNoun;
        }

        protected override IEnumerable<string> GetAvailableSectionNames()
        {
            return sectionPathMap.Keys.AsEnumerable();
        }

        protected override string GetSectionContentByName(string name)
        {
            if (sectionPathMap.ContainsKey(name))
            {
                using (FileStream fileStream = new FileStream(sectionPathMap[name], FileMode.Open, FileAccess.Read))
                using (StreamReader fileReader = new StreamReader(fileStream))
                {
                    return fileReader.ReadToEnd();
                }
            }
            // An unknown name gives null, which the base class then caches.
            return null;
        }

        private void BuildSectionPathMap()
        {
            // Makes repeated calls no-ops, so the map reflects the folder as it was at
            // construction.
            if (sectionPathMap != null)
            {
                return;
            }

            sectionPathMap = new Dictionary<string, string>();

            // The check is case-sensitive, so ".Txt" or ".Xml" files are skipped. "SYSCONFIG-A"
            // and "SYSCONFIG-A.txt" both map to SYSCONFIG-A, and whichever GetFiles returns later
            // overwrites the earlier path.
            var suffixes = new List<string> { ".txt", ".TXT", ".xml", ".XML" };

            DirectoryInfo folder = new DirectoryInfo(this.FolderPath);
            FileInfo[] files = folder.GetFiles();

            foreach (FileInfo file in files)
            {
                if (string.IsNullOrEmpty(file.Extension) || suffixes.Contains(file.Extension))
                {
                    string name = DealsWithAsupSectionFileNames.GetSectionName(file);
                    sectionPathMap[name] = file.FullName;
                }
            }
        }

        protected override string GetDistinctUserFriendlyIdentifier()
        {
            return this.FolderPath;
        }

        protected override string GetShortUserFriendlyIdentifier()
        {
            // Returns the parent of the folder path. For example, "C:\cases\asup" gives
            // "C:\cases".
            return Path.GetDirectoryName(this.FolderPath);
        }

        protected override System.DateTime GetGenerationDate()
        {
            // The constructor ensures this key exists, so the lookup does not fail for a missing
            // section.
            return File.GetCreationTime(sectionPathMap["SYSCONFIG-A"]);
        }

        protected override string GetDisplayableComment()
        {
            return Resources.FetchedFromLocalFilesComment;
        }

        public static string OpenFileDialogFilter
        {
            get
            {
                // Lets the user pick SYSCONFIG-A with or without an extension. The constructor of
                // ChoosesFileBasedAsupSectionProvider then uses the folder that contains it.
                return "SYSCONFIG-A and other section files|SYSCONFIG-A;SYSCONFIG-A.*";
            }
        }
    }
}
