/*
 * Lets an Android view run a RelayCommand when tapped: SetCommandOnClick installs a Java-side
 * click listener that holds the command and a fixed parameter, and each click executes the command
 * only if CanExecute allows it for that parameter.
 */
using System;
using Android.Views;
using GalaSoft.MvvmLight.Command;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Provides convenience bindings for establishing MVVM bindings in Android.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// Derives from Java.Lang.Object so the managed listener can be handed to the Java
        /// SetOnClickListener API.
        /// </summary>
        private class OnClickCommander<T> : Java.Lang.Object, global::Android.Views.View.IOnClickListener
        {
            private RelayCommand<T> command;
            private T commandParameter;

            public OnClickCommander(RelayCommand<T> command, T commandParameter)
            {
                this.command = command;
                this.commandParameter = commandParameter;
            }

            public void OnClick(View v)
            {
                if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
            }
        }

        public static void SetCommandOnClick<T>(this View view, RelayCommand<T> command,
                                                T commandParameter)
        {
            view.SetOnClickListener(new OnClickCommander<T>(command, commandParameter));
        }
    }
}
