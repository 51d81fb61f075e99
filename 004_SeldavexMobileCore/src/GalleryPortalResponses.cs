/*
 * Plain field-only records that GalleryPortalServerData deserializes from the gallery JSON file
 * and turns into Workbook and Sheet objects.
 */
namespace Seldavex.Mobile.Core
{
    #region Gallery model
    public class GalleryWorkbook
    {
        public string Name;
        public string Description;
        public GallerySheet[] Sheets;
    }

    public class GallerySheet
    {
        public string Name;
        public string ViewUrl;
        public string ThumbnailUrl;
    }
    #endregion
}
