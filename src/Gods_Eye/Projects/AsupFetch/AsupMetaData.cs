/*
 * Plain data holder for the descriptive details of a section provider, filled in by
 * ProvidesAsupSectionContent.AsupMetaData each time that property is read.
 */
using System;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class AsupMetaData
    {
        public DateTime GenerationDate { get; set; }

        public string Comment { get; set; }

        public string Identifier { get; set; }

        public string ShortIdentifier { get; set; }

        public string SourceNoun { get; set; }
    }
}
