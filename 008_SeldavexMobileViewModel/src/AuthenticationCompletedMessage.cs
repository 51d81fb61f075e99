/*
 * Stateless message with one shared instance; the private constructor blocks creating others.
 */
namespace Seldavex.Mobile.ViewModel
{
  public sealed class AuthenticationCompletedMessage
  {
    AuthenticationCompletedMessage() { }

    public static readonly AuthenticationCompletedMessage Singleton = 
      new AuthenticationCompletedMessage();
  }
}
