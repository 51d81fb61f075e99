/*
 * A user with a fixed numeric id and a required display name, plus a mutable user name and image
 * URL, with value equality over all four. Comment equality relies on this override to compare
 * authors.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public sealed class User
    {
        private readonly int identifier;
        private readonly string displayName;

        public User(int id, string displayName)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }

            this.identifier = id;
            this.displayName = displayName;
        }
        public int Identifier { get { return identifier; } }
        public string DisplayName { get { return displayName; } }

        public string UserName { get; set; }
        public string UserImageUrl { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as User;
            if (other == null)
            {
                return false;
            }

            // UserName and UserImageUrl are settable and take part in equality and the hash, so
            // changing them on a user held in a hash set or used as a dictionary key leaves it in
            // the wrong bucket.
            return object.Equals(this.Identifier, other.Identifier)
                && object.Equals(this.UserName, other.UserName)
                && object.Equals(this.DisplayName, other.DisplayName)
                && object.Equals(this.UserImageUrl, other.UserImageUrl);
        }

        public override int GetHashCode()
        {
            // Hashes the same four values Equals compares.
            return Tuple.Create(Identifier, DisplayName, UserName, UserImageUrl).GetHashCode();
        }
    }
}
