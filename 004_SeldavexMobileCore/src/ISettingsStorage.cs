/*
 * Typed key-value settings store; Get takes a fallback default, and Remove takes a key.
 */
namespace Seldavex.Mobile.Core
{
    public interface ISettingsStorage
    {
        void Set<T> (string key, T value);

        T Get<T> (string key, T defaultValue);

        void Remove (string key);
    }
}
