/*
 * Data-free message with a single shared instance; the constructor is private.
 */
namespace Seldavex.Mobile.ViewModel
{
  public sealed class TestShimShortcutSignInMessage
  {
    TestShimShortcutSignInMessage() { }

    public static readonly TestShimShortcutSignInMessage Singleton =
      new TestShimShortcutSignInMessage();
  }
}
