/*
 * Single reset hook, extended by most of the sign-in fragment container interfaces.
 */
namespace Seldavex.Mobile
{
    public interface IResettableFragmentContainer
    {
        void Reset();
    }
}
