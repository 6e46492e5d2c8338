using System;
using System.Windows;
using ToastNotificationControl.ViewModels;

namespace ToastNotificationControl
{
    /// <summary>
    /// The toast window: sits above the taskbar in the corner of the work area, shows its view
    /// model's page and hides when the view model has no task left.
    /// </summary>
    public partial class ContainerWindow : Window
    {
        private const double ScreenMargin = 8;

        public ContainerWindow()
        {
            InitializeComponent();
            SizeChanged += (s, e) => RepositionWindow();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>Puts the window in the bottom right corner of the work area.</summary>
        public void RepositionWindow()
        {
            Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Right - ActualWidth - ScreenMargin;
            Top = workArea.Bottom - ActualHeight - ScreenMargin;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ContainerWindowBaseVM oldModel)
                oldModel.TasksEnded -= OnTasksEnded;
            if (e.NewValue is ContainerWindowBaseVM newModel)
                newModel.TasksEnded += OnTasksEnded;
        }

        private void OnTasksEnded(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
