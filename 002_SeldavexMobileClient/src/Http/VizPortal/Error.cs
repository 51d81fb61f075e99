/*
 * Carries one server error as a message and a numeric code, and lets result constructors turn a
 * non-empty error array into an exception. ThrowIfPopulated passes the whole array to a mapper.
 * Without a mapper it uses one that wraps the errors in a VizPortalException with ClientErrorCode
 * value 0. A null or empty array throws nothing, and neither does a mapper that returns null.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class Error
    {
        private readonly string message;
        private readonly int code;

        public Error(string message, int code)
        {
            this.message = message;
            this.code = code;
        }

        public String Message  => message;
        public int Code => code;
    }

    public static class ErrorExtension
    {
        private static readonly Func<IReadOnlyList<Error>, Exception> nullVizPortalErrorCodeMapper =
            (e) => new VizPortalException(e, 0);

        public static void ThrowIfPopulated(this Error[] errors, Func<IReadOnlyList<Error>, Exception> errorCodeMapper = null)
        {
            if (errorCodeMapper == null)
                errorCodeMapper = nullVizPortalErrorCodeMapper;

            if (errors != null && errors.Length > 0)
            {
                var exception = errorCodeMapper(errors);
                if (exception != null)
                    throw exception;
            }
        }
    }
}
