/*
 * Turns the SAML service entity id from the server settings into an absolute Uri.
 */
using System;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class ServerSettings
    {
        public Uri SamlServiceEntityId { get; }

        public ServerSettings(string samlServiceEntityId, Error[] errors = null)
        {
            // Server errors are checked before the id is parsed.
            errors.ThrowIfPopulated();
            // A null id leaves SamlServiceEntityId null, and a relative string such as "/saml"
            // throws ArgumentOutOfRangeException.
            if (samlServiceEntityId != null)
            {
                Uri serviceEntityId;
                if (Uri.TryCreate(samlServiceEntityId, UriKind.Absolute, out serviceEntityId))
                {
                    SamlServiceEntityId = serviceEntityId;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(samlServiceEntityId), samlServiceEntityId, $"{nameof(samlServiceEntityId)} is not a valid absolute URL");
                }
            }
        }
    }
}
