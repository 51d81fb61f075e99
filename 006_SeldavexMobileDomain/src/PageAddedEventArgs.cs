/*
 * Immutable record of one added page: its starting index and the number of items it holds.
 */
namespace Seldavex.Mobile.Domain
{
    public sealed class PageAddedEventArgs
    {
        private readonly int startIndex;
        private readonly int count;

        public PageAddedEventArgs(int startIndex, int count)
        {
            this.startIndex = startIndex;
            this.count = count;
        }

        public int StartIndex { get { return startIndex; } }
        public int Count { get { return count; } }
    }
}
