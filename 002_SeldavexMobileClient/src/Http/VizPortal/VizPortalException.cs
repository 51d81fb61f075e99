/*
 * An exception that carries the server's error list and a ClientErrorCode, with a message listing
 * each error's code and text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class VizPortalException : Exception
    {
        private readonly ClientErrorCode code;

        /// <summary>
        /// The public setter lets the list be replaced after construction, but Message keeps the
        /// text built from the original list.
        /// </summary>
        public IReadOnlyList<Error> VizPortalErrors { get; set; }

        public VizPortalException(Error vizPortalError, ClientErrorCode errorCode)
            : this (new List<Error>() { vizPortalError }, errorCode)
        { }


        public VizPortalException(IReadOnlyList<Error> vizPortalErrors, ClientErrorCode errorCode)
            : base(CreateMessageString(errorCode, vizPortalErrors))
        {
            this.VizPortalErrors = vizPortalErrors;
            this.code = errorCode;
        }

        public ClientErrorCode Code => code;

        private static string CreateMessageString(ClientErrorCode clientErrorCode, IReadOnlyList<Error> vizPortalErrors)
        {
            var s = new StringBuilder();
            // Two errors give "... error(s): ClientErrorCode=X errors(s)=[code=1, message='a'],
            // code=2, message='b']". An empty list gives no bracket part.
            s.Append($"Vizportal Server returned {vizPortalErrors.Count} error(s):");
            s.Append($" ClientErrorCode={clientErrorCode}");
            var separator = " errors(s)=[";
            foreach (var error in vizPortalErrors)
            {
                s.Append($"{separator}code={error.Code}, message='{error.Message}'");
                separator = "], ";
            }
            if (vizPortalErrors.Count > 0)
            {
                s.Append("]");
            }
            return s.ToString();
        }
    }
}
