/*
 * Lets a test set boolean or string feature flags by key through the flag handler, or read back
 * the current flag values as JSON. The optional "key" and "value" entries are read before the
 * action is parsed. Updates validate them and reply with the action name, while GetFeatureFlags
 * replies with the flag values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Test.Shims
{
    public class TestFeatureFlags : IShim
    {
        public enum TestFeatureFlagsActions
        {
            UpdateBooleanValue,
            UpdateStringValue,
            GetFeatureFlags
        }

        IFeatureFlagHandler featureFlagHandler;

        public TestFeatureFlags(IFeatureFlagHandler handler)
        {
            featureFlagHandler = handler;
        }

        public string Id
        {
            get { return "TestFeatureFlags"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {
            string key = null;
            string value = null;

            // Absent entries leave key and value null, which CheckValidParams rejects only for the
            // update actions.
            args.TryGetValue("key", out key);
            args.TryGetValue("value", out value);

            var id = (TestFeatureFlagsActions)Enum.Parse(typeof(TestFeatureFlagsActions), message, true);
            if (id == TestFeatureFlagsActions.UpdateBooleanValue)
            {
                CheckValidParams(key, value);
                // bool.Parse accepts "true" or "False" in any case but throws FormatException for
                // "1" or "yes".
                var boolValue = bool.Parse(value);
                featureFlagHandler.UpdateBooleanValueForKey(key, boolValue);
            }
            else if (id == TestFeatureFlagsActions.UpdateStringValue)
            {
                CheckValidParams(key, value);
                featureFlagHandler.UpdateStringValueForKey(key, value);
            }
            else if (id == TestFeatureFlagsActions.GetFeatureFlags)
            {
                message = GetCustomValues();
            }

            // A value that parses but matches no branch, such as the number "7", is echoed back
            // unchanged.
            return message;
        }

        void CheckValidParams(string key, string value)
        {
            // Empty and null both count as missing.
            if (string.IsNullOrEmpty(key)) { throw new ArgumentNullException("key"); }
            if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException("value"); }
        }


        string GetCustomValues()
        {
            Dictionary<string, object> flags = new Dictionary<string, object>();

            // Walks every property of FeatureFlags visible at runtime and reads each with a null
            // target, that is, as static. Only values that are bool or string at read time are
            // kept, so a null value is skipped. The dictionary serializes as an array of Key/Value
            // objects, for example [{"Key":"SomeFlag","Value":true}].
            IEnumerable<PropertyInfo> properties = typeof(FeatureFlags).GetRuntimeProperties();
            foreach (PropertyInfo property in properties)
            {
                if (property.CanRead)
                {
                    var value = property.GetValue(null);
                    if (value is bool || value is string)
                    {
                        flags.Add(property.Name, value);
                    }
                }
            }

            return JsonSerializer.FileSerializer(flags);
        }
    }
}
