using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Sample implementation of <see cref="IActionListViewModel"/> that accepts a function to return the list of <see cref="ISelectAction"/>s.
    /// </summary>
    public sealed class ActionsViewModel : IActionListViewModel
    {
        /// <summary>
        /// Actions are fetched by calling the function each time GetActions is used, so the list
        /// can differ between calls.
        /// </summary>
        public ActionsViewModel(Func<Task<IReadOnlyList<ISelectAction>>> getActions)
        {
            if (getActions == null)
                throw new ArgumentNullException(nameof(getActions));

            this.getActions = getActions;
        }
        
        public Task<IReadOnlyList<ISelectAction>> GetActions()
        {
            return this.getActions();
        }

        readonly Func<Task<IReadOnlyList<ISelectAction>>> getActions;
    }
}
