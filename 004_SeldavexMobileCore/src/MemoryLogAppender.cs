namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    using Seldavex.Mobile.Core.Logging;

    /// <summary>   An in memory log appender. This class cannot be inherited. </summary>
    public sealed class MemoryLogAppender : ILogAppender
    {
        /// <summary>   (Immutable) the maximum number of events. </summary>
        public const int MaxNumberofEvents = 5000;

        /// <summary>   (Immutable) the maximum event count with customer support. </summary>
        public const int MaxEventCountWithCustomerSupport = 600;

        /// <summary>   Gets the event queue. </summary>
        ///
        /// <value> The event queue. </value>
        public ConcurrentQueue<LogEvent> EventQueue { get; } = new ConcurrentQueue<LogEvent>();

        /// <summary>   Initializes a new instance of the &lt;see cref="MemoryLogAppender" /&gt; class. </summary>
        MemoryLogAppender() { }

        /// <summary>
        /// Static singleton instance of the <see cref="MemoryLogAppender"/> class.
        /// </summary>
        public static MemoryLogAppender Instance
        {
            get { return LazyInstance.Value; }
        }

        /// <summary>
        /// Lazy creates the single instance on first access and is thread-safe by default, which
        /// suits the private constructor.
        /// </summary>
        private static readonly Lazy<MemoryLogAppender> LazyInstance = new Lazy<MemoryLogAppender>(() => { return new MemoryLogAppender(); });

        readonly List<LogFilter> filters = new List<LogFilter>();

        readonly object lockObject = new Object();

        /// <summary>   Maximum number of event. </summary>
        public int MaxEventCount { get; set; } = MaxNumberofEvents;

        /// <summary>   Gets the filters. </summary>
        ///
        /// <value> The filters. </value>
        public ICollection<LogFilter> Filters
        {
            get { return this.filters; }
        }

        /// <summary>   Logs an event. </summary>
        ///
        /// <param name="logEvent"> The log event. </param>
        public void LogEvent(LogEvent logEvent)
        {
            // The lock makes the enqueue and the trim one step, so two threads logging at once
            // cannot trim the queue below the limit.
            lock (this.lockObject)
            {
                this.EventQueue.Enqueue(logEvent);
                // The trim uses the fixed 5000-event constant and not MaxEventCount, so setting
                // that property leaves the retained count unchanged; the oldest events are dropped
                // first.
                while (this.EventQueue.Count > MaxNumberofEvents)
                {
                    LogEvent removedEvent;
                    this.EventQueue.TryDequeue(out removedEvent);
                }
            }
        }
    }
}
