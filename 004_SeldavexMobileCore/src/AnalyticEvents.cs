/*
 * Routes app events (foreground, login, logout) from publishers to registered processors through
 * Rx subjects. Callers push events through Publishers. RegisterEventProcessor queues a function
 * that builds a processor stream from the event streams. The constructor's SelectMany runs each
 * queued function and merges the resulting streams into one subscription, which a SerialDisposable
 * holds. The subjects are hot, so an event published while no processor is registered reaches
 * nobody.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Subjects;

    public sealed class AnalyticEvents
    {
        static readonly AnalyticEvents instance = new AnalyticEvents();

        readonly IObservable<Unit> eventProcessors;
        readonly AnalyticEventSubjects eventSubjects = new AnalyticEventSubjects();
        readonly ISubject<Func<IAnalyticEventStreams, IObservable<Unit>>> eventProcessorRegistrations = new Subject<Func<IAnalyticEventStreams, IObservable<Unit>>>();
        readonly SerialDisposable registrationSubscription = new SerialDisposable();

        AnalyticEvents()
        {
            // Each registration is called once, with the shared subjects, at the moment it is
            // pushed, and its output is merged with the others'.
            this.eventProcessors = this.eventProcessorRegistrations.SelectMany(registration => registration(this.eventSubjects));
            this.registrationSubscription.Disposable = this.eventProcessors.Subscribe();
        }

        public static AnalyticEvents Instance => instance;

        public IAnalyticEventPublishers Publishers => this.eventSubjects;

        public void RegisterEventProcessor<TResult>(Func<IAnalyticEventStreams, IObservable<TResult>> registrar, Action<TResult> logEvent)
        {
            // Catch ends only this processor if its stream or logEvent throws, so the merged
            // subscription and the other processors keep running; Select erases the result type to
            // fit the shared Unit stream.
            this.eventProcessorRegistrations.OnNext(streams => registrar(streams).Do(logEvent)
                                                                                 .Catch(Observable.Empty<TResult>())
                                                                                 .Select(_ => Unit.Default));
        }

        public void DeregisterEventProcessors()
        {
            // Assigning a new subscription disposes the old one, which tears down every running
            // processor; the new subscription sees only registrations made after this call, since
            // the registration subject does not replay.
            this.registrationSubscription.Disposable = this.eventProcessors.Subscribe();
        }

        /// <summary>
        /// One object serves both sides: publisher actions call OnNext, while the streams are
        /// exposed through AsObservable so processors cannot push events.
        /// </summary>
        sealed class AnalyticEventSubjects : IAnalyticEventStreams, IAnalyticEventPublishers
        {
            readonly ISubject<Unit> appEntersForeground = new Subject<Unit>();
            readonly ISubject<Tuple<string, string>> loggingInToServerSite = new Subject<Tuple<string, string>>();
            readonly ISubject<Unit> loggedOut = new Subject<Unit>();

            public IObservable<Unit> AppEnteredForeground => this.appEntersForeground.AsObservable();

            public Action OnAppEnterForeground => () => this.appEntersForeground.OnNext(Unit.Default);

            public IObservable<Tuple<string, string>> Logins => this.loggingInToServerSite.AsObservable();

            /// <summary>
            /// Each login becomes a (server, site) tuple.
            /// </summary>
            public Action<string, string> OnLogin => (server, site) => this.loggingInToServerSite.OnNext(Tuple.Create(server, site));

            public IObservable<Unit> Logouts => this.loggedOut.AsObservable();

            public Action OnLogout => () => this.loggedOut.OnNext(Unit.Default);
        }
    }    
}
