/*
 * Data-free message whose only instance is Singleton, since the constructor is private.
 */
namespace Seldavex.Mobile.ViewModel
{
  public sealed class TestShimShortcutSignOutMessage
  {
    TestShimShortcutSignOutMessage() { }

    public static readonly TestShimShortcutSignOutMessage Singleton =
      new TestShimShortcutSignOutMessage();
  }
}
