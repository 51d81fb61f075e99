/*
 * Lets the comments fragment ask its host for the current user, sheet and URL.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile
{
    public interface ICommentsFragmentContainer
    {
        User GetCurrentUser();

        Sheet GetCurrentSheet();

        Uri GetCurrentUrl();
    }
}
