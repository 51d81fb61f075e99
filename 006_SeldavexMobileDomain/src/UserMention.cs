using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Represents a mention in a comment, which includes the user mentioned and its position in the comment's text.
    /// </summary>
    public class UserMention
    {
        /// <summary>
        /// User ID of the mention.
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// The position in the comment's text of the start of the mention.
        /// </summary>
        public IList<int> Indices { get; set; }

        /// <summary>
        /// Mentions are equal when the UserID matches and the Indices hold the same values in
        /// order; two null lists are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as UserMention;
            if (other == null)
            {
                return ReferenceEquals(this, obj);
            }

            if (this.UserID != other.UserID)
            {
                return false;
            }

            if (!ReferenceEquals(this.Indices, other.Indices))
            {
                if (this.Indices == null || other.Indices == null || !this.Indices.SequenceEqual(other.Indices))
                {
                    return false;
                }
            }
 
            return true;
        }

        /// <summary>
        /// Hashes only UserID, which stays consistent with Equals because equal mentions always
        /// share a UserID.
        /// </summary>
        public override int GetHashCode()
        {
            return this.UserID.GetHashCode();
        }
    }
}
