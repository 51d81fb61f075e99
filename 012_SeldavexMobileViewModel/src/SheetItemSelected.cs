/*
 * Holds immutable message objects for navigation, sign-in, deep-link, interaction and offline-load
 * steps. Each one copies its constructor arguments into get-only properties. SelectedFavoritesData
 * is the exception, because its child index can be changed later. No constructor here checks its
 * arguments, so any reference property may be null.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public sealed class SheetItemSelectedCommand
    {
        /// <summary>
        /// Each argument maps directly to the property of matching meaning, with selectedIndex
        /// becoming Index and selectedSheetItem becoming SheetItem.
        /// </summary>
        public SheetItemSelectedCommand(int selectedIndex, ISheetItem selectedSheetItem, SheetItemCollection sheetItemCollection, IViewTransitionContext context, InteractiveViewCapabilities interactiveViewCapabilities)
        {
            Index = selectedIndex;
            SheetItem = selectedSheetItem;
            SheetItemCollection = sheetItemCollection;
            Context = context;
            InteractiveViewCapabilities = interactiveViewCapabilities;
        }

        public int Index { get; }

        public ISheetItem SheetItem { get; }

        public SheetItemCollection SheetItemCollection { get; }

        public IViewTransitionContext Context { get; }

        public InteractiveViewCapabilities InteractiveViewCapabilities { get; }
    }

    public sealed class SignInSucceededCommand
    {
        /// <summary>
        /// Only the repository, the session view model and the context are stored in properties.
        /// </summary>
        public SignInSucceededCommand(IServerMetadataRepository serverMetadataRepository, ISessionViewModel sessionViewModel, IViewTransitionContext context, bool deferLoad = false)
        {
            ServerMetadataRepository = serverMetadataRepository;
            SessionViewModel = sessionViewModel;
            Context = context;
        }

        public IServerMetadataRepository ServerMetadataRepository { get; }

        public ISessionViewModel SessionViewModel { get; }

        public IViewTransitionContext Context { get; }
    }

    public sealed class DeepLinkCommand
    {
        /// <summary>
        /// The Uri and Context are stored as given; the two remaining properties are copied from
        /// the dependency object when one is supplied.
        /// </summary>
        public DeepLinkCommand(System.Uri uri, DeepLinkingDependency deepLinkingDependency, IViewTransitionContext context)
        {
            Uri = uri;
            // Without a dependency, InteractiveViewCapabilities and ReauthFunction both stay null,
            // so consumers need to check them before use.
            if (deepLinkingDependency != null)
            {
                InteractiveViewCapabilities = deepLinkingDependency.ViewCapabilities;
                ReauthFunction = deepLinkingDependency.ReauthFunc;
            }
            Context = context;
        }

        public System.Uri Uri { get; }

        public InteractiveViewCapabilities InteractiveViewCapabilities { get; }

        /// <summary>
        /// The delegate takes a cancellation token and returns a Task that the caller can await.
        /// </summary>
        public System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> ReauthFunction { get; }

        public IViewTransitionContext Context { get; }
    }

    public sealed class InteractCommand
    {
        /// <summary>
        /// The selectedSheet argument fills the Sheet property, and the two flags are stored
        /// unchanged.
        /// </summary>
        public InteractCommand(Sheet selectedSheet, Workbook workbook, SheetItemCollection sheetItemCollection, InteractiveViewCapabilities interactiveViewCapabilities, bool hasSiblingSheets, bool displaysGallery, IViewTransitionContext context)
        {
            Sheet = selectedSheet;
            Workbook = workbook;
            SheetItemCollection = sheetItemCollection;
            this.InteractiveViewCapabilities = interactiveViewCapabilities;
            HasSiblingSheets = hasSiblingSheets;
            DisplaysGallery = displaysGallery;
            Context = context;
        }

        public Sheet Sheet { get; }

        public Workbook Workbook { get; }

        public int SelectedChildSheetIndex { get; }

        public SheetItemCollection SheetItemCollection { get; }

        public InteractiveViewCapabilities InteractiveViewCapabilities { get; }

        public bool HasSiblingSheets { get; }

        public bool DisplaysGallery { get; }

        public IViewTransitionContext Context { get; }
    }

    public sealed class LoadOfflineCommand
    {
        /// <summary>
        /// The sheet argument is typed as ISheetItem, not Sheet, so any sheet item can be passed.
        /// </summary>
        public LoadOfflineCommand(ISheetItem sheet, IViewTransitionContext context)
        {
            Sheet = sheet;
            Context = context;
        }

        public ISheetItem Sheet { get; }

        public IViewTransitionContext Context { get; }
    }

    /// <summary>
    /// Unlike the commands, this is a data holder whose child index remains writable after
    /// construction.
    /// </summary>
    public sealed class SelectedFavoritesData
    {
        public SelectedFavoritesData(int selectedFavoriteIndex, ISheetItem selectedSheetItem, SheetItemCollection sheetItemCollection,
            int selectedChildIndex)
        {
            SelectedFavoriteIndex = selectedFavoriteIndex;
            SheetItem = selectedSheetItem;
            SheetItemCollection = sheetItemCollection;
            SelectedChildIndex = selectedChildIndex;
        }

        public int SelectedFavoriteIndex { get; }

        public ISheetItem SheetItem { get; }

        public SheetItemCollection SheetItemCollection { get; }

        /// <summary>
        /// The public setter lets callers change the selected child index on an existing object.
        /// </summary>
        public int SelectedChildIndex { get; set; }
    }
}
