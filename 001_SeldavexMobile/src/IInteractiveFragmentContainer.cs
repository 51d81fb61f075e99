/*
 * Lets an interactive fragment tell its host the comments option was selected.
 */
namespace Seldavex.Mobile
{
    public interface IInteractiveFragmentContainer
    {
        void OnCommentsOptionSelected();
    }
}
