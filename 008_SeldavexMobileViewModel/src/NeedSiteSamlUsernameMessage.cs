using System.Threading.Tasks;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// Published to ask the user for a site SAML username; the receiver must resolve TaskCompletion,
  /// or the awaiting authenticator never continues.
  /// </summary>
  public sealed class NeedSiteSamlUsernameMessage
  {
    /// <summary>
    /// The TaskCompletionSource associated with this message, which should be
    /// resolved with the login (AuthInputResult.Value) that the user entered.
    /// The String is the fully resolved UPN with an '@' representing the username
    /// portion of the UPN entered.
    /// </summary>
    public TaskCompletionSource<AuthInputResult<string>> TaskCompletion { get; }

    /// <summary>
    /// The URI for the server *only* (which should be resetting on Resolver), with no
    /// additional path/segements or query strings (DO NOT pass a SAML URL here).
    /// This URI is used by observers to display the correct server URL prefix to the domain name.
    /// </summary>
    public ServerUri ServerUri { get; }

    public NeedSiteSamlUsernameMessage(ServerUri serverUri, TaskCompletionSource<AuthInputResult<string>> taskCompletion)
    {
      ServerUri = serverUri;
      TaskCompletion = taskCompletion;
    }
  }
}
