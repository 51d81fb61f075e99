/*
 * Assembles a gallery session from a JSON data file source: portal data, a favorite status service
 * and an image-fetching strategy feed a metadata repository. That repository backs one session
 * view model tied to a localhost server URI. Start returns the same observable every time, and it
 * emits that one instance built in the constructor and then completes.
 */
using System;
using System.Reactive.Linq;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class SlimAppGallerySession : IAppSession
  {
    private readonly IObservable<ISessionViewModel> sessionViewModel;
    public SlimAppGallerySession(IImageFactory imageFactory, Func<IFile> getJsonDataFile)
    {
      if (imageFactory == null)
      {
        throw new ArgumentNullException(nameof(imageFactory));
      }

      if (getJsonDataFile == null)
      {
        throw new ArgumentNullException(nameof(getJsonDataFile));
      }

      var portalData = new SlimGalleryPortalServerData(getJsonDataFile);
      var favoriteStatusService = new GalleryFavoriteStatusService();
      var metadataRepository = new SlimGalleryServerMetadataRepository(portalData, new GalleryImageFetchingStrategy(imageFactory), favoriteStatusService);

      // The server name is replaced with the GalleryName resource string; the remaining
      // connection-info and view-model arguments are null.
      sessionViewModel = Observable.Return(new SlimSessionViewModel(new ServerPortalConnectionInfo(new AuthInfo(),new ServerUri("localhost"),null, null, null, null),
                                          metadataRepository, InteractiveViewCapabilitiesFactory.DefaultCapabilitiesInstance, null, null)
                                                  { ServerName =  Strings.GalleryName });

    }
    public IObservable<ISessionViewModel> Start()
    {
      return sessionViewModel;
    }
  }
}
