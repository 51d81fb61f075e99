/*
 * Bundles a content stream with a static asset version and server asset URLs, and rejects a null
 * stream or a null URL sequence. Disposing the document disposes the stream, so the stream's
 * lifetime belongs to the document once it is passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Seldavex.Mobile.Domain
{
    public class OfflineVizDocument: IDisposable
    {
        public OfflineVizDocument(Stream content, long staticAssetVersion, IEnumerable<string> serverStaticAssetUrls)
        {

            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            if(serverStaticAssetUrls == null)
            {
                throw new ArgumentNullException(nameof(serverStaticAssetUrls));
            }
            this.Content = content;
            this.StaticAssetVersion = staticAssetVersion;
            // The sequence is stored as given, not copied, so a lazy sequence is evaluated again
            // each time it is enumerated.
            this.ServerStaticAssetUrls = serverStaticAssetUrls;
        }

        public Stream Content { get; }

        public long StaticAssetVersion { get; }

        public IEnumerable<string> ServerStaticAssetUrls { get; }
        public void Dispose()
        {
            this.Content?.Dispose();
        }
    }
}
