using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;

using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http
{
    public class LoggingMessageHandler : DelegatingHandler
    {
        public LoggingMessageHandler(HttpMessageHandler innerHandler)
        {
            if (innerHandler == null)
            {
                throw new ArgumentNullException(nameof(innerHandler));
            }

            InnerHandler = innerHandler;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Only header names and whether a value is present are logged.
            LogObfuscatedHeaders(request.Headers, "REQUEST");

            var response = await base.SendAsync(request, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            // No null check here; a null response would throw.
            LogObfuscatedHeaders(response.Headers, "RESPONSE");

            return response;
        }

        private void LogObfuscatedHeaders(HttpHeaders headers, string id)
        {
            // NOTE: "headers" in and of themeselves should be fine, but headers like cookie & authentication
            // leak personal and potentially usable details in logs; headers provide version info for server,
            // OS, etc... leak details repo/server security...  obscure them...

            foreach (KeyValuePair<string, IEnumerable<string>> header in headers) {
                // Values stored as another collection type are logged as EMPTY.
                var valueList = (header.Value as List<string>);
                var valuespecified = (valueList == null || string.IsNullOrWhiteSpace(valueList[0])) ? "EMPTY" : "VALUE_PRESENT";
                Log.Debug(this, "{0}-HEADER: {1} = {2}", id, header.Key, valuespecified);
            }
        }

        /// <summary>
        /// Only text/plain and application/json bodies are logged, and only when the flag is on.
        /// </summary>
        private async Task LogContent(HttpContent content)
        {
            if (FeatureFlags.CustomerSupportRequestBodyEnabled && content != null)
            {
                // NOTE: cant log everything as we're not really sure what type of content they're loading.
                //      -> specifically do not want to log reverse proxy form info or images...
                if (content?.Headers?.ContentType?.MediaType == "text/plain" ||
                    content?.Headers?.ContentType?.MediaType == "application/json")
                {
                    Log.Trace(this, $"CONTENT: {await content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false)}");
                }
            }
        }
    }
}
