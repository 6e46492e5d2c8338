using System;
using System.Windows;
using System.Windows.Threading;

namespace JalraLia.NET.Common.Utils
{
    public static class ThreadHelper
    {
        /// <summary>
        /// Runs the action on the application's dispatcher thread, at once when already there or
        /// when there is no application (a library or test host). With wait, the call returns
        /// after the action has run; otherwise it is queued.
        /// </summary>
        public static void ExecuteInMainDispatcher(Action action, bool wait)
        {
            Dispatcher dispatcher = GetMainDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                Dispatch(dispatcher, action, wait);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void Dispatch(Dispatcher dispatcher, Action action, bool wait)
        {
            if (wait)
                dispatcher.Invoke(action);
            else
                dispatcher.BeginInvoke(action);
        }

        /// <summary>The application's dispatcher; null with no application, or where WPF itself is absent.</summary>
        private static Dispatcher GetMainDispatcher()
        {
            try
            {
                return CurrentApplicationDispatcher();
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is TypeLoadException)
            {
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Dispatcher CurrentApplicationDispatcher() => Application.Current?.Dispatcher;
    }
}
