/*
 * Immutable value object for a signed-in user whose equality covers all four strings: display
 * name, user name, id and image URL.
 */
using System;

namespace Seldavex.Mobile.Client
{
    public sealed class AuthenticatedUser
    {
        public AuthenticatedUser(string displayName, string userName, string id = null, string userImageUrl = null)
        {
            this.DisplayName = displayName;
            this.UserName = userName;
            this.Id = id;
            this.UserImageUrl = userImageUrl;
        }

        public string DisplayName { get; }

        public string UserName { get; }

        public string Id { get; }

        public string UserImageUrl { get; }

        #region Overridden methods

        /// <summary>
        /// Display and user names are compared ordinally; Id and UserImageUrl use object.Equals,
        /// which for two strings compares their content, and two nulls count as equal. Example: two
        /// instances built with the same four values are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as AuthenticatedUser;

            return other != null && String.Equals(this.DisplayName, other.DisplayName, StringComparison.Ordinal) &&
                String.Equals(this.UserName, other.UserName, StringComparison.Ordinal) &&
                object.Equals(this.Id, other.Id) &&
                object.Equals(this.UserImageUrl, other.UserImageUrl);
        }

        public override int GetHashCode()
        {
            // Hashes the same four values that Equals compares, so equal users give equal hash
            // codes; null members are allowed.
            return Tuple.Create(this.DisplayName, this.UserName, this.Id, this.UserImageUrl).GetHashCode();
        }

        #endregion

        #region Equality operators

        /// <summary>
        /// Repeats the Equals comparison so that == on two distinct instances compares values, not
        /// references; two nulls are equal, while one null and one instance are not.
        /// </summary>
        public static bool operator ==(AuthenticatedUser first, AuthenticatedUser second)
        {
            if (Object.ReferenceEquals(first, second))
            {
                return true;
            }

            if (Object.ReferenceEquals(first, null) || Object.ReferenceEquals(second, null))
            {
                return false;
            }

            return String.Equals(first.DisplayName, second.DisplayName, StringComparison.Ordinal) &&
                String.Equals(first.UserName, second.UserName, StringComparison.Ordinal) &&
                object.Equals(first.Id, second.Id)&&
                object.Equals(first.UserImageUrl, second.UserImageUrl);
        }

        public static bool operator !=(AuthenticatedUser first, AuthenticatedUser second)
        {
            return !(first == second);
        }

        #endregion
    }
}
