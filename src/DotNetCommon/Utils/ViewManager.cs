using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// How the client's views are shown now: the image catalog list's view mode.
    /// </summary>
    public class ViewManager : NotifyPropertyChangedObject
    {
        private static ViewManager _instance;
        private BaseApp.ICView _icViewMode = BaseApp.ICView.DetailedMediumIcons;

        public static ViewManager Instance
        {
            get { return _instance ?? (_instance = new ViewManager()); }
        }

        public BaseApp.ICView ICViewMode
        {
            get { return _icViewMode; }
            set
            {
                if (_icViewMode == value)
                    return;
                _icViewMode = value;
                OnPropertyChanged("ICViewMode");
            }
        }
    }
}
