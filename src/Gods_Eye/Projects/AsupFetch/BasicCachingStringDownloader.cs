/*
 * Downloads the body of a URL as a string through one WebClient that is reused for every call. Its
 * cache policy starts as CacheIfAvailable, so a cached response is served when one exists, and it
 * can be replaced through CachePolicy.
 */
using System;
using System.Net;
using System.Net.Cache;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class BasicCachingStringDownloader : IDownloadStrings
    {
        private WebClient webClient;

        public BasicCachingStringDownloader()
        {
            webClient = new WebClient();
            webClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
        }

        public RequestCachePolicy CachePolicy
        {
            get
            {
                return webClient.CachePolicy;
            }

            set
            {
                webClient.CachePolicy = value;
            }
        }

        public string DownloadString(string address)
        {
            try
            {
                return webClient.DownloadString(address);
            }
            catch (Exception e)
            {
                // Callers get a plain Exception carrying the original message, so they cannot
                // catch by the original exception type.
                throw new Exception(e.Message);
            }
        }
    }
}
