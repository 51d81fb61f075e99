/*
 * Extension that raises PropertyChanged for one property name and does nothing when nobody is
 * subscribed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Seldavex.Mobile.ViewModel.Helpers
{
	public static class PropertyChangeExtensions
	{

		public static void Raise(this PropertyChangedEventHandler handler, object sender, string propertyName)
		{
			if (handler != null)
				handler(sender, new PropertyChangedEventArgs(propertyName));
		}

	}

}
