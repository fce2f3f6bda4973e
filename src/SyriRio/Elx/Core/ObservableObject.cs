using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyriRio.Elx.Core
{
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Stores value and raises PropertyChanged only when it differs from the field; returns
		/// whether it did.
		/// </summary>
		protected bool NotifyPropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			return true;
		}
	}
}
