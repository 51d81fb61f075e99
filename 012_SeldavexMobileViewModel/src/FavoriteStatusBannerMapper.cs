/*
 * Maps an exception to banner text: a FavoriteStatusException yields the no-server-connection
 * string, and any other exception, or null, yields the unknown-error string.
 */
using System;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.ViewModel
{
    public static class FavoriteStatusBannerMapper
    {
        public static string MapToBannerMessage(Exception exception) 
        {
            return exception is Seldavex.Mobile.Core.FavoriteStatusException ? Strings.FavoriteNoServerConnectionError : Strings.FavoriteUnknownError;
        }
    }
}
