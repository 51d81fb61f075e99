/*
 * Turns an inbound link into a LoadInteractiveViewJob. It requires a host, extracts the site and
 * view path, and rewrites the app's custom scheme to http or https. When a user is signed in and
 * the resolver says the link's host is the signed-in server, it substitutes that server's own host
 * name.
 */
using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
	/// <summary>
	/// Receives a URI and parses it into a load view job for execution.
	/// </summary>
	public sealed class LoadInteractiveViewJobParser : ILoadViewJobUrlParser
	{
		private readonly IDnsResolver dnsResolver;

		public LoadInteractiveViewJobParser(IDnsResolver dnsResolver)
		{
			if (dnsResolver == null)
			{
				throw new ArgumentException("dnsResolver");
			}

			this.dnsResolver = dnsResolver;
		}

		public ILoadViewJob TryParse(Uri uri)
		{			
			var hashIndexPageFixedUri = uri.EncodeHashIndexPage();
			var serverName = hashIndexPageFixedUri.Host;
			var absolutePath = hashIndexPageFixedUri.AbsolutePath;
			
			// With no host, an empty or root-only path reports "Empty Uri" and any other path
			// reports "Server unspecified"; LoadUriController catches either FormatException.
			if (string.IsNullOrEmpty(serverName))
			{
				if (string.IsNullOrEmpty(absolutePath) || absolutePath.Equals("/"))
				{
					throw new FormatException("Empty Uri");
				}
				throw new FormatException("Server unspecified");
			}

            var parsedPath = UrlParser.ParseViewPath(absolutePath);
            var parsedSiteName = UrlParser.ParseSiteName(absolutePath);
            
            var lastDependency = DeepLinkingDependency.Instance;
            var builder = new UriBuilder(uri);
            // Only the custom scheme is rewritten. A custom-scheme link opened while signed into a
            // server without a secure connection becomes http; with no sign-in it becomes https.
            if (uri.Scheme == "seldavex")
            {
                if (lastDependency != null && !lastDependency.ServerUri.UsesSecureConnection)
                {
                    builder.Scheme = "http";
                }
                else
                {
                    builder.Scheme = "https";
                }
            }

            //First Check against the current server
			if (lastDependency != null)
            {
				var currentServerAddress = lastDependency.ServerUri.Host;
                // Using the signed-in host verbatim lets the controller's exact string comparison
                // against ServerUri.Host succeed for other names of the same server.
                if (dnsResolver.HostsMatch(uri.Host, currentServerAddress))
                {
                    serverName = currentServerAddress;
                    builder.Host = currentServerAddress;
                }
            }

            uri = builder.Uri;
			return new LoadInteractiveViewJob(uri, serverName, parsedSiteName, parsedPath);
		}
	}
}
