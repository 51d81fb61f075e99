/*
 * Wraps a one-shot threading timer whose timeout, given in seconds, can be restarted or replaced
 * before it fires.
 */
using System;
using System.Threading;

namespace Seldavex.Mobile.Core.Platform
{
    public class ResettableTimer
    {
        private Timer timer;
        private int timeout;

        public ResettableTimer(int timeout, Action<object> callback, object state)
        {
            this.timeout = timeout;
            this.timer = new Timer((o) =>
            {
                callback(o);
            }, state, timeout * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// Passing zero restarts with the stored timeout; any other value also replaces it for
        /// later resets, so Reset(5) followed by Reset() waits five seconds each time.
        /// </summary>
        public void Reset(int newTimeout = 0)
        {
            if (newTimeout == 0)
            {
                newTimeout = timeout;
            }
            else
            {
                timeout = newTimeout;
            }
            timer.Change(newTimeout * 1000, Timeout.Infinite);
        }

        public void Cancel()
        {
            timer.Dispose();
        }
    }
}
