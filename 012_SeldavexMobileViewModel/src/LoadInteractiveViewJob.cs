/*
 * Wraps a parsed deep link as a job. When run, the job builds a DeepLinkCommand from the stored
 * Uri and gives it to the supplied command handler on a thread-pool task. The hostname, site and
 * path are kept for the controller's checks before the run and for logging.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public class LoadInteractiveViewJob : ILoadViewJob
	{
		public Uri Uri { get; }
		public string ServerHostname { get; }
		public string SiteIdentifier { get; }
		public string Path { get; }

		public LoadInteractiveViewJob(Uri uri, string serverName, string siteIdentifier, string path)
		{
			// Only siteIdentifier may be null; the other three arguments are required.
			if (uri == null)
			{
				throw new ArgumentNullException(nameof(uri));
			}

			if (serverName == null)
			{
				throw new ArgumentNullException(nameof(serverName));
			}

			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}

			this.Uri = uri;
			this.ServerHostname = serverName;
			this.SiteIdentifier = siteIdentifier;
			this.Path = path;
		}

        public async Task Run(DeepLinkingDependency dependency, CancellationToken cancellationToken, ICommandHandler<DeepLinkCommand> commandHandler, IViewTransitionContext uiContext)
		{
            // The token only cancels the task if it is triggered before the task starts. Once
            // Handle is running, the job completes regardless.
            await Task.Run(() => {
                Log.Debug(this, "Run job for {0}, {1}, {2}", this.ServerHostname, this.SiteIdentifier, this.Path);
                var command = new DeepLinkCommand(this.Uri, dependency, uiContext);
                commandHandler.Handle(command);
            }, cancellationToken);
		}
	}
}
