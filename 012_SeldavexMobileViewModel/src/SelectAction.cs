/*
 * Wraps a fixed caption, a checked flag and a task-returning delegate as a selectable action,
 * running the delegate each time the action is executed.
 */
using System;
using System.Threading.Tasks;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Simple implementation of <see cref="ISelectAction"/>.
    /// </summary>
    public sealed class SelectAction : ISelectAction
    {
        /// <summary>
        /// Both caption and action are required and throw when null, so Caption and Execute never
        /// need null checks; isChecked defaults to unchecked.
        /// </summary>
        public SelectAction(string caption, Func<Task> action, bool isChecked = false)
        {
            if (caption == null)
                throw new ArgumentNullException(nameof(caption));

            if (action == null)
                throw new ArgumentNullException(nameof(action));

            this.caption = caption;
            this.action = action;
            this.isChecked = isChecked;
        }
        
        public string Caption
        {
            get { return caption; }
        }
        
        public bool Checked
        {
            get { return isChecked; }
        }

        public Task Execute()
        {
            return action();
        }

        readonly string caption;
        readonly Func<Task> action;
        readonly bool isChecked;
    }
}
