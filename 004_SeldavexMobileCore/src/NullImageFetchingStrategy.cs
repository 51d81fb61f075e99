using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
	/// <summary>
	/// Null implementation of IImageFetchingStrategy<TItem> interface that has a <see cref="GetImage"/>
	/// method which returns null IImage instances. The singleton can be used with any TItem type.
	/// </summary>
	public sealed class NullImageFetchingStrategy<TItem> : IImageFetchingStrategy<TItem>
	{
		// Singleton/private constructor.
		private NullImageFetchingStrategy()
		{
			// One completed task is built per closed TItem type and returned for every call.
			task = Task.FromResult((IImage) null);
		}

		/// <summary>
		/// Returns a Task that yields a null <see cref="IImage"/> instance.
		/// </summary>
		/// <param name="item">Ignored.</param>
		/// <param name="cancellationToken">Ignored.</param>
		/// <param name="cacheFreshness">Ignored.</param>
		/// <returns>A <see cref="Task{IImage}"/> that yields a null <see cref="IImage"/> instance.</returns>
		public Task<IImage> GetImage(TItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
		{
			// All arguments are ignored; callers always get the same already-completed task with a
			// null result.
			return task;
		}

		// The shared, persistent no-content task.
		private readonly Task<IImage> task;

		/// <summary>
		/// Singleton instance of <see cref="NullImageFetchingStrategy{TItem}"/> type.
		/// </summary>
		public static readonly IImageFetchingStrategy<TItem> Singleton = new NullImageFetchingStrategy<TItem>();
	}
}
