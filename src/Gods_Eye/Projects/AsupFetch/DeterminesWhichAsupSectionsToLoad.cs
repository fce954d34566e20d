/*
 * Narrows a map of section name to wanted flag, in place, according to AsupSectionFilterOptions.
 * Null options are replaced by a default instance, which uses SkipUsualSuspects. Each decision is
 * ANDed with the existing flag, so a false entry stays false in every mode and revision can only
 * turn true into false. Callers then remove the false entries themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public static class DeterminesWhichAsupSectionsToLoad
    {
        public static void ReviseSectionWantageBySectionLoadOptions(AsupSectionFilterOptions options, Dictionary<string, bool> section_wantage)
        {
            if (options != null)
            {
                ReviseSectionWantageByKnownSectionLoadOptions(options, section_wantage);
            }
            else
            {
                ReviseSectionWantageByKnownSectionLoadOptions(new AsupSectionFilterOptions(), section_wantage);
            }
        }

        private static void ReviseSectionWantageByKnownSectionLoadOptions(AsupSectionFilterOptions options, Dictionary<string, bool> section_wantage)
        {
            if (options == null)
            {
                throw new ArgumentNullException("section_wantage");
            }
            // SkipNothing leaves every entry exactly as it was.
            if (options.SkipOptions != SectionSkipOptions.SkipNothing)
            {
                // Turns the named sections into a dictionary for fast lookup. ToDictionary throws
                // ArgumentException if the same name is listed twice.
                Dictionary<string, bool> specified_sections = (options.SpecifiedSections ?? Enumerable.Empty<string>()).ToDictionary(s => s, s => true);
                // Copying the keys lets the loop write back into section_wantage without
                // enumerating the dictionary it is changing.
                List<string> section_keys = new List<string>(section_wantage.Keys);
                foreach (string section in section_keys)
                {
                    // Marks names ending in ".gz" and five named sections as bulky. Example:
                    // "MESSAGES" is dropped under SkipUsualSuspects, kept under
                    // SkipCompressedOnly, and kept under LoadSpecifiedSections only if it is
                    // listed. "SYSCONFIG-A" is dropped only under LoadOnlySpecifiedSections when
                    // it is not listed.
                    var match_compressed = section.EndsWith(".gz") || section.Equals("MESSAGES") || section.Equals("FC-LINK-STATS") || section.Equals("FC-STATS")
                        || section.Equals("LEAK-DATA") || section.Equals("SNAP-STATUS");
                    var is_compressed = section.EndsWith(".gz");
                    var want_section = section_wantage[section];
                    // Every ".gz" name is already in match_compressed, so this is simply the
                    // negation of match_compressed.
                    var usual_suspects = !match_compressed && !is_compressed;
                    var final_decision = want_section;
                    switch (options.SkipOptions)
                    {
                        case SectionSkipOptions.SkipUsualSuspects:
                            final_decision = want_section && usual_suspects;
                            break;
                        case SectionSkipOptions.SkipCompressedOnly:
                            final_decision = want_section && !is_compressed;
                            break;
                        case SectionSkipOptions.LoadSpecifiedSections:
                            final_decision = want_section && (usual_suspects || specified_sections.ContainsKey(section));
                            break;
                        case SectionSkipOptions.LoadOnlySpecifiedSections:
                            final_decision = want_section && specified_sections.ContainsKey(section);
                            break;
                        case SectionSkipOptions.SkipNothing:
                            break;
                        default:
                            // Any other enum value keeps the existing flag.
                            break;
                    }
                    section_wantage[section] = final_decision;
                }
            }
        }
    }
}
