using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client.Http
{
    /// <summary>
    /// Handler that surfaces the underlying WebException instead of the HttpRequestException
    /// wrapper, so callers can map network failures to user-facing messages.
    /// </summary>
    public class SimpleHttpMessageHandler : System.Net.Http.HttpClientHandler
    {
        protected override async Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                return await base.SendAsync(request, cancellationToken)
                .ConfigureAwait(false);
            }
            catch (System.Net.Http.HttpRequestException ex) when (ex.InnerException is System.Net.WebException)
            {
                // HttpClient wraps low level exceptions inside the Exception
                // being thrown. In the case of a WebException, we want to unwrap it so we
                // can show a meaningful error message for some common cases to users.
                throw ex.InnerException;
            }
            catch (System.Net.Http.HttpRequestException ex) when (ex.HttpRequestError is System.Net.Http.HttpRequestError.NameResolutionError
                or System.Net.Http.HttpRequestError.ConnectionError or System.Net.Http.HttpRequestError.SecureConnectionError)
            {
                // .NET reports these by HttpRequestError, without a WebException inside.
                throw new WebException(ex.Message, ex, ex.HttpRequestError == System.Net.Http.HttpRequestError.NameResolutionError ? WebExceptionStatus.NameResolutionFailure
                    : ex.HttpRequestError == System.Net.Http.HttpRequestError.ConnectionError ? WebExceptionStatus.ConnectFailure : WebExceptionStatus.SecureChannelFailure, null);
            }

        }

    }
}
