/*
 * Drives a web-view SAML sign-in and settles the request's TaskCompletionSource with the final
 * URI, an exception, a going-back result or cancellation. SamlStatusForUrl classifies each URL as
 * success, failure or neither. Back and Cancel work in two phases: before SetResult they settle
 * the task directly, and afterwards they cancel a token inside the submitted result and record a
 * cancellation reason. After each Back or Cancel both handlers become no-ops until SetResult
 * installs new ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class SamlAuthenticationViewModel : IWebViewAuthViewModel
  {
    const String SamlSuccessUrlFragment = "/auth/saml_success";
    const String SamlFailureUrlFragment = "/auth/saml_failure";
    
    private ServerUri serverUri;

    public string ServerName
    {
      get { return serverUri.ServerDisplayName; }
    }

    public string ServerUrl
    {
      get { return serverUri.ToString(); }
    }

    public Uri PreauthenticationUrl { get; }

    /// <summary>
    /// The TaskCompletionSource associated with this request, which should be
    /// resolved with the <see cref="System.Uri"/> that the user successfully authenticated with.
    /// </summary>
    private TaskCompletionSource<AuthInputResult<Uri>> TaskCompletion { get; }

    private Action backBtnHandling = () => { };
    private Action cancelBtnHandling = () => { };

    public SamlAuthenticationViewModel(ServerUri serverUri, Uri preauthenticationUrl, TaskCompletionSource<AuthInputResult<Uri>> taskCompletion)
    {
      if (serverUri == null)
        throw new ArgumentNullException(nameof(serverUri));
      if (preauthenticationUrl == null)
        throw new ArgumentNullException(nameof(preauthenticationUrl));
      if (taskCompletion == null)
        throw new ArgumentNullException(nameof(taskCompletion));

      this.serverUri = serverUri;
      PreauthenticationUrl = preauthenticationUrl;
      TaskCompletion = taskCompletion;
      backBtnHandling = () => { TaskCompletion.TrySetResult(new AuthInputResult<Uri>(goingBack: true)); };
      cancelBtnHandling = () => { TaskCompletion.TrySetCanceled(); };
    }

    public SamlUrlStatus SamlStatusForUrl(Uri requestUri)
    {
      if (requestUri != null && requestUri.IsAbsoluteUri)
      {
        if (requestUri.AbsoluteUri.Contains(SamlSuccessUrlFragment))
          return SamlUrlStatus.Success;
        if (requestUri.AbsoluteUri.Contains(SamlFailureUrlFragment))
          return SamlUrlStatus.Failure;
      }
      return SamlUrlStatus.None;
    }

    public void SetResult(Uri requestUri)
    {
      CancellationTokenSource cts = new CancellationTokenSource();
      AuthInputResult<Uri> result = new AuthInputResult<Uri>(requestUri, cts.Token);
      // Back sets AbortLoggingInToServer and Cancel sets AbortAuthenticationProcess before
      // cancelling cts.
      backBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortLoggingInToServer; cts.Cancel(); };
      cancelBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortAuthenticationProcess; cts.Cancel(); };
      TaskCompletion.TrySetResult(result);
    }

    /// <summary>
    /// Does nothing if the task is already settled, and it leaves the back and cancel handlers
    /// unchanged.
    /// </summary>
    public void SetException(Exception e)
    {
      TaskCompletion.TrySetException(e);
    }

    public void Cancel()
    {
      cancelBtnHandling();
      ClearCancelAndBackHandling();
    }

    public void Back()
    {
      backBtnHandling();
      ClearCancelAndBackHandling();
    }

    private void ClearCancelAndBackHandling()
    {
      cancelBtnHandling = () => { };
      backBtnHandling = () => { };
    }
    
    /// <summary>
    /// Returns the server URI, not the pre-authentication URL.
    /// </summary>
    public Uri GetOriginalUri()
    {
      return serverUri;
    }
  }
}
