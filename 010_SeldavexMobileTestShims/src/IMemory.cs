/*
 * Declares one call returning native memory sizes as an unsigned long array.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public interface IMemory
    {
        ulong[] GetNativeMemorySize();
    }
}
