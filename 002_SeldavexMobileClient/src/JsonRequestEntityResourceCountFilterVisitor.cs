/*
 * Visitor for resource count requests that hands string and workbook property filters to the base
 * visitor only when their field differs from the field being counted, so a field's own filter does
 * not narrow its counts.
 */
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary> Excludes filters that match the current field being filtered. Used when getting counts of resources. </summary>
    public sealed class JsonRequestEntityResourceCountFilterVisitor : JsonRequestEntityFilterVisitor
    {
        private readonly FieldIdentifier currentField;

        public JsonRequestEntityResourceCountFilterVisitor(IJsonFilterExpressionBuilder requestBuilder, FieldIdentifier currentField)
            : base(requestBuilder)
        {
            this.currentField = currentField;
        }
        
        public override void Visit(StringPropertyFilterExpression stringFilter)
        {
            // For example, when counting ProjectName, a ProjectName filter is skipped and filters
            // on other fields are kept.
            if (currentField != stringFilter.Field)
                base.Visit(stringFilter);
        }

        public override void Visit(WorkbookPropertyFilterExpression workbookFilter)
        {
            if (currentField != workbookFilter.Field)
                base.Visit(workbookFilter);
        }
    }
}
