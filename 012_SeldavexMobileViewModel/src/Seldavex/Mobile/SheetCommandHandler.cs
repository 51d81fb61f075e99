/*
 * Bridges a sheet web view and the native side in both directions. It sends JavaScript command
 * strings through an ISheetCommandReceiver, and it interprets the URLs the page tries to navigate
 * to. Initialize injects a helper script that defines callObjC, which turns page events into
 * js-objc-bridge navigations, and overrides window.open to navigate to newwindow URLs.
 * ProcessCommandFromUrl decodes those navigations back into receiver calls. Saving disables the
 * workbook-modified callback first and re-enables it when a save succeeds or is cancelled.
 * Event-wiring scripts are virtual properties, so a subclass can replace them.
 */
using System;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
  public class SheetCommandHandler : ISheetCommandHandler
  {
    /// <summary>
    /// Must be assigned before any other member runs. SendCommand and RequestPermission throw
    /// InvalidOperationException when it is null, and the other members call it directly.
    /// </summary>
    public ISheetCommandReceiver SheetCommandReceiver { get; set; }

    // NOTE : Scripts are injected via the virtual properties so that derivations
    //        of SheetCommandHandler can modify and extend base Handler behavior.
    //        Such modifications should be done in rare cases where the commands
    //        need to be updated for different version of Ackbar or Revision.
    //

    protected virtual string LaunchAuthoringScript
    {
      get { return "dojo.publish('onDoLaunchAuthoring');"; }
    }

    protected virtual string LayoutUpdatedScript
    {
      get
      {
        // Subscribes to newLayoutId and reports the sheet name through the bridge as switchTab,
        // which ProcessCommandFromUrl routes to UpdateSheetFromTabSwitch.
        return
@"  dojo.subscribe('newLayoutId', null, function(info) {
    var currentSheetName = info.sheetName;
    if (currentSheetName!==undefined && currentSheetName!==null)
      callObjC('switchTab', currentSheetName);
  });";
      }
    }

    protected virtual string EnableWorkbookModifiedScript
    {
      // Keeps the subscription handle in a page-global variable so DisableWorkbookModifiedScript
      // can unsubscribe it.
      get { return "workbookModifiedHandle = dojo.subscribe('workbookModifiedChanged', null, onWorkbookModified);"; }
    }

    protected virtual string DisableWorkbookModifiedScript
    {
      get { return "dojo.unsubscribe(workbookModifiedHandle);"; }
    }

    /// <summary>
    /// Initialize is the only caller here that awaits the returned task.
    /// </summary>
    private Task SendCommand(string command)
    {
      if (SheetCommandReceiver == null)
      {
        throw new InvalidOperationException("SheetCommandHandler does not have a corresponding SheetCommandReceiver");
      }

      return SheetCommandReceiver.SendSheetCommand(command);
    }

    /// <summary>
    /// Passes the script and a bool callback to the receiver; the Check methods use the callback to
    /// forward the bool to a matching receiver update.
    /// </summary>
    private void RequestPermission(string command, Action<bool> action )
    {
      if (SheetCommandReceiver == null)
      {
        throw new InvalidOperationException("SheetCommandHandler does not have a corresponding SheetCommandReceiver");
      }
      
      SheetCommandReceiver.RequestSheetPermission(command, action);
    }

    public void CheckCanEditSheet()
    {
      // checkAllowAuthoring is defined by the Initialize script, so Initialize must run first. It
      // returns 'false' for story sheets, when authoring is not allowed, in preview or public
      // mode, or when the viewing toolbar disables editing.
      RequestPermission("checkAllowAuthoring();", result => SheetCommandReceiver.UpdateViewModelCanEditSheet(result));
    }

    public void CheckAllowSave()
    {
      RequestPermission("tab.MobileAppHelper.isSaveVisible().toString();", result => SheetCommandReceiver.UpdateAllowSave(result) );
    }

    public void CheckAllowSaveAs()
    {
      RequestPermission("tab.MobileAppHelper.isAllowSaveAs().toString();", result => SheetCommandReceiver.UpdateAllowSaveAs(result));
    }

    public void LaunchAuthoring()
    {
      SendCommand(LaunchAuthoringScript);
    }

    public void RevertWorkbookChanges()
    {
      SendCommand(WrapInMobileHelperCheck("tab.MobileAppHelper.invokeRevert();"));
    }

    public void SaveWorkbook()
    {
      DisableWorkbookModifiedCallback();  // Currently we disable warning since on subsequent saves it is impossible to call disable
                                          // callback point due to timing of the answers.
      string command = WrapInMobileHelperCheck("tab.MobileAppHelper.invokeSave(function() { callObjC('workbookSaveSucceeded', null); }, function() { callObjC('workbookSaveCancelled', null); });");
      // The success and cancel callbacks post workbookSaveSucceeded and workbookSaveCancelled
      // through the bridge. Both handlers re-enable the modified callback.
      SendCommand(command);
    }

    public void SaveWorkbookAs()
    {
      // Only a cancellation callback is supplied. Its message is routed to WorkbookSaveCancelled,
      // which re-enables the modified callback.
      string command = WrapInMobileHelperCheck("tab.MobileAppHelper.invokeSaveAs(null, function() { callObjC('workbookSaveAsCancelled', null); });");
      SendCommand(command);
    }

    public void SwitchViz(string path)
    {
      // Backslashes are escaped before quotes so the backslashes added for quotes are not doubled.
      // Example: a"b\c becomes a\"b\\c inside the double-quoted argument. A null path becomes an
      // empty string.
      string escapedPath = (path ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
      SendCommand(string.Format(@"tab.SessionServerCommands.switchToViz(""{0}"")", escapedPath));
    }

    public async Task Initialize(bool isAuthoring)
    {
      string commands = @"  function callObjC(functionName, args) {
    params = null;
    if (typeof args === 'string')
      params = args;
    else
      params = JSON.stringify(args);
    location.href = 'js-objc-bridge://' + functionName + '?params=' + encodeURIComponent(params);
  };

  function checkAllowAuthoring() {
    if (tsConfig.current_sheet_type === 'story' || !tsConfig.allow_authoring || tsConfig.previewMode || tsConfig.isPublic)
      return 'false';

    if ((typeof tab.ViewingToolbar !== 'undefined') && (typeof tab.ViewingToolbar.isEditDisabled == 'function') && tab.ViewingToolbar.isEditDisabled())
      return 'false';

    return 'true';
  };

  function onWorkbookModified(info) { callObjC('workbookModified', info); }

  function ModifyWindowOpen() {
    window.open = function(aURL, aTarget, sFeatures, aReplace) {
      if (aTarget !== '_parent' &&
          aTarget !== '_self' &&
          aTarget !== '_top' ) {
        location.href = 'newwindow:' + encodeURI(aURL);
      }
    };
  };

  ModifyWindowOpen();

  window.addEventListener('message',function(e) {
    if (e.data === 'seldavex.completed'){
      callObjC('loadCompleted', tsConfig.current_sheet_name); 
    } else if (e.data instanceof Array && e.data[0] === 'seldavex.unhandledException') {
      callObjC('vizerror', e.data[1]); 
    } 
  },false);" + LayoutUpdatedScript;

      await SendCommand(commands);

      // Authoring sessions only; enabling comes after the awaited script that defines
      // onWorkbookModified.
      if (isAuthoring)
      {
        EnableWorkbookModifiedCallback();
      }
    }

    /// <summary>
    /// A true result means the URL was consumed here. False is returned for empty URLs, for
    /// ordinary http(s) pages, and for unknown schemes outside link navigation.
    /// </summary>
    public bool ProcessCommandFromUrl(string fromUrl, string toUrl, bool isLinkNavigation )
    {
      
      if (string.IsNullOrEmpty(toUrl))
      {
        return false;
      }

      // Intent URLs are handled before any unescaping or parsing.
      if (toUrl.StartsWith("intent://", StringComparison.OrdinalIgnoreCase))
      {
        HandleIntentUrl(toUrl);
        return true;
      }

      // Unescaped once here; the handlers below read bridge parameters from this decoded string.
      string unescapedUrl = Uri.UnescapeDataString(toUrl);

      Uri actualUri;

      try
      {
        actualUri = new Uri(unescapedUrl);
      }
      catch (FormatException ex)
      {
        ex.Data.Add("Fromurl", string.Format("{0}", fromUrl));
        ex.Data.Add("ToUrl", string.Format("{0}", toUrl));
        Analytics.Instance.Report(ex, Analytics.SeverityLevel.Error);
        Log.Debug(this, String.Format("Unable to create Uri from {0}.  Current url is {1}", toUrl, fromUrl));
        // A URL that cannot be parsed is reported and still counted as handled.
        return true;
      }

      switch (actualUri.Scheme)
      {
        // New Window signals that the item is a link to an external source 
        // e.g. to download; to a view or workbook; or to a web page
        case "newwindow":
          // Strips the scheme and colon, then unescapes the remainder again to undo the encodeURI
          // applied by the window.open override.
          string newWindowUrl = Uri.UnescapeDataString(unescapedUrl.Remove(0, actualUri.Scheme.Length + 1)); // +1 to include ':'
          // Checked in this order: authoring paths first, then view-data requests with a maxrows=
          // query, then everything else is made absolute and opened externally.
          if (actualUri.AbsolutePath.Contains("/authoring/"))
          {
            LaunchAuthoringUrl(fromUrl, newWindowUrl);
          }
          else if (actualUri.Query.Contains("maxrows="))
          {
            SheetCommandReceiver.LaunchViewDataView(Uri.EscapeUriString(newWindowUrl));
          }
          else
          {
            newWindowUrl = ConstructAbsolutePathIfNeeded(fromUrl, newWindowUrl);
            OpenExternal(newWindowUrl);
          }
          return true;

        case "js-objc-bridge":
          // Hosts are matched in lowercase because System.Uri normalizes the host, so callObjC's
          // 'switchTab' arrives as switchtab. Unmatched hosts are still consumed.
          if (actualUri.Host == "switchtab")
          {
            UpdateSheetFromTabSwitch(unescapedUrl);
          }
          else if (actualUri.Host == "loadcompleted")
          {
            ViewRendered();
          }
          else if (actualUri.Host == "workbookmodified")
          {
            WorkbookModified(unescapedUrl);
          }
          else if (actualUri.Host == "workbooksavesucceeded")
          {
            WorkbookSaveSucceeded();
          }
          else if (actualUri.Host == "workbooksavecancelled")
          {
            WorkbookSaveCancelled();
          }
          else if (actualUri.Host == "workbooksaveassucceeded")
          {
            WorkbookSaveAsSucceeded();
          }
          else if (actualUri.Host == "workbooksaveascancelled")
          {
            WorkbookSaveCancelled();
          }
          else if (actualUri.Host == "vizerror")
          {
            VizUnhandledException(actualUri.Query);
          }
          return true;

        // about: navigations are consumed with no action.
        case "about":
          return true;

        case "mailto":
          OpenExternal(unescapedUrl);
          return true;

        case "http":
        case "https":
          // Downloads and temp files go to the export view. Link taps and maxrows= queries open
          // externally. Sign-in pages trigger authentication. Any other http(s) URL returns false.
          if (actualUri.Query.Contains("download=") || actualUri.AbsolutePath.Contains("/tempfile/"))
          {
            SheetCommandReceiver.LaunchExportView(unescapedUrl);
          }
          else if (isLinkNavigation || actualUri.Query.Contains("maxrows="))
          {
            OpenExternal(unescapedUrl);
          }
          else if (actualUri.AbsolutePath.Contains("/auth/signin") || actualUri.AbsolutePath.Contains("/embeddedAuth.html"))
          {
            RequireAuth(actualUri);
          }
          else
          {
            return false;
          }
          return true;
        default:
          // Unknown schemes open externally only on a link tap; otherwise the method falls through
          // and returns false.
          if (isLinkNavigation)
          {
            OpenExternal(unescapedUrl);
            return true;
          }
          break;
      }

      return false;
    }

    private string ConstructAbsolutePathIfNeeded(string fromUrl, string unescapedUrl)
    {
      try
      {
        if (!unescapedUrl.StartsWith("/"))
        {
          return Uri.UnescapeDataString(new UriBuilder(unescapedUrl).Uri.ToString());
        }
        else if (string.IsNullOrEmpty(fromUrl))
        {
          return unescapedUrl;
        }
        else
        {
          Uri fromUri = new UriBuilder(fromUrl).Uri;
          return Uri.UnescapeDataString(new UriBuilder(fromUri.Scheme, fromUri.Host, fromUri.Port, unescapedUrl).Uri.ToString());
        }
      }
      catch (FormatException ex)
      {
        ex.Data.Add("fromUrl", string.Format("{0}", fromUrl));
        ex.Data.Add("unescapedUrl", string.Format("{0}", unescapedUrl));
        Analytics.Instance.Report(ex, Analytics.SeverityLevel.Error);
        Log.Debug(this, String.Format("Unable to construct absolute path with from {0} and path {1}", fromUrl, unescapedUrl));
      }

      return unescapedUrl;
    }

    public void FinishAuthoring(string url)
    {
      SheetCommandReceiver.FinishAuthoring(url);
    }

    private void UpdateSheetFromTabSwitch(string url)
    {
      int start = url.IndexOf("?params=");
      // Requires the marker after position zero. The sheet name is everything that follows it,
      // already unescaped by ProcessCommandFromUrl.
      if (start > 0)
      {
        string sheetName = url.Substring(start + ("?params=").Length);
        SheetCommandReceiver.TabSwitched(sheetName);
      }
    }

    private void LaunchAuthoringUrl(string originalUrl, string partialUrl)
    {
      // Take the authoring path without its query and put it in place of the views path
      // of the original url, keeping the original url's query.
      string authoringPath = partialUrl.Substring(partialUrl.IndexOf("/authoring"));
      int authoringQueryStart = authoringPath.IndexOf("?");
      if(authoringQueryStart >= 0)
      {
        authoringPath = authoringPath.Remove(authoringQueryStart);
      }
      int viewsPath = originalUrl.IndexOf("/views");
      int urlQueryStart = originalUrl.IndexOf("?");
      if (urlQueryStart < 0)
      {
        urlQueryStart = originalUrl.Length;
      }
      // When /views is missing or lies inside the query, the authoring path is inserted just
      // before the query and replaces nothing.
      if (viewsPath < 0 || viewsPath > urlQueryStart)
      {
        viewsPath = urlQueryStart;
      }
      string authoringUrl = originalUrl.Substring(0, viewsPath) + authoringPath + originalUrl.Substring(urlQueryStart);
      SheetCommandReceiver.LaunchAuthoring(authoringUrl);
    }

    private void WorkbookModified(string url)
    {
      string param = ParamsFromUrl(url);
      // Only the exact text "true" counts as modified. Any other value, or a URL without params,
      // reports false.
      SheetCommandReceiver.WorkbookModified(param == "true");
    }

    private void WorkbookSaveSucceeded()
    {
      // Re-enabled here because SaveWorkbook disabled it before saving.
      EnableWorkbookModifiedCallback();
      SheetCommandReceiver.WorkbookSaveSucceeded();
    }

    private void WorkbookSaveAsSucceeded()
    {
      EnableWorkbookModifiedCallback();
      SheetCommandReceiver.WorkbookSaveAsSucceeded();
    }

    private void WorkbookSaveCancelled()
    {
      EnableWorkbookModifiedCallback();
      SheetCommandReceiver.WorkbookSaveCancelled();
    }

    private void ViewRendered()
    {
      SheetCommandReceiver.ViewRendered();
    }

    private void VizUnhandledException(string exceptionDetails)
    {
      string message = "Unhandled Exception from viz:" + exceptionDetails;
      Log.Warn(this, message);
      SheetCommandReceiver.VizUnhandledException();
    }

    private void RequireAuth(Uri url)
    {
      string path = string.Empty;
      int pathStart = url.Query.IndexOf("?path=");
      if (pathStart >= 0)
      {
        path = url.Query.Substring(pathStart + ("?path=").Length);
      }
      SheetCommandReceiver.AuthenticationRequired(url.Scheme + "://" + url.Host + path);
   }

    public void OpenExternal(string unescapedUrl)
    {
      SheetCommandReceiver.OpenExternal(Uri.EscapeUriString(unescapedUrl));
    }

    private void HandleIntentUrl(string urlString)
    {
      Analytics.Instance.Track(Marker.HandleIntentUrl, "Url", urlString);
      var potentialScheme = urlString;
      var paramList = potentialScheme.Split(';');
      foreach (string param in paramList)
      {
          var keyValuePair = param.Split('=');
          if (keyValuePair.Length == 2 && keyValuePair[0].Equals("scheme", StringComparison.OrdinalIgnoreCase))
          {
            potentialScheme = new System.Text.RegularExpressions.Regex("intent://", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(potentialScheme, keyValuePair[1] + "://");
              break;
          }
      }
      try
      {
        // Receiver failures are logged rather than thrown, so ProcessCommandFromUrl still returns
        // true.
        SheetCommandReceiver.OpenExternal(potentialScheme);
      }
      catch (Exception ex)
      {
        Log.Error(this, "An Exception occurred while handling Intent url {0} : {1}", urlString, ex);
      }
    }

    private static string ParamsFromUrl(string url)
    {
      int start = url.IndexOf("?params=");
      // Unlike UpdateSheetFromTabSwitch, a missing marker returns the whole URL instead of
      // nothing.
      if (start <= 0)
      {
        return url;
      }
      return url.Substring(start + ("?params=").Length);
    }

    private void EnableWorkbookModifiedCallback()
    {
      SendCommand(EnableWorkbookModifiedScript);
    }

    private void DisableWorkbookModifiedCallback()
    {
      SendCommand(DisableWorkbookModifiedScript);
    }

    private static string WrapInMobileHelperCheck(string internalScript)
    {
      // The guard makes the script do nothing when tab.MobileAppHelper is undefined or null.
      return "if (tab.MobileAppHelper !== undefined && tab.MobileAppHelper !== null) {" + internalScript + "} "; 
    }
  }
}
