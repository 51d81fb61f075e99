namespace Seldavex.Mobile.Core
{
    using System;

    public static class VersionExtensions
    {
        /// <summary>
        /// Unset Build and Revision are -1; replacing them with 0 makes 1.2 equal 1.2.0.0.
        /// </summary>
        public static Version Canonicalize(this Version version)
        {
            return new Version(version.Major, version.Minor,
                version.Build < 0 ? 0 : version.Build,
                version.Revision < 0 ? 0 : version.Revision);
        }
    }
}
