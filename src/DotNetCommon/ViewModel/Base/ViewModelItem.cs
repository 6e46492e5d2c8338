using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// An option of a list or combo box: a value and the name shown for it, either a fixed text
    /// or a string id whose translation follows the language.
    /// </summary>
    public class ViewModelItem<T> : NotifyPropertyChangedObject
    {
        private readonly string _name;
        private readonly Localizable _nameLocalizable;
        private bool _isSelected;

        public ViewModelItem(string name, T value)
        {
            _name = name;
            Value = value;
        }

        public ViewModelItem(int nameId, T value)
        {
            _nameLocalizable = new Localizable(nameId);
            _nameLocalizable.PropertyChanged += (s, e) => OnPropertyChanged(nameof(Name));
            Value = value;
        }

        public T Value { get; }

        public string Name
        {
            get { return _nameLocalizable != null ? _nameLocalizable.Text : _name; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>An option with a second, longer text under its name; id 0 is no description.</summary>
    public class ViewModelItemWithDescription<T> : ViewModelItem<T>
    {
        private readonly Localizable _description;

        public ViewModelItemWithDescription(int nameId, int descriptionId, T value) : base(nameId, value)
        {
            _description = new Localizable(descriptionId);
            _description.PropertyChanged += (s, e) => OnPropertyChanged(nameof(Description));
        }

        public string Description
        {
            get { return _description.Text; }
        }
    }
}
