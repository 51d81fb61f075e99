using System;
using System.Collections.Generic;
using Seldavex.Mobile.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Collects clauses and emits them as one "and" expression under a configurable property name.
    /// </summary>
    public sealed class JsonFilterExpressionBuilder : IJsonFilterExpressionBuilder
    {
        private readonly string filterPropertyName;
        private JObject search;
        JArray filterClauses;

        public JsonFilterExpressionBuilder(string filterPropertyName = null)
        {
            this.filterPropertyName = filterPropertyName ?? "filter";
        }

        /// <summary>
        /// True once any clause has been added, even if only the search clause.
        /// </summary>
        public bool FilterExist { get { return filterClauses != null; } }

        /// <summary>
        /// Sets the cluase to return results matching a supplied search string. Only one search string may be set for a given builder instance.
        /// </summary>
        /// <param name="searchString">The search string to use to filter results.</param>
        public void SetSearch(string searchString)
        {
            if (searchString == null) throw new ArgumentNullException("searchString");

            // Removes the earlier search clause so that at most one "matches" clause is present;
            // filter clauses keep their order.
            if (search != null && filterClauses != null)
            {
                filterClauses.Remove(search);
            }
            search = new JObject(
                new JProperty("operator", "matches"),
                new JProperty("value", searchString));

            // The search clause goes to the end, after any clauses added before it.
            FilterClauses.Add(search);
        }

        /// <summary>
        /// Created lazily so that GetFilter can tell "no clauses" (null) apart from an empty list.
        /// </summary>
        private JArray FilterClauses
        {
            get
            {
                if (filterClauses == null)
                {
                    filterClauses = new JArray();
                }
                return filterClauses;
            }
        }

        public JProperty GetFilter()
        {
            // Example:
            // {"resourceCountFilter":{"operator":"and","clauses":[{"operator":"matches","value":"x"}]}}.
            // The clauses array is shared, not copied, so later additions show up in a property
            // already returned.
            return filterClauses != null
                    ? new JProperty(filterPropertyName , new JObject(new JProperty("operator", "and"), new JProperty("clauses", filterClauses)))
                    : null;
        }

        /// <summary>
        /// Sets one of the final clauses of the search. This clause ends up in the root of the query as a clause instead of being nested under a sub-clause.
        /// </summary>
        /// <param name="fieldName">The name of the field to test.</param>
        /// <param name="value">The value to test the field against.</param>
        /// <param name="clauseOperator">An operator indicating how to test the value against the field.</param>
        public void AddFilter<TValue>( string fieldName, TValue value, Operator clauseOperator )
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");

            var filterClause = new JObject(
                new JProperty("operator", clauseOperator.ToJsonString()),
                new JProperty("field", fieldName),
                new JProperty("value", value));

            FilterClauses.Add(filterClause);
        }

        /// <summary>
        /// Generates a JSON JProperty "query" represenation of this builder including all clauses.
        /// </summary>
        /// <returns>A JProperty representation of this builder state.</returns>
        public override string ToString()
        {
            // Returns an empty string when no clause exists.
            return GetFilter()?.ToString( Formatting.None ) ?? string.Empty;
        }
    }
}
