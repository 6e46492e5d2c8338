/*
 * Container-window view model for log tasks: the base class asks these overrides for each page,
 * and each call returns a new log-specific control.
 */
using ToastNotificationControl.Views;
using System.Windows.Controls;

namespace ToastNotificationControl.ViewModels
{
    public class ContainerWindowLogsVM : ContainerWindowBaseVM
    {
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }

            set
            {
                // SetProperty stores the value and raises a change notification for DeviceName.
                this.SetProperty(ref _deviceName, value, "DeviceName");
            }
        }

        protected override UserControl CreateFinishPage(bool repeat)
        {
            // The repeat flag is ignored; the same finish page type is returned either way.
            return new FinishPageLogs();
        }

        protected override UserControl CreatePreparingPage()
        {
            return new PreparingPageLogs();
        }

        protected override UserControl CreateProgressPage()
        {
            return new ProgressPageLogs();
        }

        protected override UserControl CreateTaskView()
        {
            return new TaskViewLogs();
        }
    }
}
