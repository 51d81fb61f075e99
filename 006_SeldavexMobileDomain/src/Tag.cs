/*
 * Plain data holder for a tag's name, numeric id, creation time and update time.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public class Tag
    {
        public DateTime CreatedAt { get; set; }
        public string Name { get; set; }
        public int Id { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
