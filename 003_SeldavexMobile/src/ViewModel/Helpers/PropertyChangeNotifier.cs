/*
 * Base class for change notification: a subclass setter calls HasChanged, which takes the calling
 * member's name by default, or passes several names to raise one event each.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Seldavex.Mobile.ViewModel.Helpers;

namespace Seldavex.Mobile.ViewModel.Helpers {
	public abstract class PropertyChangeNotifier : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void HasChanged([CallerMemberName]string property = "")
        {
			if (this.PropertyChanged != null)
                this.PropertyChanged.Raise(this, property);
        }

		public void HasChanged(params string[] properties)
        {
			foreach (var property in properties)
                this.HasChanged(property);
		}
	}
}
