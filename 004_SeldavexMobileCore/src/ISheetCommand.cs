/*
 * Two sides of the exchange with a sheet web view. ISheetCommandHandler takes editing, saving,
 * authoring and navigation actions from native code; ISheetCommandReceiver takes results,
 * permission requests and state changes coming back, and its SendSheetCommand is how JavaScript
 * text reaches the page.
 */
using System;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public interface ISheetCommandHandler
    {
        Task Initialize(bool isAuthoringMode);
        void CheckCanEditSheet();
        void CheckAllowSave();
        void CheckAllowSaveAs();
        void LaunchAuthoring();
        void RevertWorkbookChanges();
        void SaveWorkbook();
        void SaveWorkbookAs();
        void SwitchViz(string path);
        bool ProcessCommandFromUrl(string fromUrl, string toUrl, bool isLinkNavigation);
        void FinishAuthoring(string url);
    }

    public interface ISheetCommandReceiver
    {
        /// <summary>
        /// Receives raw JavaScript source: InternalJSApi sends both its helper function definition
        /// and each one-line call to that helper through here.
        /// </summary>
        Task SendSheetCommand(string command);
        void RequestSheetPermission(string command, Action<bool> action);
        void UpdateViewModelCanEditSheet(bool canEdit);
        void UpdateAllowSave(bool allow);
        void UpdateAllowSaveAs(bool allow);
        void LaunchViewDataView(string url);
        void LaunchExportView(string url);
        void OpenExternal(string url);
        void LaunchAuthoring(string url);
        void FinishAuthoring(string url);

        void WorkbookModified(bool modified);
        void WorkbookSaveSucceeded();
        void WorkbookSaveAsSucceeded();
        void WorkbookSaveCancelled();

        void ViewRendered();
        void VizUnhandledException();

        Task AuthenticationRequired(string url);

        void TabSwitched(string tabName);
    }
}
