/*
 * Splits one AutoSupport text file into named sections while it is constructed, and keeps every
 * section's text in memory so later lookups never reopen the file. The constructor reads the file
 * line by line through HandleOneLine, which either starts a new section at a header line or
 * appends the line to the current section. EndCurrentSection stores a finished section, and a last
 * call after the loop saves the final one. A missing file, or one with no header lines, is
 * rejected with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GaldaLor.Synergy.Asup.Fetch
{
  /// <summary>
  ///   Provides content for specific AutoSupport file sections from 
  ///   a single autosupport text file.
  /// </summary>
  public class ProvidesAsupSectionContentFromSingleTextFile :
    ProvidesAsupSectionContentFromFilesystem
  {
    public ProvidesAsupSectionContentFromSingleTextFile(string filename)
    {
      if (!File.Exists(filename))
      {
        throw new ArgumentException(Properties.Resources.FileDoesNotExistMessage);
      }

      FileName = filename;

      cache = new Dictionary<string, string>();

      currentSectionName = null;
      currentSectionContent = new StringBuilder();

      // FileShare.ReadWrite lets the file be read while another process still has it open for
      // writing.
      using (var stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (var streamReader = new StreamReader(stream))
      {
        while (!streamReader.EndOfStream)
        {
          var line = streamReader.ReadLine();
          HandleOneLine(line);
        }

        // Without this call, the text after the last header would never reach the cache.
        EndCurrentSection();
      }

      if (cache.Count < 1)
      {
        throw new ArgumentException(
          Properties.Resources.FileHasNoAsupContentMessage);
      }
    }

    /// <summary>
    /// For example, "===== SYSCONFIG A =====" captures "SYSCONFIG A", which HandleOneLine turns
    /// into the key "SYSCONFIG-A".
    /// </summary>
    static readonly Regex header =
      new Regex(@"=====\s+(.*)\s+=====");

    public void HandleOneLine(string line)
    {
      var headerMatch = header.Match(line);
      if (headerMatch.Success)
      {
        EndCurrentSection();
        currentSectionName = headerMatch.Groups[1].Value;
        currentSectionName = currentSectionName.Replace(" ", "-");
      }
      else
      {
        currentSectionContent.AppendLine(line);
      }
    }

    public void EndCurrentSection()
    {
      // Lines before the first header have no section name, so they are dropped here; a repeated
      // header overwrites the earlier section of the same name.
      if (currentSectionName != null)
      {
        cache[currentSectionName] = currentSectionContent.ToString();
      }

      currentSectionContent.Clear();
    }

    Dictionary<string, string> cache;

    StringBuilder currentSectionContent;

    string currentSectionName;

    protected override IEnumerable<string> GetAvailableSectionNames()
    {
      return cache.Keys;
    }

    protected override string GetSectionContentByName(string name)
    {
      return cache[name];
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
      return File.GetCreationTime(FileName);
    }

    protected override string GetDisplayableComment()
    {
      return Properties.Resources.FetchedFromLocalFileComment;
    }

    protected override string GetProviderNoun()
    {
      return Properties.Resources.FileProviderNoun;
    }

    public static string OpenFileDialogFilter
    {
      get { return "Single AutoSupport File (*.txt)|*.txt"; }
    }
  }
}
