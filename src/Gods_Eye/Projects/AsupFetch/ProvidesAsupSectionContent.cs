/*
 * Abstract base for a source of named section texts. Subclasses supply the section names, the text
 * for one name and the descriptive details. The base class adds a per-instance cache, so each
 * name's text, null included, is requested from the subclass once and then served from memory. It
 * also packs the descriptive details into an AsupMetaData. ToString and GetHashCode both use the
 * distinct identifier.
 */
using System;
using System.Collections.Generic;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public abstract class ProvidesAsupSectionContent
    {
        public ProvidesAsupSectionContent()
        {
            cachedSections = new Dictionary<string, string>();
        }

        private Dictionary<string, string> cachedSections;

        /// <summary>
        /// Not cached: every read calls GetAvailableSectionNames again.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                return GetAvailableSectionNames();
            }
        }

        /// <summary>
        /// Lists only the names read through the indexer so far.
        /// </summary>
        public IEnumerable<string> CachedKeys
        {
            get
            {
                return cachedSections.Keys;
            }
        }

        public string this[string key]
        {
            get
            {
                // If GetSectionContentByName throws, nothing is stored, so the next read tries
                // again.
                if (!cachedSections.ContainsKey(key))
                {
                    cachedSections[key] = GetSectionContentByName(key);
                }
                return cachedSections[key];
            }
        }

        /// <summary>
        /// A new object is built on every read, calling all five abstract getters each time.
        /// </summary>
        public AsupMetaData AsupMetaData
        {
            get
            {
                return new AsupMetaData
                {
                    Comment = GetDisplayableComment(),
                    GenerationDate = GetGenerationDate(),
                    Identifier = GetDistinctUserFriendlyIdentifier(),
                    ShortIdentifier = GetShortUserFriendlyIdentifier(),
                    SourceNoun = GetProviderNoun(),
                };
            }
        }

        protected abstract IEnumerable<string> GetAvailableSectionNames();

        protected abstract string GetSectionContentByName(string name);

        protected abstract string GetDistinctUserFriendlyIdentifier();

        protected abstract string GetShortUserFriendlyIdentifier();

        protected abstract DateTime GetGenerationDate();

        protected abstract string GetDisplayableComment();

        protected abstract string GetProviderNoun();

        public override string ToString()
        {
            return GetDistinctUserFriendlyIdentifier();
        }

        /// <summary>
        /// Two providers with the same distinct identifier get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return GetDistinctUserFriendlyIdentifier().GetHashCode();
        }
    }
}
