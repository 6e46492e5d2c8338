using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JalraLia.NET.Common.Utils.Clases;

namespace JalraLia.NET.Common.ViewModel.BindableBase
{
    /// <summary>A view model base whose SetProperty stores a value and raises PropertyChanged when it changed.</summary>
    public class ZBindableBase : NotifyPropertyChangedObject
    {
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
