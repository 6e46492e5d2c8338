using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>Base of the view models: raises PropertyChanged.</summary>
    public class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from a setter with no argument, it reports that setter's property; virtual so
        /// subclasses can act on every change.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
