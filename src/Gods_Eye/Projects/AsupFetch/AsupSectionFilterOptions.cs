/*
 * Holds the filter choice that DeterminesWhichAsupSectionsToLoad applies: a skip mode plus an
 * optional list of named sections.
 */
using System.Collections.Generic;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class AsupSectionFilterOptions
    {
        public AsupSectionFilterOptions()
        {
            // A new instance defaults to SkipUsualSuspects, and this default is also used when
            // null options are passed to the filter.
            SkipOptions = SectionSkipOptions.SkipUsualSuspects;
        }

        public SectionSkipOptions SkipOptions { get; set; }

        public IEnumerable<string> SpecifiedSections { get; set; }
    }
}
