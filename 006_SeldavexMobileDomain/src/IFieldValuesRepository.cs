/*
 * Contract for paging the values of one field within a sheet item set, plus two capability flags.
 */
namespace Seldavex.Mobile.Domain
{
    public interface IFieldValuesRepository
    {
        IPagedCollection<FieldValue> GetFieldValues(SheetItemSet sheetItemSet, FieldIdentifier fieldIdentifier, Query countFilter, string labelMatchText);

        bool SupportsFilters { get; }
        bool SupportsUnifiedApi { get; }
    }
}
