/*
 * Declares a test hook with an Id that answers a message and string arguments with a string.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Test.Shims
{
    public interface IShim
    {
        string Id { get; }
        string Action(string message, Dictionary<string,string> args);
    }
}
