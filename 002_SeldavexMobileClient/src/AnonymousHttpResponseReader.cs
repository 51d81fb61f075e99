using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    //
    // An implementation of IHttpResponseReader that converts responses to an object by way of a provided anonymous delegate.
    //
    public sealed class AnonymousHttpResponseReader : IHttpResponseReader
    {
        // processResponse
        //    The delegate to call to convert an HTTP response to an object.
        public AnonymousHttpResponseReader(Func<System.Net.Http.HttpResponseMessage, Task<object>> processResponse)
        {
            // The delegate is required, because ProcessResponse calls it with no fallback.
            if (processResponse == null)
                throw new ArgumentNullException(nameof(processResponse));

            this.processResponse = processResponse;
        }


        // responseMessage
        //    The HTTP response message to convert.
        // 
        // Returns:
        //    An object derived from the response header, body, or combination thereof.
        public Task<object> ProcessResponse(System.Net.Http.HttpResponseMessage responseMessage)
        {
            // The response is handed over unchanged, so status code checks and disposing the
            // response are left to the delegate.
            return this.processResponse(responseMessage);
        }


        private readonly Func<System.Net.Http.HttpResponseMessage, Task<object>> processResponse; // as specified in constructor
    }
}
