/*
 * Holds managed, native and virtual memory sizes, all zero until set, and turns them into JSON
 * replies for the memory shim.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public sealed class MemoryInformation
    {
        public long ManagedMemory = 0;
        public ulong NativeMemory = 0;
        public ulong VirtualMemory = 0;

        public static string SerializeMemoryData(MemoryInformation data) {
            return JsonSerializer.FileSerializer(data);
        }
    }
}
