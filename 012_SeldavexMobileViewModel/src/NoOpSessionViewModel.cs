/*
 * Stands in for a session when none exists: a single shared instance whose names are empty
 * strings, whose action models, capabilities and repository are null, and whose SignOut and
 * OpenHelp return already completed tasks.
 */
namespace Seldavex.Mobile.ViewModel
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Domain;

    public class NoOpSessionViewModel : ISessionViewModel
    {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static readonly NoOpSessionViewModel Instance = new NoOpSessionViewModel();

        private NoOpSessionViewModel()
        {
        }

        public string ServerName
        {
            get { return string.Empty; }
        }

        public string SiteName
        {
            get { return string.Empty; }
        }

        public string UserName
        {
            get { return string.Empty; }
        }

        public IActionListViewModel ServerActionsViewModel
        {
            get { return null; }
        }

        public IActionListViewModel SiteActionsViewModel
        {
            get { return null; }
        }

        public InteractiveViewCapabilities InteractiveViewCapabilities
        {
            get { return null; }
        }

        public Task SignOut()
        {
            return Task.FromResult(0);
        }

        public Task OpenHelp()
        {
            return Task.FromResult(0);
        }

        public IServerMetadataRepository Repository
        {
            get { return null; }
        }

        public IObservable<Unit> Signouts
        {
            // Each subscriber gets one sign-out notification at once, followed by completion.
            get { return Observable.Return(Unit.Default); }
        }
    }
}
