using System;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils.Clases;

namespace DTClient.ViewModel.ImageCatalog.Base
{
    /// <summary>
    /// A top-level list of the catalog screen (images, iSCSI servers, backup tasks): the root item
    /// it is built on (ItemsModel) and the item whose children the list pane shows
    /// (ParentItemsModel).
    /// </summary>
    public class ListViewModel : NotifyPropertyChangedObject
    {
        private ItemModel _itemsModel;
        private ItemModel _parentItemsModel;
        private bool _isSelectedInTree;
        private bool _isExpanded = true;
        private int _itemPadding;

        /// <summary>
        /// Raised when a list is selected in the tree; the catalog screen shows it then.
        /// </summary>
        public static event Action<ListViewModel> SelectedInTree;

        public ItemModel ItemsModel
        {
            get { return _itemsModel; }
            set
            {
                if (_itemsModel == value)
                    return;
                _itemsModel = value;
                OnPropertyChanged("ItemsModel");
            }
        }

        /// <summary>
        /// The item the list pane is opened on.
        /// </summary>
        public ItemModel ParentItemsModel
        {
            get { return _parentItemsModel; }
            set
            {
                _parentItemsModel = value;
                OnPropertyChanged("ParentItemsModel");
                OnPropertyChanged("ListChildren");
            }
        }

        public SortableObservableCollection<ItemModel> ListChildren
        {
            get { return (ParentItemsModel ?? ItemsModel)?.ListChildren; }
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
        /// Setting it to true (again) asks the catalog screen to show this list.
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

        /// <summary>
        /// Space in pixels around each row of the list.
        /// </summary>
        public int ItemPadding
        {
            get { return _itemPadding; }
            set
            {
                if (_itemPadding == value)
                    return;
                _itemPadding = value;
                OnPropertyChanged("ItemPadding");
            }
        }

        /// <summary>
        /// Opens the list pane on its root item again, read afresh.
        /// </summary>
        public virtual void UpdateListView()
        {
            UpdateListView(ItemsModel);
        }

        /// <summary>
        /// Opens the list pane on item, read afresh.
        /// </summary>
        public virtual void UpdateListView(ItemModel item)
        {
            if (item == null)
                return;
            item.Refresh();
            ParentItemsModel = item;
        }

        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }
    }
}
