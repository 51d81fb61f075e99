/*
 * Maps each comparison Operator to its short JSON token, such as LessThanOrEqual to lte.
 */
namespace Seldavex.Mobile.Domain
{
    public static class OperatorExtensions
    {
        public static string ToJsonString(this Operator op)
        {
            switch (op)
            {
                case Operator.Equal:
                    return "eq";
                case Operator.Has:
                    return "has";
                case Operator.LessThanOrEqual:
                    return "lte";
                case Operator.LessThan:
                    return "lt";
                case Operator.GreaterThanOrEqual:
                    return "gte";
                case Operator.GreaterThan:
                    return "gt";
            }
            // Any value outside the six handled cases gives null, which callers must handle.
            return null;
        }
    }
}
