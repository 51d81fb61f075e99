/*
 * Supplies the current interactive view model to whoever holds the provider.
 */
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public interface IInteractiveViewModelProvider
    {
        IInteractiveViewModel GetInteractiveViewModel();
    }
}
