/*
 * Describes one cached image file by its name and its creation, modification and access times, all
 * kept as strings. It turns itself into JSON through the shared serializer.
 */
namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Wrapper to expose specific file in the 
    /// </summary>
    public class ImageFile
    {
        public ImageFile()
        {
        }

        public string Name { get; set; }

        public string CreationTime { get; set; }

        public string LastModifyTime { get; set; }

        public string LastAccessTime { get; set; }

        public static string SerializeImageFile(ImageFile imageFile)
        {
            return JsonSerializer.FileSerializer(imageFile);
        }
    }
}
