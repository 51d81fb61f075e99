/*
 * Lists the two comparison directions a date filter can apply.
 */
namespace Seldavex.Mobile.Domain
{
    public enum DateOperator
    {
        LessThanOrEqual,
        GreaterThanOrEqual
    }
}
