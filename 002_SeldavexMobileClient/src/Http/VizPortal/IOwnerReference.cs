using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// An interface for model objects which need to inform VizPortal of the owner ID 
    /// and are interested in receiving back a VizPortal API Owner model object.
    /// Use this interface when you expect that we likely already have the User 
    /// loaded in cache.
    /// </summary>
    public interface IOwnerReference
    {
        /// <summary>
        /// Receives the Seldavex system identifier for the user (at the current site)
        /// whose content this object will reference.
        /// </summary>
        int? OwnerIdentifier { get; }

        /// <summary>
        /// Called by VizPortal in response to requests on this object, once OwnerIdentifier
        /// has been set.
        /// </summary>
        /// <param name="owner">Metadata for the user whose identifier was given through OwnerIdentifier</param>
        void SetOwner(User owner);
    }
}
