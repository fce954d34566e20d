/*
 * Serves sections from a JSON document downloaded from a URL. Enumerating Keys downloads and
 * parses the document and copies the object found under the URL's last path segment into a
 * name-to-text map. Section content is looked up in that map, so Keys must be enumerated before
 * any content is requested. The subject and date given to the constructor become the comment and
 * the generation date.
 */
using System;
using System.Collections.Generic;

namespace GaldaLor.Synergy.Asup.Fetch
{
    using GaldaLor.Synergy.Core.ModelSupport.Json;

    public class ProvidesAsupSectionContentFromRepository : ProvidesAsupSectionContent, IPopulateJsonObject
    {
        private string subject;
        private DateTime date;
        private Dictionary<string, string> asupSectionContent;

        public ProvidesAsupSectionContentFromRepository(string fetchUrl, string subject, DateTime date)
        {
            // A null or empty URL is rejected at once, because every later step slices it.
            if (string.IsNullOrEmpty(fetchUrl))
            {
                throw new ArgumentOutOfRangeException("fetchUrl");
            }
            FetchUrl = fetchUrl;
            // The default downloader can be replaced through StringDownloader before Keys is read.
            StringDownloader = new BasicCachingStringDownloader();
            this.subject = subject;
            this.date = date;
            this.asupSectionContent = new Dictionary<string, string>();
        }

        public string FetchUrl { get; private set; }

        public IDownloadStrings StringDownloader { get; set; }

        protected override string GetProviderNoun()
        {
            return "repository";
        }

        protected override IEnumerable<string> GetAvailableSectionNames()
        {
            // This is an iterator, so the download runs only when enumeration starts. It runs
            // again on every new enumeration.
            var response = this.StringDownloader.DownloadString(this.FetchUrl);
            this.LoadStateFromJsonObject((JsonObject)SimpleJson.DeserializeObject(response), null);
            foreach (var kvp in this.asupSectionContent)
            {
                yield return kvp.Key;
            }
        }

        protected override string GetSectionContentByName(string name)
        {
            // Unknown names give an empty string. Before Keys has been enumerated every name gives
            // an empty string, and the base class caches it.
            return this.asupSectionContent.ContainsKey(name) ? this.asupSectionContent[name] : string.Empty;
        }

        protected override string GetDistinctUserFriendlyIdentifier()
        {
            return this.FetchUrl;
        }

        protected override string GetShortUserFriendlyIdentifier()
        {
            // Takes the text after the last "/". For example, ".../asups/12345" gives "12345".
            // With no slash, LastIndexOf returns -1, so the whole URL is used.
            return this.FetchUrl.Substring(this.FetchUrl.LastIndexOf("/") + 1);
        }

        protected override DateTime GetGenerationDate()
        {
            return this.date;
        }

        protected override string GetDisplayableComment()
        {
            return this.subject;
        }

        public void SaveStateToJsonObject(JsonObject json, IJsonPopulationSettings settings)
        {
            throw new NotSupportedException();
        }

        public void LoadStateFromJsonObject(JsonObject json, IJsonPopulationSettings settings)
        {
            // The same last path segment is the key looked up in the root JSON object. For
            // example, a URL ending in "/12345" reads json["12345"].
            var name = this.FetchUrl.Substring(this.FetchUrl.LastIndexOf("/") + 1);
            // If the value under that key is not a JSON object, response is null and the foreach
            // throws NullReferenceException.
            var response = json[name] as JsonObject;

            foreach (var pair in response)
            {
                // Values are stored as their ToString text. The map is never cleared, so a
                // repeated download overwrites matching names and keeps the others.
                this.asupSectionContent[pair.Key] = pair.Value.ToString();
            }
        }
    }
}
