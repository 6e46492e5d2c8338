using System.Linq;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using TrayLib;

namespace ToastNotificationControl.ViewModels
{
    /// <summary>
    /// View model behind CDSToasterInterface: adds, modifies and removes the toasts the host asks
    /// for and hands the user's answers to the host's action handler.
    /// </summary>
    public class ContainerWindowVM : ContainerWindowBaseVM
    {
        public ContainerWindowVM()
        {
            AllowCommand = new RelayCommand<ToastTaskVM>(task => Authorize(task, true));
            DenyCommand = new RelayCommand<ToastTaskVM>(task => Authorize(task, false));
            CancelCommand = new RelayCommand<ToastTaskVM>(task => NotificationActionHandler?.CancelTask(task.TaskId));
            ShowInFolderCommand = new RelayCommand<ToastTaskVM>(task => NotificationActionHandler?.ShowInFolderByTaskId(task.TaskId));
        }

        public INotificationActionHandler NotificationActionHandler { get; set; }

        // The buttons of the task views; each takes its task as the parameter.
        public ICommand AllowCommand { get; }
        public ICommand DenyCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ShowInFolderCommand { get; }

        /// <summary>
        /// Shows a task, or updates the one shown with the same id (the same token for an
        /// authorization, whose id is 0).
        /// </summary>
        public void AddTask(DTToastTemplateType type, string ipAddr, string taskName, int taskId, string progressNumberOf, string message, string taskToken)
        {
            bool isAuth = type == DTToastTemplateType.Authorization;
            ToastTaskVM task = Tasks.FirstOrDefault(t => t.IsAuth == isAuth && (isAuth ? t.TaskToken == taskToken : t.TaskId == taskId));
            if (task == null)
            {
                task = new ToastTaskVM(taskId, taskToken);
                AddTaskItem(task);
            }
            // The control's own template enum starts with the host's members, in the same order.
            task.Type = (Enums.DTToastTemplateType)type;
            task.IpAddr = ipAddr;
            task.Name = taskName;
            task.ProgressNumberOf = progressNumberOf;
            task.Message = message;
            RefreshPage();
        }

        /// <summary>Updates the progress of a task shown; a task no longer shown is left alone.</summary>
        public void ModifyTask(int taskId, string progressStatus, string progressTitle, string progressValue, string progressNumberOf)
        {
            FindTask(taskId)?.Modify(progressStatus, progressTitle, progressValue, progressNumberOf);
        }

        public void RemoveTask(int taskId)
        {
            ToastTaskVM task = FindTask(taskId);
            if (task != null)
                RemoveTaskItem(task);
        }

        /// <summary>Hands the user's answer on a device's access to the host and closes the toast.</summary>
        private void Authorize(ToastTaskVM task, bool isAuth)
        {
            NotificationActionHandler?.AuthDevice(task.TaskToken, isAuth ? 1 : 0, task.RememberChoice ? 1 : 0);
            RemoveTaskItem(task);
        }

        private ToastTaskVM FindTask(int taskId)
        {
            return Tasks.FirstOrDefault(t => !t.IsAuth && t.TaskId == taskId);
        }
    }
}
