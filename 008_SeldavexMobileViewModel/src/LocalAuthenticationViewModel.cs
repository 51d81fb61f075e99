/*
 * Backs the local username and password prompt by completing a TaskCompletionSource supplied with
 * the credentials request. Before SetResult, Back resolves the task with a going-back result and
 * Cancel cancels it. After SetResult the task is already settled, so the same buttons instead
 * cancel a token carried inside the submitted result and record why. After each Back or Cancel
 * both handlers become no-ops until SetResult installs new ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class LocalAuthenticationViewModel
  {
    private ICredentialStorage credentialStorage;

    public String LastUsername { get;  }

    public Boolean DisableUsernameField { get;  }

    public Boolean RememberMe
    {
      // Reads and writes the credential storage directly, so a change here is visible to anything
      // else reading that storage, such as the RememberMe callback given to LocalAuthenticator.
      get { return credentialStorage.RememberMe; }
      set { credentialStorage.RememberMe = value; }
    }

    public bool RememberMeSupported
    {
      get { return true; }
    }

    public string ServerName { get; }
    public string ServerUri { get; }

    private TaskCompletionSource<AuthInputResult<LocalCredentials>> TaskCompletion { get; }

    private Action backBtnHandling;
    private Action cancelBtnHandling;

    public LocalAuthenticationViewModel(ServerUri serverUri, String username, bool disableUsernameField, ICredentialStorage credentialStorage, TaskCompletionSource<AuthInputResult<LocalCredentials>> taskCompletion )
    {
      if (credentialStorage == null)
        throw new ArgumentNullException(nameof(credentialStorage));
      if (taskCompletion == null)
        throw new ArgumentNullException(nameof(taskCompletion));
      if (serverUri == null)
        throw new ArgumentNullException(nameof(serverUri));

      // Both fields keep their defaults (null and false) when the username is null or empty, so
      // the field is only disabled when there is a name to show.
      if (!string.IsNullOrEmpty(username))
        LastUsername = username;

      if (!string.IsNullOrEmpty(username))
        DisableUsernameField = disableUsernameField;

      ServerName = serverUri.ServerDisplayName;
      ServerUri = serverUri.ToString();

      this.credentialStorage = credentialStorage;
      TaskCompletion = taskCompletion;
      cancelBtnHandling = () => { TaskCompletion.TrySetCanceled(); };
      backBtnHandling = () =>
        { TaskCompletion.TrySetResult(new AuthInputResult<LocalCredentials>(goingBack:true)); };
    }

    public void SetResult(LocalCredentials credentials)
    {
      CancellationTokenSource cts = new CancellationTokenSource();
      AuthInputResult<LocalCredentials> result = new AuthInputResult<LocalCredentials>(credentials,
                                                                                       cts.Token);
      // Back sets AbortLoggingInToServer and Cancel sets AbortAuthenticationProcess, each before
      // cancelling cts, so whoever holds the result can read the reason once the token fires.
      backBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortLoggingInToServer; cts.Cancel(); };
      cancelBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortAuthenticationProcess; cts.Cancel(); };
      // TrySetResult does nothing if the task already finished, for example after Cancel, but the
      // handlers above are replaced regardless.
      TaskCompletion.TrySetResult(result);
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
  }
}
