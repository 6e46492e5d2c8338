/*
 * Holds one file-extension name with a Checked flag and raises PropertyChanged when the flag
 * changes, so lists of these objects can be bound to check boxes. The name is fixed at
 * construction and Checked starts false.
 */
using System.ComponentModel;

namespace IxlaVex.ViewModel
{
	public class ImageExtension : INotifyPropertyChanged
	{
		public ImageExtension(string ext)
		{
			_extName = ext;
			_checked = false;
		}

		public string ExtName
		{
			get { return _extName; }
		}

		public bool Checked
		{
			get { return _checked; }
			set
			{
				// Assigning the current value again raises no notification.
				if ( _checked == value ) return;
				_checked = value;
				OnPropertyChanged("Checked");
			}
		}

		#region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the event to a local first means a handler removed on another thread between
			// the null check and the call cannot leave a null delegate to invoke.
			var handler = PropertyChanged;
			if ( handler != null )
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion


		private string _extName;
		private bool _checked;
	}
}
