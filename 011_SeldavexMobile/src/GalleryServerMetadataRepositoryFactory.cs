/*
 * Builds a GalleryServerMetadataRepository from Android-specific parts: gallery data read from a
 * JSON file in the app assets, an image fetching strategy backed by an Android image factory, and
 * a favorite status service. Each call creates new instances of all of them, and nothing is cached
 * between calls.
 */
using Android.Content;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile
{
	public static class GalleryServerMetadataRepositoryFactory
	{

		/// <summary>
		/// The path is relative to the assets root, and only the "en" folder is read.
		/// </summary>
		private const string GalleryDataJSONFile = "Gallery/en/GalleryData.json";

		public static IServerMetadataRepository GetGalleryServerMetadataRepository(Context context)
		{

			// Android specific Strategy for getting file assets.
			AssetsFileFactory assetsFileFactory = new AssetsFileFactory(context);

			// Gallery Server Data
			GalleryPortalServerData galleryPortalServerData = new GalleryPortalServerData(
				GalleryDataJSONFile, assetsFileFactory
			);

			// Android Specific Strategy for getting image assets.
			AndroidPicassoImageFactory androidPicassoImageFactory = new AndroidPicassoImageFactory(context);
			GalleryImageFetchingStrategy galleryImageFetchingStrategy = new GalleryImageFetchingStrategy(
				androidPicassoImageFactory
			);

			GalleryFavoriteStatusService galleryFavoriteStatusService = new GalleryFavoriteStatusService();

			return new GalleryServerMetadataRepository(
					galleryPortalServerData,
					galleryImageFetchingStrategy,
					galleryFavoriteStatusService
			);
		}
	}
}
