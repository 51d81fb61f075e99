/*
 * Gives an asynchronous list of ISelectAction items to show as choices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seldavex.Mobile.ViewModel
{
    public interface IActionListViewModel
    {
        Task<IReadOnlyList<ISelectAction>> GetActions();
    }
}
