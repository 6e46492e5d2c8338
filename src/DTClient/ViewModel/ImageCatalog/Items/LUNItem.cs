/*
 * iSCSI LUN entry holding descriptive strings and a check state that starts checked; the IsChecked
 * setter raises a change notification only when the value really changes.
 */
using System;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    public class LUNItem : ISCSIItem
    {

        private bool _isChecked;

        public LUNItem()
        {
            _isChecked = true;
        }

        public string Type { get; set; }
        public string Vendor { get; set; }
        public string Model { get; set; }
        public string Revision { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value == _isChecked)
                    return;
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

    }
}
