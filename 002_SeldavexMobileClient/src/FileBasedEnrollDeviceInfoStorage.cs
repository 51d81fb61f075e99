/*
 * Stores one EnrollDeviceInfo per server and site as JSON in the file
 * cache/serverId/siteId/EnrollDeviceInfo under the file system root. It also builds cache
 * freshness intervals from the SheetImageMaxAgeCeiling in that same file. Each public call
 * validates the ids, resolves the file (creating its folder and the file if needed) and reads it
 * synchronously. An empty or malformed file yields default info, and a save writes only when one
 * of four compared fields changed.
 */
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;

namespace Seldavex.Mobile.Client
{
    /// <summary> Persists Enroll Device Info to files as JSON </summary>
    public class FileBasedEnrollDeviceInfoStorage : ICacheFreshnessIntervalFactory, IEnrollDeviceInfoStorage
    {
        /// <summary> String providing the name of the directory where the caches will live. </summary>
        public const string BaseCacheDirectoryName = "cache";

        /// <summary>
        /// String providing the name of the file that the enroll device info values are
        /// stored in within the cache subdirectory itself, once the cachd DeviceIdentifier is paired with server|site.
        /// </summary>
        public const string EnrollDeviceInfoFileName = "EnrollDeviceInfo";

        /// <summary>
        /// Caching flag used in the default info that is returned when the stored file has no
        /// usable content.
        /// </summary>
        public const bool DefaultSheetImageCachingAllowed = false;

        /// <summary> A singleton instance of this class. </summary>
        public static readonly FileBasedEnrollDeviceInfoStorage Singleton = new FileBasedEnrollDeviceInfoStorage();

        #region ICacheFreshnessIntervalFactory implementation

        public CacheFreshnessInterval CreateInterval(string serverId, string siteId)
        {
            ValidateServerSiteIds(serverId, siteId);
            var storeFile = GetConfigFile(serverId, siteId);
            var edi = ReadInfoFrom(storeFile);
            return new CacheFreshnessInterval(edi.SheetImageMaxAgeCeiling);
        }

        #endregion

        #region IEnrollDeviceInfoStorage implementation

        public void SaveEnrollDeviceInfo(string serverId, string siteId, EnrollDeviceInfo info)
        {
            ValidateServerSiteIds(serverId, siteId);
            if (info == null)
                throw new ArgumentNullException(nameof(info));
            var storeFile = GetConfigFile(serverId, siteId);
            // Reading first lets a save with unchanged values skip the write. On a first save the
            // old info is the default, so only values that differ from the defaults cause a write.
            var oldInfo = ReadInfoFrom(storeFile);
            // Only these four properties are compared, so a change in any other property of info
            // alone is not written.
            if (oldInfo.SheetImageCachingAllowed != info.SheetImageCachingAllowed
                || oldInfo.SheetImageMaxAgeCeiling != info.SheetImageMaxAgeCeiling
                || oldInfo.SheetImageMaxAgeFloor != info.SheetImageMaxAgeFloor
                || oldInfo.CommentingAllowed != info.CommentingAllowed)
                WriteInfoTo(info, storeFile);

            // else skip the write and do nothing
        }

        public EnrollDeviceInfo ReadEnrollDeviceInfo(string serverId, string siteId)
        {
            ValidateServerSiteIds(serverId, siteId);
            var storeFile = GetConfigFile(serverId, siteId);
            var value = ReadInfoFrom(storeFile);
            return value;
        }

        #endregion

        #region Implementation details

        private FileBasedEnrollDeviceInfoStorage()
        {
        }

        /// <summary>
        /// A null, empty or whitespace-only server id is rejected, but an empty site id is
        /// accepted; only a null site id fails.
        /// </summary>
        void ValidateServerSiteIds(string serverId, string siteId)
        {
            // Site & SERVER value validation
            // WACK - IMG031 - ReliabilityServerSiteTitle
            if (String.IsNullOrWhiteSpace(serverId))
                throw new ArgumentException("Server value must have at least one non-whitespace character.", nameof(serverId));
            // WACK - IMG050 - ReliabliltyNoNullSiteTitle
            if (siteId == null)
                throw new ArgumentException("Site value cannot be null.", nameof(siteId));
        }

        IFile GetConfigFile(string serverId, string siteId)
        {
            // The ids are used directly as path segments, so each server and site pair gets its
            // own folder.
            string configDirectory = Path.Combine(FileSystem.RootFolder.FolderPath, BaseCacheDirectoryName, serverId, siteId);

            return FileSystem.RootFolder.GetFolder(configDirectory, CreateOption.IfNeeded).GetFile(EnrollDeviceInfoFileName, CreateOption.IfNeeded);
        }

        EnrollDeviceInfo ReadInfoFrom(IFile configFile)
        {
            // Blocks on the asynchronous read, so every public method that reads the file blocks
            // its caller too.
            string json = configFile.ReadAllText(CancellationToken.None).Result;
            EnrollDeviceInfo info = null;
            try
            {
                // Empty file text deserializes to null, which then falls through to the default
                // below.
                info = JsonConvert.DeserializeObject<EnrollDeviceInfo>(json);
            }
            catch (JsonReaderException e)
            {
                // Malformed JSON is logged and then handled the same way as an empty file.
                Logger.Instance.Log(GetType().Name, LogLevel.Error, "readInfoFrom(IFile) Failure", "Exception: ", e);
            }
            if (info == null)
            {
                info = new EnrollDeviceInfo(DefaultSheetImageCachingAllowed, null, null, false);
            }
            return info;
        }

        void WriteInfoTo(EnrollDeviceInfo edi, IFile configFile)
        {
            string json = JsonConvert.SerializeObject(edi);
            // Blocks until the write completes, so a later read sees the new content.
            configFile.WriteAllText(json, CancellationToken.None).Wait();
        }
        #endregion
    }
}
