/*
 * Disposable image that can be saved to a path, resized to fit, and queried for disposal.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public interface IImage : IDisposable
    {
        DateTimeOffset ServerUpdateTime { get; }

        void Save(string path);
        IImage FitTo(int width, int height);

        bool IsDisposed { get; }
    }
}
