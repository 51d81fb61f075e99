/*
 * Describes a handler that takes one command of type T and returns nothing.
 */
namespace Seldavex.Mobile.ViewModel
{
    public interface ICommandHandler<T>
    {
        void Handle(T command);
    }
}
