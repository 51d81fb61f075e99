/*
 * Routes navigation commands to the view transition manager. Each handler stores either a factory
 * that builds the target view model from the command's data or the data itself in ViewModelStore,
 * then passes the returned key and the command's context to the matching transition. A view model
 * is created only when the stored factory is invoked, and the factory keeps the command referenced
 * until then. Sheet selection chooses between the preview and interactive views based on the
 * collection's layout.
 */
using System;
using System.Linq;
using System.Reactive;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
	public sealed class Mediator :
 		ICommandHandler<SheetItemSelectedCommand>,
		ICommandHandler<SignInSucceededCommand>,
		ICommandHandler<InteractCommand>,
		ICommandHandler<LoadOfflineCommand>,
		ICommandHandler<DeepLinkCommand>
    {
        private readonly IViewTransitionManager transitionManager;

        public Mediator(IViewTransitionManager transitionManager)
        {
            if (transitionManager == null)
            {
                throw new ArgumentNullException(nameof(transitionManager));
            }

            this.transitionManager = transitionManager;
        }

        public void Handle(SheetItemSelectedCommand command)
        {
            // Layouts that support sheet images go to the preview; all others go straight to the
            // interactive view.
            if (command.SheetItemCollection.LayoutAttributes.SupportsSheetImages)
            {
                TransitionToPreview(command);
            }
            else
            {
                TransitionToInteractive(command);
            }
        }

		private void TransitionToPreview(SheetItemSelectedCommand command)
		{
            var viewModelStoreKey = ViewModelStore.Save<Func<IPreviewViewModel>>(() => 
				new PreviewViewModel(
                    command.SheetItemCollection, 
					command.Index, 
					command.SheetItem, 
					command.InteractiveViewCapabilities,
					this,
					this)
			);
			transitionManager.TransitionToPreview(viewModelStoreKey, command.Context);
        }

        private void TransitionToInteractive(SheetItemSelectedCommand command)
		{
			// Sibling sheets are reported only for a workbook with at least one sheet; any other
			// item keeps false.
			var hasSiblingSheets = false;
			if (command.SheetItem.IsWorkbook)
            {
                var workbook = command.SheetItem as Domain.Workbook;
                hasSiblingSheets = workbook.Sheets.Count > 0;
            }

			var viewModelStoreKey = ViewModelStore.Save<Func<IInteractiveViewModel>>(() =>
				new InteractiveViewModel(
                    command.SheetItem,
                    command.SheetItemCollection.GetChildSheets(command.SheetItem),
					hasSiblingSheets, 
					command.SheetItemCollection.LayoutAttributes.DisplaysGallery,
					command.InteractiveViewCapabilities)
			);
			transitionManager.TransitionToInteractive(viewModelStoreKey, command.Context);
        }

        public void Handle(DeepLinkCommand command)
        {
			// A deep link opens the interactive view without a sheet item; the view model gets the
			// Uri and the command's reauthentication function instead.
			var viewModelStoreKey = ViewModelStore.Save<Func<IInteractiveViewModel>>(() =>
				new DeepLinkingInteractiveViewModel(
                    command.Uri,
					command.InteractiveViewCapabilities,
                    command.ReauthFunction)
			);
			transitionManager.TransitionToInteractive(viewModelStoreKey, command.Context);
        }

        public void Handle(InteractCommand command)
        {
			var viewModelStoreKey = ViewModelStore.Save<Func<IInteractiveViewModel>>(() =>
				new InteractiveViewModel(
                    command.Sheet,
                    command.Workbook,
                    command.SheetItemCollection,
                    command.HasSiblingSheets,
					command.DisplaysGallery,
					command.InteractiveViewCapabilities)
			);
			transitionManager.TransitionToInteractive(viewModelStoreKey, command.Context);
        }

		public void Handle(LoadOfflineCommand command)
		{
			// Offline viewing stores the sheet item itself rather than a factory.
			var viewModelStoreKey = ViewModelStore.Save<Domain.ISheetItem>(command.Sheet);
			transitionManager.TransitionToOffline(viewModelStoreKey, command.Context);
		}
        public void Handle(SignInSucceededCommand command)
        {
            // Two keys are stored, one for the sheet navigator and one wrapping the already-built
            // session view model, and both go to the single navigator transition.
            var sheetNavigatorViewModelStoreKey = ViewModelStore.Save<Func<ISheetNavigatorViewModel>>(() => 
				new SheetNavigatorViewModel(
                    command.ServerMetadataRepository,
                    this, 
					command.SessionViewModel.InteractiveViewCapabilities)
			);

            var sessionViewModelStoreKey = ViewModelStore.Save<Func<ISessionViewModel>>(() => command.SessionViewModel);
            transitionManager.TransitionToSheetNavigator(sheetNavigatorViewModelStoreKey, sessionViewModelStoreKey, command.Context);
		}
		/// <summary>
		/// These three handlers are not among the interfaces listed on the class, and each performs
		/// the same sign-in transition with the key the command already carries.
		/// </summary>
		public void Handle(SlimAuthLauncherCompletedCommand command)
		{
			transitionManager.TransitionToSignInSlimAuth(command.ViewModelStoreKey, command.Context);
		}

		public void Handle(SlimAuthResetAppCommand command)
		{
			transitionManager.TransitionToSignInSlimAuth(command.ViewModelStoreKey, command.Context);
		}

		public void Handle(SlimAuthSignInSelectedCommand command)
		{
			transitionManager.TransitionToSignInSlimAuth(command.ViewModelStoreKey, command.Context);
		}
    }
}
