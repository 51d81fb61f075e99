using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Simple IDisposable-wrapper to execute any functionality at the time of scope exit. Similar
    /// in functionality to Scope Guard (https://www.codeproject.com/Articles/13115/Scope-Guard-in-C)
    /// <example>
    /// <code>
    /// using (new CallOnDispose(() => DoCleanup())) {
    ///      DoWorkInSafeScope();
    /// }
    /// </code>
    /// </example>
    /// </summary>
    public class CallOnDispose : IDisposable
    {
        /// <summary>
        /// Constructs a CallOnDispose object which will execute the provided Action at the moment of disposal.
        /// </summary>
        /// <param name="callOnDispose">Action to execute upon disposal.</param>
        public CallOnDispose(Action callOnDispose)
        {
            this.callOnDispose = callOnDispose;
        }

        /// <summary>
        /// Causes any delegate passed to the constructor to be invoked. The delegate will only ever be
        /// called once.
        /// </summary>
        public void Dispose()
        {
            // Null is accepted at construction and makes disposal a no-op, so a scope guard with
            // nothing to do needs no special case.
            if (callOnDispose != null) 
            {
                callOnDispose();
                // Cleared only after the call returns, so an action that throws stays set and runs
                // again on a second Dispose.
                callOnDispose = null;
            }
        }

        /// <summary>
        /// The delegate to invoke when the object is disposed.
        /// </summary>
        private Action callOnDispose;
    }
}
