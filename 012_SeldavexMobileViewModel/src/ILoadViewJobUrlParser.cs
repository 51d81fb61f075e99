/*
 * Turns a URL into an ILoadViewJob that can then be run.
 */
using System;

namespace Seldavex.Mobile.ViewModel
{
    public interface ILoadViewJobUrlParser
    {
        ILoadViewJob TryParse(Uri url);
    }
}
