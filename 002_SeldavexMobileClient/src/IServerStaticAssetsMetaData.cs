using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public interface IServerStaticAssetsMetaData
    {
        /// <summary>
        /// Initializes the ServerStaticAssetsMetaData.
        /// </summary>
        /// <param name="metaData">The meta-data dictionary.</param>
        Task Initialize(Dictionary<long, Dictionary<string, bool>> metaData = null);

        /// <summary>
        /// Adds an entry for a given version and url.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="url">The url.</param>
        void Add(long version, string url);

        /// <summary>
        /// Updates an entry for a given version and url.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="url">The url.</param>
        /// <param name="value">The new value for the url.</param>
        void Update(long version, string url, bool value);

        /// <summary>
        /// Gets the entry for the given version and url.
        /// Throws an exception if the object cannot be found.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="url">The url.</param>
        /// <returns>The found value.</returns>
        bool Get(long version, string url);

        /// <summary>
        /// Gets all the url for the given version for which we have data.
        /// </summary>
        /// <param name="version">The version to find.</param>
        /// <returns>A list of the urls we have data for.</returns>
        IEnumerable<string> GetUrls(long version);

        /// <summary>
        /// Saves changes made to the ServerStaticAssetsMetaData instance.
        /// Be sure to call this after any of the changes have been made.
        /// </summary>
        /// <param name="function">A function to execute at the end of saving changes, if needed.</param>
        Task SaveChanges(System.Func<object, Task> function = null);

        /// <summary>
        /// Removes the entry for the given version if it exists.
        /// Does nothing if the version does not exist.
        /// </summary>
        /// <param name="version">The version to remove.</param>
        void RemoveAt(long version);
    }
}
