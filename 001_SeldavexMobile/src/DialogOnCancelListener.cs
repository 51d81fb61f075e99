using System;
using Android.Content;
using Java.Lang;
using IDisposable = System.IDisposable;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Listener that performs a custom action when the dialog is cancelled.
    /// </summary>
    public sealed class DialogOnCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        readonly Action cancelAction;

        public DialogOnCancelListener(Action action)
        {
            cancelAction = action;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            // The action is called once per cancel and must not be null.
            cancelAction();
        }
    }

}
