/*
 * Describes one selectable action with a caption, a checked state and an async Execute.
 */
using System.Threading.Tasks;

namespace Seldavex.Mobile.ViewModel
{
    public interface ISelectAction
    {
        string Caption { get; }
        bool Checked { get; }
        Task Execute();
    }
}
