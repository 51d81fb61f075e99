/*
 * Collects search text, filters, sort order and extra named values for a collection request and
 * renders them as one compact JSON object. Search and filters go to a JsonFilterExpressionBuilder,
 * order clauses to a lazily created array, and extra values to a property list. ToString then
 * nests every part that is present under "params", beside the method taken from the base class.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class JsonCollectionRequestBuilder : JsonRequestBuilder, IJsonFilterExpressionBuilder
    {
        public JsonCollectionRequestBuilder(string methodName)
            : base(methodName)
        {
        }

        private readonly JsonFilterExpressionBuilder filterBuilder = new JsonFilterExpressionBuilder(null);
        /// <summary>
        /// Stays null until the first order clause is added, so ToString can leave out "order"
        /// entirely when there are none.
        /// </summary>
        private JArray orderClauses = null;

        private IList<JProperty> properties = new List<JProperty>();

        public void AddPropertyValue(string propertyName, object value)
        {
            this.properties.Add(new JProperty(propertyName, value));
        }

        public void SetSearch(string searchString)
        {
            this.filterBuilder.SetSearch(searchString);
        }

        public void AddFilter<TValue>(string fieldName, TValue value, Operator clauseOperator)
        {
            this.filterBuilder.AddFilter(fieldName, value, clauseOperator);
        }

        private JArray OrderClauses
        {
            get
            {
                if (orderClauses == null)
                {
                    orderClauses = new JArray();
                }

                return orderClauses;
            }
        }

        public void AddOrderClause(string fieldName, bool sortAscending = true)
        {
            if (fieldName == null)
                throw new ArgumentNullException(nameof(fieldName));

            // Each clause renders as {"field":name,"ascending":bool}, and clauses are sent in the
            // order they were added.
            var orderClause = new JObject(new JProperty("field", fieldName), new JProperty("ascending", sortAscending));

            this.OrderClauses.Add(orderClause);
        }

        public override string ToString()
        {
            // Parts are added in a fixed order: filter, order, page, then extra properties. A name
            // repeated among them, such as an extra property called "order", makes JObject.Add
            // throw.
            var jsonObject = new JObject(this.Method);
            var jsonParams = new JObject();

            if (filterBuilder.FilterExist)
            {
                jsonParams.Add(filterBuilder.GetFilter());
            }

            if (orderClauses != null)
            {
                jsonParams.Add(new JProperty("order", orderClauses));
            }

            if (page != null)
            {
                jsonParams.Add(new JProperty("page", page));
            }

            foreach (var propery in this.properties)
            {
                jsonParams.Add(propery);
            }

            // With nothing set, the output is only the method object with no "params" key.
            if (jsonParams.Count > 0)
            {
                jsonObject.Add(new JProperty("params", jsonParams));
            }

            return jsonObject.ToString(Formatting.None);
        }
    }
}
