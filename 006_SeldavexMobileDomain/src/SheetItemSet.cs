/*
 * Selects which of three sheet item sets a field-value lookup covers: default, favorite or recent.
 */
namespace Seldavex.Mobile.Domain
{
    public enum SheetItemSet
    {
        Default,
        Favorite,
        Recently,
    }
}
