/*
 * Adds file persistence to another IServerStaticAssetsMetaData by wrapping it. Initialize loads
 * the dictionary from the JSON file named by FileName in the given folder and passes it to the
 * wrapped instance. SaveChanges asks the wrapped instance to hand over its data, which is then
 * written back as JSON to the same file. Every other member forwards straight to the wrapped
 * instance, so Initialize must complete before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Newtonsoft.Json;

namespace Seldavex.Mobile.Client
{
    public class PersistentServerStaticAssetsMetaData : IServerStaticAssetsMetaData
    {
        private const string FileName = "metadata";

        private IFolder folder;

        private IServerStaticAssetsMetaData serverStaticAssetsMetaData;

        public PersistentServerStaticAssetsMetaData(IFolder folder, IServerStaticAssetsMetaData serverStaticAssetsMetaData)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (serverStaticAssetsMetaData == null)
            {
                throw new ArgumentNullException("serverStaticAssetsMetaData");
            }

            this.folder = folder;
            this.serverStaticAssetsMetaData = serverStaticAssetsMetaData;
        }

        public async Task Initialize(Dictionary<long, Dictionary<string, bool>> metaData = null)
        {
            // CreateOption.IfNeeded lets a first run start with a newly created file instead of
            // failing.
            IFile file = folder.GetFile(FileName, CreateOption.IfNeeded);

            if (file == null)
            {
                throw new FileNotFoundException("Couldn't find or create the meta data file.");
            }

            string fileData = await file.ReadAllText(CancellationToken.None).
                        ConfigureAwait(continueOnCapturedContext: false);

            // The result can be null, as for a file holding the JSON literal null; the wrapped
            // instance decides what null means, and DefaultServerStaticAssetsMetaData turns it
            // into an empty store.
            var dictionary = JsonConvert.DeserializeObject<Dictionary<long, Dictionary<string, bool>>>(fileData);

            await serverStaticAssetsMetaData.Initialize(dictionary).ConfigureAwait(continueOnCapturedContext: false);
        }

        public void Add(long version, string url)
        {
            serverStaticAssetsMetaData.Add(version, url);
        }

        public void Update(long version, string url, bool value)
        {
            serverStaticAssetsMetaData.Update(version, url, value);
        }

        public bool Get(long version, string url)
        {
            return serverStaticAssetsMetaData.Get(version, url);
        }

        public IEnumerable<string> GetUrls(long version)
        {
            return serverStaticAssetsMetaData.GetUrls(version);
        }

        public async Task SaveChanges(Func<object, Task> function = null)
        {
            // The callback runs only if the wrapped instance invokes it;
            // DefaultServerStaticAssetsMetaData passes its whole dictionary, which is serialized
            // here.
            await serverStaticAssetsMetaData.SaveChanges(async (metaData) =>
            {
                // The long version keys become JSON property names, which Initialize parses back
                // into longs.
                var fileData = JsonConvert.SerializeObject(metaData);

                IFile file = folder.GetFile(FileName, CreateOption.IfNeeded);

                if (file == null)
                {
                    throw new FileNotFoundException("Couldn't find or create the meta data file.");
                }

                // The full serialized state is written on each save, not a list of changes.
                await file.WriteAllText(fileData, CancellationToken.None)
                    .ConfigureAwait(continueOnCapturedContext: false);
            })
            .ConfigureAwait(continueOnCapturedContext: false);
        }

        public void RemoveAt(long version)
        {
            serverStaticAssetsMetaData.RemoveAt(version);
        }
    }
}
