/*
 * Maps the View and Workbook resource types to lowercase JSON tokens; any other value gives null.
 */
namespace Seldavex.Mobile.Domain
{
    public static class ResourceTypeExtensions
    {
        public static string ToJsonString(this ResourceType type)
        {
            switch (type)
            {
                case ResourceType.View:
                    return "view";

                case ResourceType.Workbook:
                    return "workbook";
            }
            return null;
        }
    }
}
