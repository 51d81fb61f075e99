using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Provides a helper function to explicitly purge all OAuth tokens from storage.
    /// May be useful for implementing application settings features such as 'Log Out' options.
    /// </summary>
    public static class OAuthTokenPurger
    {
        /// <summary>
        /// Purges all saved OAuth tokens for specified server by revoking (online servers only)
        /// and removing them from storage.
        /// </summary>
        public static async Task RemoveTokens(ServerUri serverUri, IOAuthClient client, IOAuthTokenStorage storage, CancellationToken cancellationToken)
        {
            // All three arguments are required and checked before any storage access.
            if (serverUri == null)
                throw new ArgumentNullException(nameof(serverUri));
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            // The tokens listed here fix the count logged at the end, whether or not each one was
            // actually revoked or cleared.
            IReadOnlyList<OAuthTokenInfo> savedTokens = await storage.GetTokens(serverUri, cancellationToken);

            // Best effort to remove as many tokens as possible, logging and reporting any exceptions but continuing anyway
            // (idea lifted from http://stackoverflow.com/q/406485/77387)
            await savedTokens.ToObservable().Select(savedToken =>
                Observable.FromAsync(clientCancellation => client.RevokeRefreshToken(serverUri, savedToken.RefreshToken, clientCancellation))
                    .Retry(2).SafeCatch<Unit, Exception>(exception => ReportExceptionAndResume(serverUri, exception))
                    .OnErrorResumeNext(Observable.FromAsync(storageCancellation => storage.ClearToken(serverUri, savedToken.ClientIdentifier, storageCancellation))
                    .SafeCatch<Unit, Exception>(exception => ReportExceptionAndResume(serverUri, exception)))

            ).Concat().LastOrDefaultAsync().ToTask(cancellationToken);

            Log.Debug(nameof(OAuthTokenPurger), "{0} OAuth tokens purged for {1}", savedTokens.Count, serverUri);
        }

        #region Implementation details

        /// <summary>
        /// Wraps the failure, reports it when that is warranted, logs it, and yields an empty
        /// sequence so the purge continues.
        /// </summary>
        private static IObservable<Unit> ReportExceptionAndResume(ServerUri serverUri, Exception exception)
        {
            var purgeExcepiton = new OAuthTokenPurgeException(exception);

            // Allow privacy mode to actually disable remote access
            if (Analytics.Instance.Privacy == Analytics.PrivacyMode.Internal)
                purgeExcepiton.SetServer(serverUri);

            if (ShouldReportException(exception))
                Analytics.Instance.Report(purgeExcepiton, Analytics.SeverityLevel.Warning);

            Log.Warn(nameof(OAuthTokenPurger), "({0}) {1}", serverUri, purgeExcepiton);

            return Observable.Empty<Unit>();
        }

        /// <summary>
        /// Connectivity and local-storage failures are still logged but not sent to analytics.
        /// </summary>
        static bool ShouldReportException(Exception exception)
        {
            if (exception is WebException)
                return false;    // WebException is base class that covers specific, generic network failures (like no connectivity)

            if ((exception as ClientException)?.IsConnectivityException == true)
                return false;

            if ((exception as OAuthFailureException)?.OAuthErrorCode == OAuthErrorCode.LocalStorageFailure)
                return false;   // assume we don't automatically retry local storage failures -- will take forever anyway

            return true;
        }

        private sealed class OAuthTokenPurgeException : Exception
        {
            const string DefaultMessage = "Failed to completely purge one or more OAuth tokens.";

            public OAuthTokenPurgeException(Exception innerException)
                : base(DefaultMessage, innerException)
            {
            }

            public void SetServer(ServerUri serverUri)
            {
                Data["Server"] = serverUri;
            }
        }
        #endregion
    }
}
