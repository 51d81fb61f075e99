/*
 * Receives exceptions raised during authentication through a single callback.
 */
using System;

namespace Seldavex.Mobile.Client
{
    public interface IAuthenticationErrorObserver
    {
        void OnError(Exception error);
    }
}
