using System;
using System.Collections.ObjectModel;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils.Clases;

namespace DTClient.ViewModel.ImageCatalog.Base
{
    /// <summary>
    /// An entry of the catalog screen. Tree items (folders, servers, roots) are shown in the tree
    /// through Children; the list pane shows the ListChildren of the item it is opened on.
    /// </summary>
    public class ItemModel : NotifyPropertyChangedObject
    {
        public ItemType itemType;

        private string _name;
        private object _icon;
        private bool _isExpanded;
        private bool _isSelectedInTree;
        private bool _isSelectedInList;
        private bool _isEditingInTree;

        /// <summary>
        /// Raised when an item is selected in the tree; the catalog screen shows its list then.
        /// </summary>
        public static event Action<ItemModel> SelectedInTree;

        public ItemModel()
        {
            Children = new ObservableCollection<ItemModel>();
            ListChildren = new SortableObservableCollection<ItemModel>();
        }

        public ItemModel Parent { get; set; }
        public bool IsRoot { get; set; }
        public bool IsTreeItem { get; set; }
        public string GUID { get; set; }
        public string ImagePath { get; set; }

        /// <summary>
        /// The tree items under this one.
        /// </summary>
        public ObservableCollection<ItemModel> Children { get; private set; }

        /// <summary>
        /// Every item under this one (tree items and the rest) as the list pane shows them.
        /// </summary>
        public SortableObservableCollection<ItemModel> ListChildren { get; private set; }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("Header");
            }
        }

        public virtual string Header
        {
            get { return Name; }
        }

        /// <summary>
        /// The item's own picture (an ImageSource), or null for the icon of its kind.
        /// </summary>
        public object Icon
        {
            get { return _icon; }
            set
            {
                if (Equals(_icon, value))
                    return;
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Setting it to true (again) asks the catalog screen to show this item.
        /// </summary>
        public bool IsSelectedInTree
        {
            get { return _isSelectedInTree; }
            set
            {
                bool changed = _isSelectedInTree != value;
                _isSelectedInTree = value;
                if (changed)
                    OnPropertyChanged("IsSelectedInTree");
                if (value)
                    SelectedInTree?.Invoke(this);
            }
        }

        public bool IsSelectedInList
        {
            get { return _isSelectedInList; }
            set
            {
                if (_isSelectedInList == value)
                    return;
                _isSelectedInList = value;
                OnPropertyChanged("IsSelectedInList");
            }
        }

        /// <summary>
        /// True while the name is edited in place in the tree.
        /// </summary>
        public bool IsEditingInTree
        {
            get { return _isEditingInTree; }
            set
            {
                if (_isEditingInTree == value)
                    return;
                _isEditingInTree = value;
                OnPropertyChanged("IsEditingInTree");
            }
        }

        /// <summary>
        /// Reads the item and its children again from where they are kept.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Removes the item from where it is kept and from its parent.
        /// </summary>
        public virtual void Remove()
        {
        }
    }
}
