/*
 * Wraps an HTTP client session so a test can force request failures. The shim action stores a
 * mode, and every later SendRequest on this instance checks it before forwarding to the inner
 * session. The mode stays in effect until another action replaces it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// TestHttpClientSessionFactory injects this type of client session around the factory's created session to capture test communications with the server.
    /// </summary>
    public class TestHttpClientSession : IHttpClientSession, IShim
    {
        private readonly IHttpClientSession innerSession;


        /// <summary>
        /// Starts as None, set in the constructor.
        /// </summary>
        private TestHttpClientSessionActions action;
      
        public string Id
        {
            get { return "TestHttpClientSession"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {            
            // Parsing ignores case. An unknown name throws and leaves the previous mode in place.
            // The reply echoes the message.
            action = (TestHttpClientSessionActions)Enum.Parse(typeof(TestHttpClientSessionActions), message, true);
            return message;
        }

        public enum TestHttpClientSessionActions {
            None,
            FailAllRequests,
            FailConnectionRequests,
            FailRandomRequests,
            FailSpecificRequest
        }

        public TestHttpClientSession(IHttpClientSession innerSession)
        {
            if (innerSession == null) { throw new ArgumentNullException("innerSession"); }

            action = TestHttpClientSessionActions.None;
            this.innerSession = innerSession;
        }

        public async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // throw off a general application exception
            if (action == TestHttpClientSessionActions.FailAllRequests)
            {                
                // FailAllRequests throws ClientException before any network call.
                // FailConnectionRequests throws ClientConnectionFailedException instead.
                throw new ClientException("Test Shim forcing client failure on a server request");                
            }
            else if (action == TestHttpClientSessionActions.FailConnectionRequests) 
            {                
                throw new ClientConnectionFailedException("Test Shim forcing client connection failure on a server request");                
            }            
            else // do nothing and make the actual request
            {
                // Every other mode, including None, forwards the request and token unchanged.
                return await innerSession.SendRequest(request, cancellationToken);
            }            
        }        
    }
}
