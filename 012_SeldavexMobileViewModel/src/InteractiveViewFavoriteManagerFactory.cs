/*
 * Holds a process-wide factory that must be given a server portal and a favorite service before it
 * can build favorite managers. Initialize stores both dependencies, Reset clears them, and
 * CreateFavoriteManager checks that both are set before passing them to a new manager. Each
 * manager keeps the dependencies it was built with, even after a later Reset or re-Initialize.
 * Every call creates a separate manager with its own pending-task table and sheet cache.
 */
using System;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// Used to create new instances of the <see cref="InteractiveViewFavoriteManager"/> class.
  /// </summary>
  public class InteractiveViewFavoriteManagerFactory
  {
    /// <summary>
    /// The singleton instance of the <see cref="InteractiveViewFavoriteManagerFactory"/>.
    /// </summary>
    public static readonly InteractiveViewFavoriteManagerFactory Singleton = new InteractiveViewFavoriteManagerFactory();

    /// <summary>
    /// Both fields start null and become null again after Reset. Only Initialize sets them, and
    /// always together.
    /// </summary>
    private IFavoriteStatusService favoriteStatusService;
    private IServerPortal serverPortal;

    /// <summary>
    /// Construct a new <see cref="InteractiveViewFavoriteManagerFactory"/> instance.
    /// </summary>
    private InteractiveViewFavoriteManagerFactory()
    {
    }

    /// <summary>
    /// Initializes the <see cref="InteractiveViewFavoriteManagerFactory"/> with the specified parameters.
    /// </summary>
    /// <param name="serverPortal">The <see cref="IServerPortal"/> which hosts the interactive views being managed.</param>
    /// <param name="favoriteStatusService">The <see cref="IFavoriteStatusService"/> used to manage view favorite status.</param>
    /// <exception cref="ArgumentNullException">Thrown when any of the parameters is <c>null</c>.</exception>
    public void Initialize(IServerPortal serverPortal, IFavoriteStatusService favoriteStatusService)
    {
      // Both arguments are checked before either is assigned, so a failing call leaves the earlier
      // values in place.
      if (serverPortal == null)
      {
        throw new ArgumentNullException(nameof(serverPortal));
      }
      if (favoriteStatusService == null)
      {
        throw new ArgumentNullException(nameof(favoriteStatusService));
      }
      this.serverPortal = serverPortal;
      this.favoriteStatusService = favoriteStatusService;
    }

    /// <summary>
    /// Resets the <see cref="InteractiveViewFavoriteManagerFactory"/>, preventing it from creating new
    /// <see cref="InteractiveViewFavoriteManager"/> instances until <see cref="Initialize(IServerPortal, IFavoriteStatusService)"/>
    /// is called to specify new valid parameters.
    /// </summary>
    public void Reset()
    {
      // Managers created earlier keep working, since they hold their own references.
      this.serverPortal = null;
      this.favoriteStatusService = null;
    }

    /// <summary>
    /// Throws InvalidOperationException naming the first missing dependency; the portal is checked
    /// first.
    /// </summary>
    private void ThrowIfUninitialized()
    {
      if (serverPortal == null)
      {
        throw new InvalidOperationException($"{nameof(serverPortal)} is null");
      }
      if (favoriteStatusService == null)
      {
        throw new InvalidOperationException($"{nameof(favoriteStatusService)} is null");
      }
    }

    /// <summary>
    /// Creates and returns a new <see cref="InteractiveViewFavoriteManager"/> instance.
    /// </summary>
    public InteractiveViewFavoriteManager CreateFavoriteManager()
    {
      ThrowIfUninitialized();
      // Arguments are passed in the manager constructor's order, service first and portal second.
      return new InteractiveViewFavoriteManager(favoriteStatusService, serverPortal);
    }
  }
}
