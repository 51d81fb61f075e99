using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Seldavex.Mobile.Core
{
    // This class implements the ISettingsStorage interface using the Xamarin Settings plugin.
    public class UserSettings : ISettingsStorage
    {
        #region ISettingsStorage implementation.

        // Sets the value associated with the specified key.
        public void Set<T>(string key, T value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            // Null values are rejected, so a key must be removed explicitly instead of being set
            // to null.
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (!IsTypeSupported(value))
                throw new ArgumentOutOfRangeException(nameof(value));

            appSettings.AddOrUpdateValue(key, value);
        }

        // Gets the value associated with the specified key, or the specified default value if no such key exists.
        public T Get<T>(string key, T defaultValue)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (!IsTypeSupported(defaultValue))
                throw new ArgumentOutOfRangeException(nameof(defaultValue));

            var value = appSettings.GetValueOrDefault(key, defaultValue);
            // The store cannot tell an unset string key from one holding an empty string, so a
            // null default returns "" for both.
            if (typeof(T) == typeof(string) && defaultValue == null && value.Equals(string.Empty))
            {
                // Reading again with a different non-empty default shows whether the key is really
                // unset; if that default comes back, the caller's null is returned.
                const string arbitraryDefault = "abc";
                if (appSettings.GetValueOrDefault(key, arbitraryDefault).Equals(arbitraryDefault))
                    value = defaultValue;
            }
            return value;
        }

        // Removes the value associated with the specified key, if such a key exists.
        public void Remove(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            appSettings.Remove(key);
        }

        #endregion

        #region private methods

        // returns false if the value cannot be used to set or get a setting of the specified type.

        private bool IsTypeSupported<T>(T value)
        {
            var type = typeof(T);
            // Nullable types are checked by their underlying type, so int? is accepted.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                type = Nullable.GetUnderlyingType(type);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.DateTime:
                case TypeCode.String:
                    return true;
            }
            // Guid has no TypeCode of its own, so it is detected from the runtime value instead.
            if (value != null && value is Guid)
                return true;
            return false;
        }

        #endregion

        static ISettings appSettings = CrossSettings.Current;
    }
}
