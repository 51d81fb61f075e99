/*
 * An immutable snapshot holding an id and two image URLs; equality and hashing use only the URLs.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Represents a a snapshot of a Seldavex viz that can be optionally included with a comment.
    /// </summary>
    public class VizSnapshot
    {
        public int Id { get; }
        public string ImageUrl { get; }
        public string ThumbnailUrl { get; }

        public VizSnapshot(int id, string imageUrl, string thumbnailUrl)
        {
            this.Id = id;
            this.ImageUrl = imageUrl;
            this.ThumbnailUrl = thumbnailUrl;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as VizSnapshot;
            if (other == null)
            {
                return false;
            }

            // Id is ignored, so snapshots with different ids but the same image and thumbnail URLs
            // are equal; null URLs on both sides also match.
            return object.Equals(this.ImageUrl, other.ImageUrl) && object.Equals(this.ThumbnailUrl, other.ThumbnailUrl);
        }

        public override int GetHashCode()
        {
            // Uses the same two URLs as Equals, so equal snapshots always produce equal hashes.
            return Tuple.Create(this.ImageUrl, this.ThumbnailUrl).GetHashCode();
        }
    }
}
