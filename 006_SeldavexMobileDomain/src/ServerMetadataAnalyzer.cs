/*
 * Holds two pieces: a mapping from field identifiers to JSON property names, and SortField, an
 * immutable pair of field and direction with value equality and a localized display name. The
 * mapping covers thirteen identifiers; every other identifier gives null.
 */
using System;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Domain
{
    public static class FieldIdentifierExtensions
    {
        /// <summary>
        /// Some names differ from the identifier: Modified becomes updatedAt, Tag becomes the
        /// plural tags, and UserName becomes lowercase username.
        /// </summary>
        public static string ToJsonString(this FieldIdentifier field)
        {
            switch (field)
            {
                case FieldIdentifier.Id:
                    return "id";
                case FieldIdentifier.OwnerId:
                    return "ownerId";
                case FieldIdentifier.ProjectId:
                    return "projectId";
                case FieldIdentifier.Tag:
                    return "tags";
                case FieldIdentifier.Name:
                    return "name";
                case FieldIdentifier.OwnerName:
                    return "ownerName";
                case FieldIdentifier.ProjectName:
                    return "projectName";
                case FieldIdentifier.Modified:
                    return "updatedAt";
                case FieldIdentifier.Index:
                    return "index";
                case FieldIdentifier.LastAccessedAt:
                    return "lastAccessedAt";
                case FieldIdentifier.DisplayName:
                    return "displayName";
                case FieldIdentifier.UserName:
                    return "username";
                case FieldIdentifier.CreatedAt:
                    return "createdAt";
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Criteria for how to sort data. Essentially a field paired with a direction (ascending or descending)
    /// </summary>
    public sealed class SortField
    {
        private readonly FieldIdentifier field;
        private readonly SortDirection direction;

        /// <summary>
        /// Direction defaults to ascending when it is omitted.
        /// </summary>
        public SortField(FieldIdentifier field, SortDirection direction = SortDirection.Ascending)
        {
            this.field = field;
            this.direction = direction;
        }

        public FieldIdentifier Field { get { return field; } }
        public SortDirection Direction { get { return direction; } }

        public override string ToString()
        {
            return string.Format("Sort on {0} {1}", this.Field, this.Direction);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SortField;
            // Compares both direction and field, unlike QueryBuilder, which treats sort fields
            // with the same field as duplicates.
            return other != null && other.direction == this.direction && other.Field == this.Field;
        }

        public override int GetHashCode()
        {
            // Weighting the field by 17 keeps swapped values apart: field 1 with direction 0
            // hashes to 17, while field 0 with direction 1 hashes to 1.
            return 17 * this.field.GetHashCode() + this.direction.GetHashCode();
        }

        public string DisplayName
        {
            get { return GetDisplayName(this.field); }
        }

        /// <summary>
        /// Six fields get localized titles from Strings; any other field falls back to its enum
        /// name, so Tag yields Tag.
        /// </summary>
        public static string GetDisplayName(FieldIdentifier fieldIdentifer)
        {
            switch (fieldIdentifer)
            {
                case FieldIdentifier.Name:
                    return Strings.SortByNameTitle;
                case FieldIdentifier.OwnerName:
                    return Strings.SortByOwnerTitle;
                case FieldIdentifier.ProjectName:
                    return Strings.SortByProjectTitle;
                case FieldIdentifier.Modified:
                    return Strings.SortByModifiedTitle;
                case FieldIdentifier.Format:
                    return Strings.SortByFormatTitle;
                case FieldIdentifier.LastAccessedAt:
                    return Strings.SortByDateAccessedTitle;
            }
            return fieldIdentifer.ToString();
        }
    }
}
