/*
 * Replaces the base handler's dojo publish/subscribe scripts with calls on tab.AckbarEventsHelper,
 * while keeping the same bridge messages and save flow.
 */
namespace Seldavex.Mobile
{
  public class SheetCommandHandlerV24 : SheetCommandHandler
  {
    protected override string LaunchAuthoringScript
    {
      get { return "tab.AckbarEventsHelper.get().onAuthoringLaunchRequested();"; }
    }

    protected override string LayoutUpdatedScript
    {
      get
      {
        // The listener receives its argument as an array, so the first element is unwrapped before
        // the sheet name is read.
        return
@"  tab.AckbarEventsHelper.get().add_newLayoutId(function(info) {
    info = info[0];
    var currentSheetName = info.sheetName;
    if (currentSheetName!==undefined && currentSheetName!==null)
      callObjC('switchTab', currentSheetName);
  });";
      }
    }

    protected override string EnableWorkbookModifiedScript
    {
      get { return "tab.AckbarEventsHelper.get().add_workbookModifiedChanged(onWorkbookModified);"; }
    }

    protected override string DisableWorkbookModifiedScript
    {
      // Removes the same onWorkbookModified function that the enable script added, so no handle
      // variable is needed.
      get { return "tab.AckbarEventsHelper.get().remove_workbookModifiedChanged(onWorkbookModified);"; }
    }
  }
}
