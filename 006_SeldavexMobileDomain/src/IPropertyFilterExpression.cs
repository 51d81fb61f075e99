/*
 * A non-generic view of a property filter's field, so filters can be compared by field whatever
 * their value type.
 */
namespace Seldavex.Mobile.Domain
{
    public interface IPropertyFilterExpression
    {
        FieldIdentifier Field { get; }
    }
}
