using System.Collections.Generic;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// The backup wizard's second page: when the task runs. Its Next button saves the task.
    /// </summary>
    public class BackupSchedulePageVM : BackupPageBaseVM
    {
        private List<BackupDay> _days = new List<BackupDay>();

        public BackupSchedulePageVM(BackupWizard wizard) : base(wizard)
        {
        }

        /// <summary>
        /// A check box for each day of the task's day mask, Monday first.
        /// </summary>
        public List<BackupDay> Days
        {
            get { return _days; }
        }

        public override void SetNextButtonText()
        {
            _nextButtonText.TranslationId = 9219;
        }

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // The day names as the task rows show them.
            string[] dayNames = DTLocalization.GetString(3542).Split(',');
            if (dayNames.Length != 7)
                dayNames = new[] { "Mo", "Tu", "We", "Th", "Fr", "Sa", "Su" };
            var days = new List<BackupDay>();
            for (int day = 0; day < 7; day++)
                days.Add(new BackupDay(BackupTask, day, dayNames[day]));
            _days = days;
            OnPropertyChanged(nameof(Days));
        }

        protected override bool IsComplete
        {
            get { return BackupTask.IsScheduleComplete; }
        }
    }

    /// <summary>
    /// One day of a backup task's day mask.
    /// </summary>
    public class BackupDay : NotifyPropertyChangedObject
    {
        private readonly BackupTaskRecord _task;
        private readonly int _bit;

        public BackupDay(BackupTaskRecord task, int bit, string name)
        {
            _task = task;
            _bit = bit;
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsChecked
        {
            get { return ((_task.Days >> _bit) & 1) == 1; }
            set
            {
                _task.Days = value ? _task.Days | (1 << _bit) : _task.Days & ~(1 << _bit);
                OnPropertyChanged();
            }
        }
    }
}
