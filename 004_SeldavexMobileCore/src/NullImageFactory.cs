/*
 * An IImageFactory that does nothing: both load methods return null. The private constructor means
 * no code outside the class can create one, so callers use the static Instance.
 */
using System;
using System.IO;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public sealed class NullImageFactory : IImageFactory
    {
        private NullImageFactory()
        {
        }

        public IImage LoadImageFromFile(string path)
        {
            return null;
        }

        public IImage LoadImageFromStream(Stream stream, DateTimeOffset serverUpdateTime, int scaleFactor)
        {
            return null;
        }

        public static IImageFactory Instance = new NullImageFactory();
    }
}
