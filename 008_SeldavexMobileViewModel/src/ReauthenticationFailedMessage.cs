/*
 * Data-free message with one shared instance; the private constructor blocks others.
 */
namespace Seldavex.Mobile.ViewModel
{
  public sealed class ReauthenticationFailedMessage
  {
    ReauthenticationFailedMessage() { }

    public static readonly ReauthenticationFailedMessage Singleton =
      new ReauthenticationFailedMessage();
  }
}
