/*
 * Declares setters that store a boolean or string value under a key.
 */
namespace Seldavex.Mobile.Test.Shims
{
    public interface IFeatureFlagHandler
    {
        void UpdateBooleanValueForKey(string key, bool value);
        void UpdateStringValueForKey(string key, string value);
    }
}
