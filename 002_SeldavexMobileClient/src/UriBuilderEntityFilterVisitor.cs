/*
 * Turns filter expressions into URI query parameters, but only for project name string filters,
 * which append a project pair carrying the filter value.
 */
using System;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary> Visitor of filters that allowing handles specific filter cases. </summary>
    public class UriBuilderEntityFilterVisitor : FilterExpressionVisitor
    {
        private readonly UriBuilder requestBuilder;

        public UriBuilderEntityFilterVisitor(UriBuilder requestBuilder)
        {
            if (requestBuilder == null)
            {
                throw new ArgumentNullException(nameof(requestBuilder));
            }

            this.requestBuilder = requestBuilder;
        }

        public override void Visit(StringPropertyFilterExpression stringFilter)
        {
            // A string filter on any other field adds nothing to the request.
            if (stringFilter.Field == FieldIdentifier.ProjectName)
            {
                requestBuilder.AppendNameValuePairToQuery("project", stringFilter.Value);
            }
        }
    }
}
