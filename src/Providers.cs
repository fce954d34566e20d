using System.Linq;
using System.Net.Cache;

namespace GaldaLor.Synergy.Asup.Fetch
{
  /// <summary>
  ///   Used to specify which attempts to download an IDownloadStrings 
  ///   implementor should skip.
  /// </summary>
  public enum SectionSkipOptions
  {
    SkipNothing,
    SkipCompressedOnly,
    SkipUsualSuspects,
    LoadSpecifiedSections,
    LoadOnlySpecifiedSections
  }

  /// <summary>
  ///   Downloads resources from a web URL.
  /// </summary>
  public interface IDownloadStrings
  {
    RequestCachePolicy CachePolicy { get; set; }

    /// <summary>
    /// Returns the resource at address as a string; CachePolicy decides whether a cached copy may
    /// be used instead.
    /// </summary>
    string DownloadString(string address);
  }
}
