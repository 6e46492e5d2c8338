/*
 * Exposes a COM-visible toaster that turns serialized key/value strings into toast tasks shown in
 * a WPF container window. The constructor builds the window and its view model once. DisplayToast
 * adds a task, then shows and repositions the window, while ModifyToast and RemoveToast act on
 * existing tasks by their numeric tag. RegisterAppForNotificationSupport passes the caller's
 * action handler to the view model and sets up localization.
 */
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using ToastNotificationControl.ViewModels;
using TrayLib;

namespace ToastNotificationControl
{
    /// <summary>
    /// The fixed GUID with ClassInterfaceType.None means COM clients reach this class only through
    /// IToasterInterface, under a stable class ID.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("d94325a6-aab2-4be2-a3e0-3783d1ea8357")]
    public class CDSToasterInterface : IToasterInterface
    {
        private ContainerWindow _mainWindow;
        private ContainerWindowVM _formDataContext;
        public INotificationActionHandler NotificationActionHandler;

        public CDSToasterInterface()
        {
            Init();
        }

        public void Init()
        {
            _mainWindow = new ContainerWindow();
            _formDataContext = new ContainerWindowVM();
            _mainWindow.DataContext = _formDataContext;
        }

        public void DisplayToast(DTToastTemplateType type, string values)
        {
            SerializableMap map = new SerializableMap();
            map.LoadMap(values);
            // taskToken stays empty for every type except Authorization.
            string ipAddr, taskName = "", taskId = "", message, progressNumberOf, taskToken = "";
            map.GetValue("ip", out ipAddr);
            map.GetValue("name", out taskName);
            // When the name key yields null, the title key is used instead.
            if (taskName == null)
                map.GetValue("title", out taskName);
            map.GetValue("tag", out taskId);
            map.GetValue("msg", out message);
            map.GetValue("progressNumberOf", out progressNumberOf);
            int numTaskId = 0;
            if (type == DTToastTemplateType.Authorization) // auth has token instead of taskId                
                taskToken = taskId;                
            else                
                numTaskId = Convert.ToInt32(taskId);
            // Init replaces both the window and the view model, so a rebuilt window starts with a
            // new view model.
            if(_mainWindow == null)
                Init();

            _formDataContext.AddTask(type, ipAddr, taskName, numTaskId, progressNumberOf, message, taskToken);
            _mainWindow.Show();
            _mainWindow.RepositionWindow();
        }

        public void RegisterAppForNotificationSupport(INotificationActionHandler handler)
        {
            NotificationActionHandler = handler;
            // The handler is also given to the view model, because this class never calls the
            // handler itself.
            _formDataContext.NotificationActionHandler = handler;
            TranslationManager.InitLocalization(JalraLia.NET.Common.Localization.LocalizationManager.Instance);
        }

        public void ModifyToast(string values)
        {
            SerializableMap map = new SerializableMap();
            map.LoadMap(values);
            string taskId, taskProgressNumberOf, progressStatus, progressTitle, progressValue;

            map.GetValue("tag", out taskId);
            map.GetValue("progressNumberOf", out taskProgressNumberOf);
            map.GetValue("progressStatus", out progressStatus);
            map.GetValue("progressTitle", out progressTitle);
            map.GetValue("progressValue", out progressValue);

            // The tag is always parsed as a number here, with no token path like the Authorization
            // case in DisplayToast.
            int numTaskId = Convert.ToInt32(taskId);

            _formDataContext.ModifyTask(numTaskId, progressStatus, progressTitle, progressValue, taskProgressNumberOf);
        }

        public void RemoveToast(int taskId)
        {
            _formDataContext.RemoveTask(taskId);
        }

        public void UnregisterApp()
        {
        }
    }
}
