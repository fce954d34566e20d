/*
 * Loads section content from one or more providers in one pass and announces each loaded section
 * through an event. Providers are registered with AddConfiguredProvider before Load is called.
 * Load first collects each provider's wanted section names through
 * DeterminesWhichAsupSectionsToLoad. It then reads the sections in provider order and raises
 * ProgressReported after each one. Before each section it polls TellsMeWhetherToCancel; on true it
 * stops and returns the full list, with Content still null for the unread sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class LoadsAsupSectionsViaProvidersAndReportsProgress
    {
        /// <summary>
        /// Kept in registration order, which is the order sections are loaded. Adding the same
        /// provider twice lists its sections twice.
        /// </summary>
        private List<ProvidesAsupSectionContent> configuredProviders;
        private Dictionary<ProvidesAsupSectionContent, Dictionary<string, string>> results;

        public class ProgressEventArgs : EventArgs
        {
            public FetchedAsupSectionDetail RecentlyLoadedSection { get; internal set; }

            public int NumberOfSectionsLoaded { get; internal set; }

            public int ExpectedNumberOfSections { get; internal set; }
        }

        /// <summary>
        /// One entry per wanted section. Content stays null until the loop reads it.
        /// </summary>
        public class FetchedAsupSectionDetail
        {
            public ProvidesAsupSectionContent Provider { get; internal set; }

            public string Section { get; internal set; }

            public string Content { get; internal set; }
        }

        public event EventHandler<ProgressEventArgs> ProgressReported;

        /// <summary>
        /// Polled before each section is read. Null means the load always runs to the end.
        /// </summary>
        public Func<bool> TellsMeWhetherToCancel { get; set; }

        public LoadsAsupSectionsViaProvidersAndReportsProgress()
        {
            configuredProviders = new List<ProvidesAsupSectionContent>();
            results = new Dictionary<ProvidesAsupSectionContent, Dictionary<string, string>>();
        }

        public bool Cancelled { get; private set; }

        public void AddConfiguredProvider(ProvidesAsupSectionContent provider)
        {
            configuredProviders.Add(provider);
        }

        public IEnumerable<FetchedAsupSectionDetail> Load(AsupSectionFilterOptions filterOptions)
        {
            int expectedNumberOfSections = 0;
            int numberOfSectionsLoaded = 0;

            // The flag is cleared on entry. The loop itself polls TellsMeWhetherToCancel, not this
            // flag.
            Cancelled = false;

            // Determine the list of wanted sections
            var fetchedSectionDetails = BuildListOfWantedSections(filterOptions);
            // Fixed before any content is read. Example: providers with 10 and 5 wanted sections
            // give 15 on every event, while NumberOfSectionsLoaded counts from 1 to 15.
            expectedNumberOfSections += fetchedSectionDetails.Count;

            foreach (var detail in fetchedSectionDetails)
            {
                if (TellsMeWhetherToCancel != null && TellsMeWhetherToCancel())
                {
                    break; // foreach detail
                }

                // Load
                detail.Content = detail.Provider[detail.Section];
                numberOfSectionsLoaded++;

                // Report progress
                if (ProgressReported != null)
                {
                    ProgressEventArgs eventArgs = new ProgressEventArgs
                    {
                        ExpectedNumberOfSections = expectedNumberOfSections,
                        NumberOfSectionsLoaded = numberOfSectionsLoaded,
                        RecentlyLoadedSection = detail,
                    };
                    ProgressReported(this, eventArgs);
                }
            }

            // After a cancel the list still holds every wanted section, and the unread ones have
            // null Content.
            return fetchedSectionDetails;
        }

        private List<FetchedAsupSectionDetail> BuildListOfWantedSections(AsupSectionFilterOptions filterOptions)
        {
            List<FetchedAsupSectionDetail> fetchedSectionDetails = new List<FetchedAsupSectionDetail>();
            foreach (ProvidesAsupSectionContent provider in configuredProviders)
            {
                // Reads the provider's Keys each time. For the repository provider this triggers a
                // fresh download.
                var wantage = DetermineWantage(provider, filterOptions);
                foreach (var section in wantage.Keys)
                {
                    FetchedAsupSectionDetail detail = new FetchedAsupSectionDetail
                    {
                        Provider = provider,
                        Section = section,
                        Content = null,
                    };
                    fetchedSectionDetails.Add(detail);
                }
            }
            return fetchedSectionDetails;
        }

        private static Dictionary<string, bool> DetermineWantage(ProvidesAsupSectionContent provider, AsupSectionFilterOptions filterOptions)
        {
            // All sections start as wanted. The filter turns some to false, and those are then
            // removed, so only wanted names remain as keys.
            Dictionary<string, bool> wantage = DetermineInitialSectionWantage(provider);
            DeterminesWhichAsupSectionsToLoad.ReviseSectionWantageBySectionLoadOptions(filterOptions, wantage);
            RemoveUnwantedSectionsFromSectionWantage(wantage);
            return wantage;
        }

        private static Dictionary<string, bool> DetermineInitialSectionWantage(ProvidesAsupSectionContent provider)
        {
            Dictionary<string, bool> wantage = new Dictionary<string, bool>();
            foreach (string section in provider.Keys)
            {
                wantage[section] = true;
            }
            return wantage;
        }
        
        private static void RemoveUnwantedSectionsFromSectionWantage(Dictionary<string, bool> wantage)
        {
            // The list is built first because removing entries while enumerating Keys would break
            // the enumeration.
            var unwanted_sections = wantage.Keys.Where(k => wantage[k] == false).ToList();
            foreach (var section in unwanted_sections)
            {
                wantage.Remove(section);
            }
        }

        public void Cancel()
        {
            Cancelled = true;
        }
    }
}
