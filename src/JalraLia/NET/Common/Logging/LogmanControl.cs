/*
 * A WPF control, shown only to administrators, that starts and stops logman trace sessions for a
 * set of listeners and zips what they write. Assigning the parameter collection rebuilds the
 * listener list. The start and stop commands call StartLogging or StopLogging, then refresh
 * IsLogging by querying each session. StartLogging creates a timestamped folder under
 * LOG_ROOT_PATH and points every listener at it; StopLogging stops them all and compresses that
 * folder into a zip beside it. The folder path and the listener list are static, so every instance
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace JalraLia.NET.Common.Logging
{
	/// <summary>
	/// Файлы логов записываются в CommonAppData\JalraLia\DAEMON Tools Lite\Logs,
	/// а для reWASD - в CommonDocuments\...\Logs.
	/// </summary>
	public partial class LogmanControl : UserControl
	{
		public static readonly DependencyProperty LogmanListenerParameterCollectionProperty =
			DependencyProperty.Register(nameof(LogmanListenerParameterCollection), typeof(LogmanListenerParameterCollection),
				typeof(LogmanControl),
				new PropertyMetadata(default(LogmanListenerParameterCollection), LogmanListenersChangedCallback));

		/// <summary>
		/// Обьект с внедрёнными параметрами для запуска логзеров.
		/// </summary>
		public LogmanListenerParameterCollection LogmanListenerParameterCollection
		{
			get => (LogmanListenerParameterCollection)GetValue(LogmanListenerParameterCollectionProperty);
			set => SetValue(LogmanListenerParameterCollectionProperty, value);
		}

		public static readonly DependencyPropertyKey IsLoggingPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(IsLogging), typeof(bool), typeof(LogmanControl),
				new PropertyMetadata(false));

		public static readonly DependencyProperty IsLoggingProperty = IsLoggingPropertyKey.DependencyProperty;

		/// <summary>
		/// Активно-ли логирование в данный момент.
		/// </summary>
		public bool IsLogging
		{
			get => (bool)GetValue(IsLoggingProperty);
			private set => SetValue(IsLoggingPropertyKey, value);
		}

		/// <summary>
		/// Пересчитывает <see cref="IsLogging"/>. Нужно вызывать только после старта и остановки.
		/// </summary>
		private void RecalculateIsLogging()
		{
			// Runs one logman query per listener and stops at the first live session, so this
			// blocks the calling thread for each process run; an empty list gives false.
			IsLogging = _logmanTracers.Any(l => l.GetIsLogging());
		}

		public static readonly string PROGRAMM_DATA_DIRECTORY_PATH =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalraLia", "DAEMON Tools Lite");

		public static readonly string COMMON_DOCUMENTS_DIRECTORY_PATH =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "DAEMON Tools Lite");

		/// <summary>
		/// The literal does not start with reWASD, so the ProgramData path is the one chosen.
		/// </summary>
		public readonly string LOG_ROOT_PATH = "DAEMON Tools Lite".StartsWith("reWASD") ?
			Path.Combine(COMMON_DOCUMENTS_DIRECTORY_PATH, "Logs") : Path.Combine(PROGRAMM_DATA_DIRECTORY_PATH, "Logs");

		public LogmanControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}
        private void OnLoaded(object sender,RoutedEventArgs routedEventArgs)
        {
            // Non-admin users get a collapsed control, and no logman query is run for them.
            Visibility = UACHelper.IsAdminRights() ? Visibility.Visible : Visibility.Collapsed;
            if (Visibility == Visibility.Visible)
            {
                RecalculateIsLogging();
            }
        }

        #region _StartLogCommand

        private RelayCommand _StartLog;

		public RelayCommand StartLogCommand
		{
			get => _StartLog ?? (_StartLog = new RelayCommand(StartLog));
		}

		
		private void StartLog()
		{
			StartLogging();
			RecalculateIsLogging();
		}

		#endregion

		#region _StopLogCommand

		private RelayCommand _StopLog;

		public RelayCommand StopLogCommand
		{
			get => _StopLog ?? (_StopLog = new RelayCommand(StopLog));
		}

		private void StopLog()
		{
			// The send-logs prompt appears only when every session stopped and the zip was
			// written; OK starts a process on the log root folder.
			if (StopLogging() == 0)
			{
				var message = string.Format(DTLocalization.GetString(DTStringID.FormatString_Message_SendLogs),"DAEMON Tools Lite");
				var caption = string.Format(DTLocalization.GetString(DTStringID.InfoMessage_Caption),"DAEMON Tools Lite");

				var result = DTMessageBox.Show(message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk,
					DTLocalization.GetString(DTStringID.Button_Open));
				if (result == MessageBoxResult.OK)
				{
					var start = new System.Diagnostics.ProcessStartInfo(LOG_ROOT_PATH);
					var process = new System.Diagnostics.Process { StartInfo = start };
					process.Start();
				}
			}
			RecalculateIsLogging();
		}

		#endregion

		#region Functional secion.

		public int StartLogging()
		{
			var result = 0;
			try
			{
				// The folder name is a fixed prefix plus the local start time as
				// day.month.year_hour-minute-second, so two starts within the same second use the
				// same folder.
				_currentLogFolderPath = Path.Combine(LOG_ROOT_PATH, "12.6.0.2454." + DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss"));
				Directory.CreateDirectory(_currentLogFolderPath);
			}
			catch (DirectoryNotFoundException exc)
			{
				Tracer.TraceException(exc, nameof(StartLogging));
				result = 3;
			}
			catch (Exception exc)
			{
				Tracer.TraceException(exc, nameof(StartLogging));
				result = 5;
			}
			
			// A missing directory gives 3 and any other failure gives 5; in both cases no listener
			// is started.
			if (result == 0)
			{
				foreach (var logmanTracer in _logmanTracers)
				{
					logmanTracer.TraceFolderPath = _currentLogFolderPath;
					// The loop returns the first non-zero code, and listeners started before that
					// one keep running.
					result = logmanTracer.Start();
					if (result != 0)
						break;
				}
			}

			return result;
		}
		public int StopLogging()
		{
			// ToList makes Stop run on every listener, even after one fails. FirstOrDefault then
			// picks the first non-zero code, or 0: for codes 0, 5, 0 the result is 5 and no zip is
			// made.
			var stop_result = _logmanTracers?.Select(logmanTracer => logmanTracer.Stop()).ToList();
			var result = stop_result?.FirstOrDefault(i => i != 0);
			
			if (result == 0)
			{
				try
				{
					if(_currentLogFolderPath == null)
					{
						try
						{
							// Without a path from StartLogging, the newest folder under the log
							// root by creation time is used; zip files are not directories, so
							// they are never picked.
							_currentLogFolderPath=
							Directory.EnumerateDirectories(LOG_ROOT_PATH)
							.Select(dir => new DirectoryInfo(dir))
							.ToList()
							.OrderByDescending(di => di.CreationTimeUtc)
							.FirstOrDefault()?.FullName;
						}
						catch (Exception exc)
						{
							JalraLia.NET.Common.Utils.Tracer.TraceException(exc, nameof(StopLogging));
						}
					}
					
					// The archive is the folder path plus .zip, and its entries are the folder's
					// contents with no enclosing folder entry.
					ZipFile.CreateFromDirectory(
					    _currentLogFolderPath,_currentLogFolderPath+".zip",
					    CompressionLevel.Fastest,false);
				}
				catch (DirectoryNotFoundException exc)
				{
					Tracer.TraceException(exc, nameof(StopLogging));
					result = 3;
				}
				catch (Exception exc)
				{
					Tracer.TraceException(exc, nameof(StopLogging));
					result = 5;
				}
			}
			// Cleared after every stop, so a later stop without a start falls back to the newest
			// folder.
			_currentLogFolderPath = null;
			
			return result.Value;
		}
		private static string _currentLogFolderPath;

		private static List<LogmanListener> _logmanTracers;

		#endregion

		#region Listener parameters section.

		/// <summary>
		/// Событие, вызываемое при смене значения <see cref="LogmanListenerParameterCollectionProperty"/>.
		/// </summary>
		/// <param name="d">Объект, в котором поменялось св-во.</param>
		/// <param name="e">Параметры изменений.</param>
		private static void LogmanListenersChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is LogmanControl lc))
				return;

			// The list is static, so a change on any instance replaces the listeners for all of
			// them. Only assigning a new collection triggers this, not adding or removing items in
			// the current one.
			_logmanTracers?.Clear();

			_logmanTracers = new List<LogmanListener>();
			foreach (var parameterTracer in lc.LogmanListenerParameterCollection)
				_logmanTracers.Add(new LogmanListener(parameterTracer.Name, parameterTracer.GUID));
		}


		#endregion
	}
}
