/*
 * Pairs a found flag with an item so a cache lookup can report a miss; on a miss, Item holds the
 * type's default.
 */
namespace Seldavex.Mobile.Cache
{
	public sealed class CacheFetchResult<TResult>
	{
		private readonly bool found;

		private readonly TResult item;

		public CacheFetchResult(bool found, TResult item = default(TResult))
		{
			this.found = found;
			this.item = item;
		}

		public bool HasItem
		{
			get
			{
				return this.found;
			}
		}

		public TResult Item
		{
			get
			{
				return this.item;
			}
		}
	}
}
