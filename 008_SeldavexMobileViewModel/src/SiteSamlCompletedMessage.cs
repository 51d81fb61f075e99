/*
 * Data-free signal; the site SAML credential source publishes this single instance.
 */
namespace Seldavex.Mobile.ViewModel
{
  public sealed class SiteSamlCompletedMessage
  {
    SiteSamlCompletedMessage() { }

    public static readonly SiteSamlCompletedMessage Singleton = new SiteSamlCompletedMessage();
  }
}
