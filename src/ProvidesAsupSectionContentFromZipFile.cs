/*
 * Reads AutoSupport sections from a ZIP-style bundle or a 7z archive, loading content in two
 * passes. The constructor's scan records every entry's section name but extracts only SYSCONFIG-A
 * and asup_info, so other names map to null. The first request for a null section rescans the
 * archive and extracts everything. An archive is accepted only if an entry maps to SYSCONFIG-A or
 * SYSCONFIG-A.txt, whose creation time becomes the generation date. Any failure during the scan
 * surfaces as an ArgumentException carrying ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using GaldaLor.Synergy.Asup.Fetch.Properties;
using GaldaLor.Synergy.BootStrap;
using SevenZip;

namespace GaldaLor.Synergy.Asup.Fetch
{
  /// <summary>
  /// Provides content for specific AutoSupport file sections from 
  /// a ZIP file.
  /// </summary>
  public class ProvidesAsupSectionContentFromZipFile :
    ProvidesAsupSectionContentFromFilesystem
  {
    public ProvidesAsupSectionContentFromZipFile(string filename)
    {
      ErrorMessage = Resources.DoesNotContainAsupContentMessage;
      FileName = filename;
      // The file's creation time is only a fallback; the scan replaces it with the SYSCONFIG-A
      // entry's time.
      generationDate = File.GetCreationTime(filename);
      try
      {
        ScanZipFileUpdatingCacheAndSettingErrorMessage(
          filename);
      }
      catch (Exception)
      {
        throw new ArgumentException(ErrorMessage);
      }
    }

    void ScanZipFileUpdatingCacheAndSettingErrorMessage(string filename)
    {
      contentCache = new Dictionary<string, string>();
      fileNameCache = new Dictionary<string, string>();

      // The archive type is chosen only by the file name ending in "7z"; every other name goes
      // through the ZIP reader.
      if (FileName.EndsWith("7z"))
      {
        UpdateCacheFor7Zip(
          sectionName => sectionName.Equals("SYSCONFIG-A") || sectionName.Equals("asup_info"));
      }
      else
      {
        UpdateCache(
          sectionName => sectionName.Equals("SYSCONFIG-A") || sectionName.Equals("asup_info"));
      }

      if (!doesContainValidAsupFiles)
      {
        throw new ArgumentException(ErrorMessage);
      }
    }

    Dictionary<string, string> contentCache;

    Dictionary<string, string> fileNameCache;

    DateTime generationDate;

    bool doesContainValidAsupFiles;

    protected override IEnumerable<string> GetAvailableSectionNames()
    {
      return contentCache.Keys;
    }

    protected override string GetSectionContentByName(string name)
    {
      var cachedContent = contentCache[name];

      // Null marks a section whose name was seen but not yet extracted. The full rescan fills
      // every such entry at once, so only the first miss reopens the archive.
      if (cachedContent == null)
      {
        if (FileName.EndsWith("7z"))
        {
          UpdateCacheFor7Zip(sectionName => true);
        }
        else
        {
          UpdateCache(sectionName => true);
        }
      }

      return contentCache[name];
    }

    void UpdateCache(Func<string, bool> filter)
    {
      using (var zip = ZipFile.Read(FileName))
      {
        foreach (var entry in zip)
        {
          var sectionName = DealsWithAsupSectionFileNames.GetSectionName(entry.FileName);
          if (sectionName.Equals("SYSCONFIG-A") || sectionName.Equals("SYSCONFIG-A.txt"))
          {
            doesContainValidAsupFiles = true;
            generationDate = entry.CreationTime;
          }
          // When two entries map to the same section name, the later entry wins in both caches.
          fileNameCache[sectionName] = entry.FileName;
          if (filter(sectionName))
          {
            contentCache[sectionName] = ZipFileHelper.ExtractToString(entry);
          }
          else if (!contentCache.ContainsKey(sectionName))
          {
            // Content that was already extracted is not reset to null, so a rescan keeps text it
            // holds.
            contentCache[sectionName] = null;
          }
        }
      }
    }

    void UpdateCacheFor7Zip(Func<string, bool> filter)
    {
      // Loads the native 7z.dll from a "64-bit" or "32-bit" folder under the application
      // directory, matching the operating system's bitness.
      var libraryFolder = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
      SevenZipBase.SetLibraryPath(Path.Combine(AssemblyUtil.Instance.GetApplicationDirectory(), libraryFolder, "7z.dll"));
      using (var zip = new SevenZipExtractor(FileName))
      {
        foreach (var info in zip.ArchiveFileData)
        {
          var sectionName = DealsWithAsupSectionFileNames.GetSectionName(info.FileName);
          if (sectionName.Equals("SYSCONFIG-A") || sectionName.Equals("SYSCONFIG-A.txt"))
          {
            doesContainValidAsupFiles = true;
            generationDate = info.CreationTime;
          }
          fileNameCache[sectionName] = info.FileName;
          if (filter(sectionName))
          {
            // Each entry is extracted into memory, and its bytes are decoded as UTF-8 with no
            // encoding detection.
            var ms = new MemoryStream();
            zip.ExtractFile(info.FileName, ms);
            contentCache[sectionName] = System.Text.Encoding.UTF8.GetString(ms.ToArray());
          }
          else if (!contentCache.ContainsKey(sectionName))
          {
            contentCache[sectionName] = null;
          }
        }
      }
    }

    protected override string GetDistinctUserFriendlyIdentifier()
    {
      return FileName;
    }

    protected override string GetShortUserFriendlyIdentifier()
    {
      return Path.GetFileName(FileName);
    }

    protected override DateTime GetGenerationDate()
    {
      return generationDate;
    }

    protected override string GetDisplayableComment()
    {
      return "Fetched from bundle file";
    }

    protected override string GetProviderNoun()
    {
      return "bundle file";
    }

    public static string OpenFileDialogFilter
    {
      get { return "Asup Bundle File (*.bundle; *.zip; *.7z)|*.bundle;*.zip;*.7z"; }
    }
  }

  public static class ZipFileHelper
  {
    /// <summary>
    /// StreamReader detects a byte order mark and otherwise reads UTF-8. Both streams are disposed
    /// before the text is returned.
    /// </summary>
    public static string ExtractToString(this ZipEntry entry)
    {
      using (var crcStream = entry.OpenReader())
      using (var reader = new StreamReader(crcStream))
      {
        return reader.ReadToEnd();
      }
    }
  }
}
