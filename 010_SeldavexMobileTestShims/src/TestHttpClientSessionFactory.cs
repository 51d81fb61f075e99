/*
 * Decorates an HTTP session factory so that every session it creates is wrapped in a
 * TestHttpClientSession and registered with the action server, which lets tests set failure modes
 * on live sessions.
 */
using Seldavex.Mobile.Client.Http;
using System;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Test shim over a HTTP client session factory to instrument a specialized HTTP client session to capture test communication to the server.
    /// Each created session is registered with the test action server.
    /// </summary>
    public sealed class TestHttpClientSessionFactory : IHttpClientSessionFactory
    {
        IHttpClientSessionFactory innerFactory;
        TestActionServer testActionServer;

        public TestHttpClientSessionFactory( TestActionServer testActionServer, IHttpClientSessionFactory innerFactory)
        {
            if (testActionServer == null) { throw new ArgumentNullException("testActionServer"); }
            if (innerFactory == null) { throw new ArgumentNullException("innerFactory"); }
            this.innerFactory = innerFactory;
            this.testActionServer = testActionServer;
        }

        public IHttpClientSession CreateClientSession()
        {
           var session = new TestHttpClientSession(innerFactory.CreateClientSession());            
           // All wrapped sessions share the Id "TestHttpClientSession", and Register replaces by
           // Id. Only the most recently created session therefore receives later actions.
           this.testActionServer.Register(session);
           return session;
        }
    }
}
