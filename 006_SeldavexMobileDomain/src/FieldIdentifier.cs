namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Every value except Parent and Format has a server JSON name in ToJsonString.
    /// </summary>
    public enum FieldIdentifier
    {
        // Fields supported by metadata search API
        Index,
        Modified,
        Id,
        Name,
        OwnerId,
        OwnerName,
        Parent,
        ProjectId,
        ProjectName,
        Tag,
        Format,
        LastAccessedAt,

        // Custom fields local to this project
        DisplayName,
        UserName,
        CreatedAt,
        Caption,
        DatePublished,
        Description,
        FieldMatch,
        Group,
        Label,
    }
}
