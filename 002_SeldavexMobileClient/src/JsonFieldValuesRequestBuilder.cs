/*
 * Builds the JSON body for a getFieldValues request: the constructor fixes the field and resource
 * type, SetLabelMatchText, SetPage and SetCountFilter optionally add parameters, and ToString
 * assembles them. SetCountFilter turns a query and sheet set into a filter property named
 * resourceCountFilter through JsonFilterExpressionBuilder.
 */
using System;
using System.Xml;
using Seldavex.Mobile.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Seldavex.Mobile.Client
{
    public class JsonFieldValuesRequestBuilder : JsonRequestBuilder
    {
        private readonly FieldIdentifier field;

        /// <summary>
        /// Kept for the builder's lifetime, so calling SetCountFilter twice appends the favorite,
        /// recent and visitor clauses again, while SetSearch replaces the earlier search clause.
        /// </summary>
        readonly JsonFilterExpressionBuilder filterBuilder = new JsonFilterExpressionBuilder("resourceCountFilter");
        readonly JProperty resourceType;
        JProperty labelMatchText;
        JProperty resourceCountFilter;

        public JsonFieldValuesRequestBuilder(FieldIdentifier field, ResourceType resourceType)
            : base("getFieldValues")
        {
            this.field = field;
            // Created at construction, so the resource type is always present in the parameters.
            this.resourceType = new JProperty("resourceType", resourceType.ToJsonString());
        }

        public void SetLabelMatchText(string labelMatchText)
        {
            this.labelMatchText = new JProperty("labelMatchText", labelMatchText);
        }

        public void SetCountFilter(Query query, SheetItemSet sheetItemSet)
        {
            // A null query or a null or whitespace-only search adds no matches clause.
            if(query != null && !string.IsNullOrWhiteSpace(query.Search))
                filterBuilder.SetSearch(query.Search);

            var isFavorite = sheetItemSet == SheetItemSet.Favorites;
            var isRecent = sheetItemSet == SheetItemSet.Recents;
            // Only the Favorites and Recents sets add an equals-true clause; any other set adds
            // none.
            if (isFavorite)
                filterBuilder.AddFilter("isFavorite", true, Operator.Equal);
            if (isRecent)
                filterBuilder.AddFilter("isRecent", true, Operator.Equal);

            // The visitor adds clauses derived from the query for this field; a null query is
            // skipped.
            query?.Accept(new JsonRequestEntityResourceCountFilterVisitor(filterBuilder, field));

            // Stays null when no clause was ever added, so ToString then leaves the filter out.
            resourceCountFilter = filterBuilder.GetFilter();
        }

        /// <summary>
        /// Creates a string representation of this query with request paramteres added.
        /// </summary>
        /// <returns>A string representation of this query with request parameters added.</returns>
        public override string ToString()
        {
            var request = new JObject( Method );

            var parameters = new JObject( new JProperty( "field", field.ToJsonString() ) );
            if( labelMatchText != null )
            {
                parameters.Add( labelMatchText );
            }
            // Set only through the base SetPage; if that was never called, no page parameter is
            // sent.
            if( page != null )
            {
                parameters.Add( new JProperty( "page", page ) );
            }
            if( resourceCountFilter != null )
            {
                parameters.Add( resourceCountFilter );
            }

            if( resourceType != null )
            {
                parameters.Add( resourceType );
            }

            if( parameters.Count > 0 )
            {
                request.Add( new JProperty( "params", parameters ) );
            }

            // With SetPage(0, 20) and no label or filter this yields
            // {"method":"getFieldValues","params":{"field":…,"page":{"startIndex":0,"maxItems":20},"resourceType":…}},
            // parameters in the order they are added.
            return request.ToString( Newtonsoft.Json.Formatting.None );
        }
    }
}
