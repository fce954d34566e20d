// Stand-in for SevenZipSharp (namespace SevenZip), which no reachable registry serves and which loads a Windows 7z.dll.
// It has only the members that ProvidesAsupSectionContentFromZipFile calls and hands the reading of .7z archives to SharpCompress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }

    public class ArchiveFileInfo
    {
        public string FileName { get; set; }

        public DateTime CreationTime { get; set; }
    }

    public class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private SevenZipArchive archive;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = SevenZipArchive.Open(archiveFullName);
        }

        public IList<ArchiveFileInfo> ArchiveFileData
        {
            get
            {
                return archive.Entries.Select(entry => new ArchiveFileInfo { FileName = entry.Key, CreationTime = entry.CreatedTime.GetValueOrDefault() }).ToList();
            }
        }

        public void ExtractFile(string fileName, Stream stream)
        {
            archive.Entries.First(entry => entry.Key == fileName).WriteTo(stream);
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
