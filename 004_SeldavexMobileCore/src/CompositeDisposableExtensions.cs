/*
 * Lets a CompositeDisposable take a plain callback, wrapped by Disposable.Create so it runs when
 * the composite is disposed.
 */
using System;
using System.Reactive.Disposables;

namespace Seldavex.Mobile.Core
{
    public static class CompositeDisposableExtensions
    {
        public static void Add(this CompositeDisposable self, Action actionToCallOnDispose)
        {
            self.Add(Disposable.Create(actionToCallOnDispose));
        }
    }
}
