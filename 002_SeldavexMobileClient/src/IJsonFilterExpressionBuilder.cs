/*
 * Adds field-to-value filter clauses, comparing with equality unless another operator is given.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface IJsonFilterExpressionBuilder
    {
        void AddFilter<TValue>(string fieldName, TValue value, Operator clauseOperator = Operator.Equal);
    }
}
