/*
 * Describes one custom menu entry: id, caption, accessibility id, enabled flag, selection action
 * and an optional async initializer that the adapter runs when the row is bound.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile
{
    public class CustomMenuItem
    {
        public CustomMenuItem(int id, string caption, string accessibilityId, bool isEnabled, Action onMenuItemSelected, Func<CancellationToken, Task> initializeAsync = null)
        {
            Id = id;
            Caption = caption;
            AccessibilityId = accessibilityId;
            IsEnabled = isEnabled;
            // Checked after the other properties are assigned; a null action throws
            // ArgumentNullException.
            if(onMenuItemSelected == null)
            {
                throw new ArgumentNullException(nameof(onMenuItemSelected));
            }
            OnMenuItemSelected = onMenuItemSelected;
            InitializeAsync = initializeAsync;
        }

        /// <summary>
        /// Leaves Caption, OnMenuItemSelected and InitializeAsync null; a subclass must set them
        /// through the protected setters.
        /// </summary>
        protected CustomMenuItem(int id, string accessibilityId, bool isEnabled)
        {
            Id = id;
            AccessibilityId = accessibilityId;
            IsEnabled = isEnabled;
        }

        public int Id { get; }
        public string Caption { get; protected set; } // not final for automatic logout item
        public string AccessibilityId { get; }
        /// <summary>
        /// Publicly settable; the adapter counts and positions rows by this flag.
        /// </summary>
        public bool IsEnabled { get; set; }
        public Action OnMenuItemSelected { get; protected set; }     // not final for automatic logout item
        public Func<CancellationToken, Task> InitializeAsync { get; protected set; }     // not final for automatic logout item
    }
}
