/*
 * Holds the data for one comment on a viz and gives it value equality over five fields: text,
 * creation time, author, snapshot and the delete flag. Author and snapshot are compared through
 * the User and VizSnapshot overrides, so two comments built separately from equal parts are equal.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Represents a comment on a viz from Seldavex Server.
    /// </summary>
    public class Comment
    {
        /// <summary>
        /// This will be null when posting a comment.
        /// </summary>
        public int? Id { get; set; }
        public string Text { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public User Author { get; set; }
        public IList<UserMention> UserMentions { get; set; }
        public VizSnapshot VizSnapshot { get; set; }
        public bool CanDeleteWithoutOwnership { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as Comment;
            if (other == null)
            {
                return false;
            }

            // Id and UserMentions take no part here, so a comment with a null Id equals one with
            // an assigned Id when the five compared fields match.
            return object.Equals(this.CreatedAt, other.CreatedAt)
                && object.Equals(this.Author, other.Author)
                && object.Equals(this.VizSnapshot, other.VizSnapshot)
                && object.Equals(this.Text, other.Text)
                && object.Equals(this.CanDeleteWithoutOwnership, other.CanDeleteWithoutOwnership);
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields Equals compares, so equal comments always produce equal
            // hashes.
            return Tuple.Create(Text, CreatedAt, Author, VizSnapshot, CanDeleteWithoutOwnership).GetHashCode();
        }
    }
}
