/*
 * Holds the server's error array and exposes it read-only; a null array stays null and nothing is
 * thrown here.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class ErrorResult
    {
        private readonly Error[] errors;
        public ErrorResult(Error[] errors)
        {
            this.errors = errors;
        }

        public IReadOnlyList<Error> Errors => errors;
    }
}
