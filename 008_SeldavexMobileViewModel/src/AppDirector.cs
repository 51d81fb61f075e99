/*
 * Drives the app's session lifecycle as one Rx pipeline. It first runs a session from the
 * bool-taking factory called with true, then loops endlessly through a gallery session followed by
 * a session from the same factory called with false. Each session's view model goes to the
 * navigation callback as it appears, and the pipeline moves on when that view model's Signouts
 * emits. Direct builds and subscribes the pipeline, and Dispose ends that subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Seldavex.Mobile.ViewModel {
    public class AppDirector : IDisposable {
        private readonly Func<IAppSession> createAppGallerySession;
        private readonly Func<bool, IAppSession> createAppSession;
        private IDisposable? sessionDisposable;

        public AppDirector(Func<IAppSession> createAppGallerySession, Func<bool, IAppSession> createAppSession) {
            if (createAppGallerySession is null)
                throw new ArgumentNullException(nameof(createAppGallerySession));
            if (createAppSession is null)
                throw new ArgumentNullException(nameof(createAppSession));

            this.createAppSession = createAppSession;
            this.createAppGallerySession = createAppGallerySession;
        }

        public void Direct(Action<ISessionViewModel> navigateToSheetNavigator) {

            // Defer postpones calling the factory and Start until subscription, so each Repeat
            // pass below builds a new session instead of reusing an earlier one.
            var gallerySessions = Observable.Defer(() => this.createAppGallerySession().Start());
            // Failures from creating or starting the app session become an empty sequence rather
            // than an error reaching the subscriber.
            var appSessions = Observable.Defer(() => this.createAppSession(false).Start()).Catch(Observable.Empty<ISessionViewModel>());

            var onlyAppSessionSignouts = Observable.Defer(() => this.createAppSession(true).Start()).Catch(Observable.Empty<ISessionViewModel>());

            // Completes after the first signout of the initial session. FirstOrDefaultAsync also
            // lets it complete when creation failed and the sequence ended empty.
            var onlyAppSessionDirector = onlyAppSessionSignouts
                                            .Do(navigateToSheetNavigator)
                                            .Select(viewModel => viewModel.Signouts)
                                            .Switch()
                                            .FirstOrDefaultAsync();

            var gallerySessionDirector = gallerySessions.Do(navigateToSheetNavigator)
                                            .Select(viewModel => viewModel.Signouts)
                                            .Switch()
                                            .Select(_ => appSessions)
                                            .Concat()
                                            .Do(navigateToSheetNavigator)
                                            .Select(viewModel => viewModel.Signouts)
                                            .Switch()
                                            .FirstAsync();

            // The initial leg runs once. After it, gallery-then-app legs repeat indefinitely, and
            // each leg ends at the app session's first signout.
            this.sessionDisposable = onlyAppSessionDirector.Concat(gallerySessionDirector.Repeat())
                                                           .Subscribe();
        }

        public void Dispose() {
            this.sessionDisposable?.Dispose();
        }
    }
}
