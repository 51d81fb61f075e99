/*
 * A project with a fixed identifier and a required name, plus mutable counts and a parent link;
 * ParentId defaults to 0, which NestedProjectsHelper treats as top level.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public class Project
    {
        public int Identifier { get; }
        public string Name { get; }
        public int ViewCount { get; set; }
        public int WorkbookCount { get; set; }
        public int ParentId { get; set; }

        public Project(int id, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.Identifier = id;
            this.Name = name;
        }
    }
}
