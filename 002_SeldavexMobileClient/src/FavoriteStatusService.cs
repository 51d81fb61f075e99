/*
 * Answers and changes whether a sheet item is a favorite, using one favorite id list that is
 * fetched from the server portal and held through an ItemCache. The list lives in a local captured
 * by the constructor's three delegates. They read it, fill it from the server, and clear it on
 * Reset, so the next read fetches again. Setting a status loads the list first, then updates the
 * server, and changes the local list only if that succeeds. Client failures surface as
 * FavoriteStatusException.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Cache;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// A simple favorite status service.
	/// </summary>
	public sealed class FavoriteStatusService : IFavoriteStatusService
	{
		private readonly IServerPortal serverPortal;

		private readonly ItemCache<IFavoriteIdentifierList> favoriteListCache;

		public FavoriteStatusService(IServerPortal serverPortal)
		{
			if (serverPortal == null)
			{
				throw new ArgumentNullException("serverPortal");
			}

			this.serverPortal = serverPortal;

			// Null means not yet fetched, so the lookup reports a miss until the populate delegate
			// stores the server's list.
			IFavoriteIdentifierList favoriteIdentifierList = null;

			this.favoriteListCache = ItemCache.Create<IFavoriteIdentifierList>(
				() => new CacheFetchResult<IFavoriteIdentifierList>(favoriteIdentifierList != null,
					favoriteIdentifierList),
				async cancellationToken =>
				{
					favoriteIdentifierList =
						await this.serverPortal.GetFavoriteIdentifierList(cancellationToken);
				},
				() =>
				{
					favoriteIdentifierList = null;
				});
		}

		public async Task<bool> GetFavoriteStatus(ISheetItem item, CancellationToken cancellationToken)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			cancellationToken.ThrowIfCancellationRequested();

			var favoriteIdentifierList = await GetFavoriteIdentifierList();
			return favoriteIdentifierList.IsFavorite(item);
		}

		public async Task SetFavoriteStatus(ISheetItem item, bool isFavorite, CancellationToken cancellationToken)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			cancellationToken.ThrowIfCancellationRequested();

			var favoriteIdentifierList = await GetFavoriteIdentifierList();

			try
			{
				// The caller's token is only checked up front; the server update itself runs
				// without cancellation.
				await this.serverPortal.UpdateFavorite(item, isFavorite, CancellationToken.None);
			}
			catch (ClientException ex)
			{
				throw new FavoriteStatusException("Failed to update favorite identifier list", ex);
			}

			favoriteIdentifierList.SetFavoriteStatus(item, isFavorite);
		}

		private async Task<IFavoriteIdentifierList> GetFavoriteIdentifierList()
		{
			try
			{
				return await this.favoriteListCache.GetObservable();
			}
			catch (ClientException ex)
			{
				throw new FavoriteStatusException("Failed to get favorite identifier list", ex);
			}
		}

		public void Reset()
		{
			this.favoriteListCache.Reset();
		}
	}
}
