using System;
using System.Windows.Input;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>A command that runs an action, enabled while its optional condition holds; the parameter is not used.</summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(execute == null ? null : new Action<object>(_ => execute()),
                canExecute == null ? null : new Predicate<object>(_ => canExecute()))
        {
        }
    }

    /// <summary>A command that hands its parameter to the action and to the condition.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>Raised when WPF re-queries its commands, and by FireCanExecuteChanged.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { _canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }
        private EventHandler _canExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(Cast(parameter)) ?? true;

        public void Execute(object parameter) => _execute(Cast(parameter));

        public void FireCanExecuteChanged() => _canExecuteChanged?.Invoke(this, EventArgs.Empty);

        private static T Cast(object parameter) => parameter is T value ? value : default(T);
    }
}
