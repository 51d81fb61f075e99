/*
 * Translates domain filter expressions into JSON request filters, forwarding the cases the request
 * supports and ignoring the rest without error.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public class JsonRequestEntityFilterVisitor : FilterExpressionVisitor
    {
        private readonly IJsonFilterExpressionBuilder requestBuilder;

        public JsonRequestEntityFilterVisitor(IJsonFilterExpressionBuilder requestBuilder)
        {
            if (requestBuilder == null)
                throw new ArgumentNullException(nameof(requestBuilder));

            this.requestBuilder = requestBuilder;
        }

        public override void Visit(StringPropertyFilterExpression stringFilter)
        {
            // Only name, group, caption and tag filters are sent; a filter on any other string
            // field is dropped.
            if (stringFilter.Field != FieldIdentifier.Name && stringFilter.Field != FieldIdentifier.Group 
                && stringFilter.Field != FieldIdentifier.Caption && stringFilter.Field != FieldIdentifier.Tag)
            {
                return;
            }

            var jsonKey = stringFilter.Field.ToJsonString();
            // Tags use the Has operator and the other three fields use Equal.
            var jsonOperator = (stringFilter.Field == FieldIdentifier.Tag) ? Operator.Has : Operator.Equal;
            requestBuilder.AddFilter(jsonKey, stringFilter.Value, jsonOperator);
        }

        public override void Visit(WorkbookPropertyFilterExpression workbookFilter)
        {
            // Only a parent-workbook filter is forwarded, as workbookId equal to the referenced
            // workbook's Id.
            if (workbookFilter.Field == FieldIdentifier.Parent)
            {
                requestBuilder.AddFilter("workbookId", workbookFilter.Value.Id, Operator.Equal);
            }
        }
    }
}
