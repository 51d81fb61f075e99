/*
 * Builds a tree from a flat project list by matching each ParentId to another project's
 * Identifier, then walks the tree depth first into a flat list in which each nested project
 * follows its parent. Top-level projects come back as the same objects; nested ones come back as
 * renamed copies carrying indentation and an arrow. The tree hangs under a synthetic root with
 * identifier 0, so a ParentId of 0 keeps a project at top level.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Helper for transforming the list of projects into a tree, then creating a flat list of projects where their names are
    /// indented based on their depth in the tree.
    /// </summary>
    public static class NestedProjectsHelper
    {
        #region Public Methods
        public static IReadOnlyList<Project> HierarchicalizeProjects(IReadOnlyList<Project> projects)
        {
            var tree = CreateTreeFromProjectList(projects);

            return CreateIndentedListFromProjectTree(tree);
        }

        private static ProjectNode CreateTreeFromProjectList(IReadOnlyList<Project> projects)
        {
            // The root is only an anchor and is never emitted; every project starts as its direct
            // child.
            var root = new ProjectNode(new Project(0, "root"));
            foreach (var project in projects)
            {
                root.Children.Add(new ProjectNode(project));
            }

            int index = 0;
            // Count is read again on each pass because moving a node shrinks the list. The index
            // advances only when a node stays, since RemoveAt shifts the next node into the same
            // slot.
            while (index < root.Children.Count)
            {
                var node = root.Children[index];
                // The search recurses into subtrees already built, so a parent moved earlier is
                // still found. A child listed before its parent is attached to it and later moves
                // along with it.
                var parentNode = node.ParentNode(root);

                if (parentNode != root)
                {
                    root.Children.RemoveAt(index);
                    parentNode?.Children.Add(node);
                }
                else
                {
                    ++index;
                }
            }

            return root;
        }

        private static IReadOnlyList<Project> CreateIndentedListFromProjectTree(ProjectNode root)
        {
            var projects = new List<Project>();
            AppendProjects(root, projects, level: 0);
            return projects;
        }

        private static void AppendProjects(ProjectNode root, List<Project> projects, int level)
        {
            foreach (var child in root.Children)
            {
                projects.Add(TransformProjectToLevel(child.Project, level));
                if (child.Children.Count > 0)
                {
                    AppendProjects(child, projects, level + 1);
                }
            }
        }

        private static Project TransformProjectToLevel(Project project, int level)
        {
            if (level > 0)
            {
                // Level 1 gets only the arrow, and each further level adds two en spaces; for
                // example, Sales at level 3 becomes four en spaces followed by ↳ Sales.
                var indentedName = new string('\u2002', 2 * (level - 1)) + "↳ " + project.Name;
                // A copy is needed because Name is get-only; ParentId and both counts are carried
                // over.
                return new Project(project.Identifier, indentedName) { ParentId = project.ParentId, ViewCount = project.ViewCount, WorkbookCount = project.WorkbookCount };
            }
            return project;
        }
        #endregion

        #region Private Class and Methods
        private class ProjectNode
        {
            public Project Project { get; }
            public List<ProjectNode> Children { get; }

            #region Constructor
            public ProjectNode(Project project)
            {
                this.Project = project;
                this.Children = new List<ProjectNode>();
            }
            #endregion

            public ProjectNode ParentNode(ProjectNode root)
            {
                return root.FindNodeInTree(this.Project.ParentId);
            }

            private ProjectNode FindNodeInTree(int identifier)
            {
                if (this.Project.Identifier == identifier)
                {
                    return this;
                }
                foreach (var child in this.Children)
                {
                    var node = child.FindNodeInTree(identifier);
                    if (node != null)
                    {
                        return node;
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
