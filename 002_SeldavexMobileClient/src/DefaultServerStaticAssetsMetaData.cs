/*
 * Keeps an in-memory map, per version, from asset URL to a boolean flag, with false for URLs that
 * were added but not yet updated. Initialize must run first, because the other members read the
 * dictionary it sets. SaveChanges stores nothing itself; it hands the live dictionary to a
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public class DefaultServerStaticAssetsMetaData : IServerStaticAssetsMetaData
    {
        private Dictionary<long, Dictionary<string, bool>> metaData;

        public Task Initialize(Dictionary<long, Dictionary<string, bool>> metaData = null)
        {
            // A null argument gives an empty store; a passed dictionary is kept by reference, not
            // copied.
            this.metaData = metaData ?? new Dictionary<long, Dictionary<string, bool>>();
            return Task.FromResult(0);
        }

        public void Add(long version, string url)
        {
            if (!metaData.ContainsKey(version))
            {
                metaData[version] = new Dictionary<string, bool>();
            }

            // An existing flag is left alone, so adding a URL twice does not reset it to false.
            if (!metaData[version].ContainsKey(url))
            {
                metaData[version][url] = false;
            }
        }

        public void Update(long version, string url, bool value)
        {
            if (!metaData.ContainsKey(version))
            {
                metaData[version] = new Dictionary<string, bool>();
            }

            // Only URLs already added are updated, so an unknown URL changes nothing, though an
            // empty entry is still created for an unknown version.
            if (metaData[version].ContainsKey(url))
            {
                metaData[version][url] = value;
            }
        }

        public bool Get(long version, string url)
        {
            Dictionary<string, bool> versionData = null;
            bool valid = false;

            if (metaData.TryGetValue(version, out versionData))
            {
                // A missing version or a missing URL both yield false, since valid keeps its
                // default when a lookup fails.
                versionData.TryGetValue(url, out valid);
            }

            return valid;
        }

        public IEnumerable<string> GetUrls(long version)
        {
            if (!metaData.ContainsKey(version))
            {
                return Enumerable.Empty<string>();
            }

            // Returns the live key collection, so later Add or RemoveAt calls show through it.
            return metaData[version].Keys;
        }

        public async Task SaveChanges(Func<object, Task> function = null)
        {
            if (function != null)
            {
                await function(metaData)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public void RemoveAt(long version)
        {
            metaData.Remove(version);
        }
    }
}
