using System;
using System.Globalization;
using JalraLia.NET.Common.ViewModel.BindableBase;
using ToastNotificationControl.Enums;

namespace ToastNotificationControl.ViewModels
{
    /// <summary>
    /// One task the host shows as a toast: its template, texts and progress. Names no WPF type.
    /// </summary>
    public class ToastTaskVM : ZBindableBase
    {
        private DTToastTemplateType _type;
        private string _ipAddr, _name, _message, _progressNumberOf, _progressStatus, _progressTitle;
        private double _progressValue;
        private bool _rememberChoice;

        public ToastTaskVM(int taskId, string taskToken)
        {
            TaskId = taskId;
            TaskToken = taskToken;
        }

        public int TaskId { get; }

        /// <summary>Token of an authorization toast (its "tag"); the device id handed to AuthDevice.</summary>
        public string TaskToken { get; }

        public DTToastTemplateType Type
        {
            get { return _type; }
            set
            {
                if (!SetProperty(ref _type, value, "Type"))
                    return;
                OnPropertyChanged("PageType");
                OnPropertyChanged("IsAuth");
                OnPropertyChanged("IsRunning");
                OnPropertyChanged("IsResult");
                OnPropertyChanged("IsDone");
            }
        }

        public string IpAddr { get { return _ipAddr; } set { SetProperty(ref _ipAddr, value, "IpAddr"); } }
        public string Name { get { return _name; } set { SetProperty(ref _name, value, "Name"); } }
        public string Message { get { return _message; } set { SetProperty(ref _message, value, "Message"); } }
        public string ProgressNumberOf { get { return _progressNumberOf; } set { SetProperty(ref _progressNumberOf, value, "ProgressNumberOf"); } }
        public string ProgressStatus { get { return _progressStatus; } set { SetProperty(ref _progressStatus, value, "ProgressStatus"); } }
        public string ProgressTitle { get { return _progressTitle; } set { SetProperty(ref _progressTitle, value, "ProgressTitle"); } }

        /// <summary>Progress as a fraction from 0 to 1.</summary>
        public double ProgressValue { get { return _progressValue; } private set { SetProperty(ref _progressValue, value, "ProgressValue"); } }

        /// <summary>The "remember my choice" box of an authorization toast (AuthDevice's isSave).</summary>
        public bool RememberChoice { get { return _rememberChoice; } set { SetProperty(ref _rememberChoice, value, "RememberChoice"); } }

        public PageType PageType
        {
            get
            {
                switch (Type)
                {
                    case DTToastTemplateType.Authorization: return PageType.Auth;
                    case DTToastTemplateType.TaskPreparation: return PageType.Preparing;
                    case DTToastTemplateType.ProgressReceive:
                    case DTToastTemplateType.ProgressSend: return PageType.Progress;
                    default: return PageType.Finish;
                }
            }
        }

        public bool IsAuth => PageType == PageType.Auth;
        public bool IsRunning => PageType == PageType.Preparing || PageType == PageType.Progress;
        public bool IsDone => PageType == PageType.Finish;
        public bool IsResult => Type == DTToastTemplateType.ReceiveTaskResult || Type == DTToastTemplateType.SendTaskResult;

        /// <summary>
        /// Applies the host's ModifyToast values; a value the host left out (null) keeps the one shown.
        /// </summary>
        public void Modify(string progressStatus, string progressTitle, string progressValue, string progressNumberOf)
        {
            ProgressStatus = progressStatus ?? ProgressStatus;
            ProgressTitle = progressTitle ?? ProgressTitle;
            ProgressNumberOf = progressNumberOf ?? ProgressNumberOf;
            if (progressValue != null)
                SetProgressValue(progressValue);
        }

        /// <summary>
        /// Reads the host's "progressValue": a fraction from 0 to 1 written with a dot.
        /// </summary>
        private void SetProgressValue(string progressValue)
        {
            double value;
            if (double.TryParse(progressValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                ProgressValue = Math.Max(0, Math.Min(1, value));
        }
    }
}
