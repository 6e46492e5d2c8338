using System.ComponentModel;
using System.Runtime.Serialization;

namespace UacHelper.SharedClasses
{
    /// <summary>
    /// One file type row of the integration page: the type and whether it is checked. The
    /// elevated helper receives copies of these over the WCF pipe, so the data serializes.
    /// </summary>
    [DataContract]
    public class ImageExtensionBase : INotifyPropertyChanged
    {
        [DataMember]
        protected string _extName;
        [DataMember]
        protected string _description;
        [DataMember]
        private bool _checked;

        public ImageExtensionBase()
        {
        }

        /// <summary>A copy of other's data, without its subscribers.</summary>
        public ImageExtensionBase(ImageExtensionBase other)
        {
            _extName = other._extName;
            _description = other._description;
            _checked = other._checked;
            FileType = other.FileType;
        }

        [DataMember]
        public SupportedFileType FileType { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
