/*
 * Carries sheet image change notifications between components over one shared subject, keyed by
 * server and site. Observers tag each sheet id with their pair, and observables filter on it.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    public sealed class SheetImageChangeNotificationFactory
    {
        readonly ISubject<Tuple<string, string, string>> sheetImageChanged = new Subject<Tuple<string, string, string>>();

        public IObserver<string> GetObserver(string server, string site)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));
            if (site == null) throw new ArgumentNullException(nameof(site));
            // Only OnNext is forwarded, so completing one observer does not end the shared stream.
            return Observer.Create<string>(sheetId => this.sheetImageChanged.OnNext(Tuple.Create(sheetId, server, site)));
        }

        public IObservable<string> GetObservable(string server, string site)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));
            if (site == null) throw new ArgumentNullException(nameof(site));
            // Matching is exact and case-sensitive; the subject is hot, so only subscribers
            // present at the time see a change.
            return this.sheetImageChanged.Where(triple => triple.Item2 == server && triple.Item3 == site)
                                         .Select(triple => triple.Item1);
        }
    }
}
