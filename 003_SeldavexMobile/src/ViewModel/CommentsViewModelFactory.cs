/*
 * Builds a CommentsViewModel whose repository pairs a caller-chosen comment-fetching strategy with
 * a user-image fetching strategy, which gets a disk cache when a root folder and image factory are
 * given. The singleton keeps the server portal set by Initialize and cleared by Reset. Creation
 * needs that portal and AppState's current server and site ids, or it throws
 * InvalidOperationException.
 */
using System;
using System.IO;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public class CommentsViewModelFactory
	{
		public static readonly CommentsViewModelFactory Singleton = new CommentsViewModelFactory();

		private const string CacheDirectoryName = "cache";
		private const string UserImagesFolderName = "userimages";

		private IServerPortal serverPortal;

		private CommentsViewModelFactory()
		{
		}

		public void Initialize(IServerPortal serverPortal)
		{
			this.serverPortal = serverPortal;
		}

		public void Reset()
		{
			this.serverPortal = null;
		}

		private void ThrowIfUninitialized()
		{
			if (this.serverPortal == null)
				throw new InvalidOperationException($"{nameof(this.serverPortal)} is null");
			if (string.IsNullOrEmpty(AppState.CurrentServerId))
				throw new InvalidOperationException($"{nameof(AppState.CurrentServerId)} is null/empty");
			if (AppState.CurrentSiteId == null)
				throw new InvalidOperationException($"{nameof(AppState.CurrentSiteId)} is null");
		}

		public CommentsViewModel CreateCommentsViewModel(User user, Uri sheetUri, Sheet sheet, string rootFolderPath, IImageFactory imageFactory, Func<IServerPortal, ICommentsFetchingStrategy> createCommentsFetchingStrategy)
		{
			ThrowIfUninitialized();

			// The caller picks the strategy, built on this factory's current portal.
			ICommentsFetchingStrategy fetchingStrategy = createCommentsFetchingStrategy(this.serverPortal);

			var fetchingUserImageStrategy = (IImageFetchingStrategy<User>)new UserImageFetchingStrategy(this.serverPortal);
			// Caching wraps the portal fetch only when the root path is non-empty and imageFactory
			// is not null.
			if (!(String.IsNullOrEmpty(rootFolderPath)) && imageFactory is object)
			{
				var userImageCache = new UserImageCache(imageFactory, CreateUserImageCacheDirectory(rootFolderPath).FolderPath);
				fetchingUserImageStrategy = new CachingUserImageFetchingStrategy(fetchingUserImageStrategy, userImageCache.GetImage, userImageCache.SaveImage);
			}

			var repository = new CommentsRepository(fetchingStrategy, fetchingUserImageStrategy);
			return new CommentsViewModel(user, sheetUri, sheet, repository);
		}

		private static IFolder CreateUserImageCacheDirectory(string rootfolder)
		{
			var cacheDirectoryPath = Path.Combine(rootfolder, CacheDirectoryName);
			// For example, root r, server s1 and site x give r/cache/s1/x/userimages with the
			// platform separator, so each server and site gets its own image cache.
			var folderPath = Path.Combine(cacheDirectoryPath, AppState.CurrentServerId, AppState.CurrentSiteId, UserImagesFolderName);
			var folder = Seldavex.Mobile.Core.FileSystem.RootFolder.GetFolder(folderPath, CreateOption.IfNeeded);
			return folder;
		}
	}
}
