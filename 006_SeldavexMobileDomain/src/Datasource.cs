/*
 * Plain data holder for a data source's name, identifiers, type, project, owner, creation time and
 * update time.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public class Datasource
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Type { get; set; }
        public string ProjectId { get; set; }
        public string OwnerId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
