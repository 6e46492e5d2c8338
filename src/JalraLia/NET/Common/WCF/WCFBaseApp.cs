/*
 * Base for a single-instance WPF application that hosts a WCF service over a named pipe. OnStartup
 * creates a named mutex. The first instance starts a foreground thread that opens the service host
 * and a background STA thread that shows a hidden window; any later instance exits at once. The
 * host thread polls once a second and stops the service, closes the mutex and shuts the
 * application down when a close is pending or the idle WaitTimeout runs out, but never while tasks
 * counted by BaseInterProcessCommunicationServiceWCF are running. Session ending is cancelled for
 * the same reason.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.WCF
{
	public abstract class WCFBaseApp : Application
	{
		/// <summary>
		/// Название продукта.
		/// </summary>
		protected abstract string PRODUCT_NAME { get; }

		/// <summary>
		/// Строка для инициализации мьютекса.
		/// </summary>
		public abstract string WCF_MODE_MUTEX_NAME { get; }

		/// <summary>
		/// Имя канала для связи.
		/// </summary>
		protected abstract string PIPE_NAME { get; }

		/// <summary>
		/// Тип класса сервиса.
		/// </summary>
		protected abstract Type ServiceType { get; }

		/// <summary>
		/// Тип интерфейса сервиса.
		/// </summary>
		protected abstract Type ServiceInterfaceType { get; }

		/// <summary>
		/// Таймер отсчета до закрытия приложения(в [ms]), если нет подключенных процессов.
		/// </summary>
		protected abstract int WaitTimeout { get; }

		/// <summary>
		/// Created and owned at startup; closed by the host thread when the service stops and
		/// disposed by the finalizer.
		/// </summary>
		private System.Threading.Mutex mutex;

		public WCFBaseApp()
		{
			SessionEnding += Application_SessionEnding;
		}

		~WCFBaseApp()
		{
			mutex.Dispose();
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// Hooked before any other work so that unhandled exceptions on the worker threads are
			// traced as well.
			AppDomain.CurrentDomain.UnhandledException += Tracer.CurrentDomainOnUnhandledException;
			Tracer.TraceWrite($"{PRODUCT_NAME} launched");
			Tracer.TraceWrite($"Application argument: {e.Args.FirstOrDefault()}");
			Tracer.TraceWrite("Checking mutex...");

			Tracer.TraceWrite($"Mutex name: {WCF_MODE_MUTEX_NAME}");
			// initiallyOwned is true; wasNotExist is true only when this call created the mutex,
			// that is, for the first running instance.
			mutex = new System.Threading.Mutex(true, WCF_MODE_MUTEX_NAME,
				out var wasNotExist);

			Tracer.TraceWrite($"Mutex is free: {wasNotExist}");
			if (wasNotExist)
			{
				// A foreground thread, so the process stays alive until the host loop ends.
				Thread wcfThread = new Thread(StartWCFThread);
				wcfThread.Start();
				Tracer.TraceWrite("Starting WCFService Host Wrapper");

				// The hidden window runs on its own STA thread with its own message loop; the thread
				// is a background one, so it ends with the process.
				Thread thread = new Thread(CreateWindow);
				thread.SetApartmentState(ApartmentState.STA);
				thread.IsBackground = true;
				thread.Start();
			}
			else
			{
				// Another instance already owns the mutex; the process ends without showing
				// anything.
				Environment.Exit(0);
			}
		}

		private void CreateWindow()
		{
			// Zero size and a far-off Top keep the window out of sight; Dispatcher.Run then pumps
			// messages for it on this thread.
			var wnd = new WCFServiceHostingWindow
			{
				Title = PRODUCT_NAME,
				Width = 0, Height = 0,
				Top = 999999
			};
			wnd.Show();
			System.Windows.Threading.Dispatcher.Run();
		}

		private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			// Cancels the logoff or shutdown only while service calls are running.
			if (BaseInterProcessCommunicationServiceWCF.RunningTasksCounter > 0)
				e.Cancel = true;
		}

		private void StartWCFThread()
		{
			using (global::System.ServiceModel.ServiceHost serviceHost = new System.ServiceModel.ServiceHost(
				ServiceType,
				new global::System.Uri("net.pipe://localhost/" + PIPE_NAME)))
			{
				var binding = new System.ServiceModel.NetNamedPipeBinding
				{
					SendTimeout = TimeSpan.FromMinutes(10),
					CloseTimeout = TimeSpan.FromMinutes(10),
					OpenTimeout = TimeSpan.FromMinutes(10),
					ReceiveTimeout = TimeSpan.FromMinutes(10),
				};
				serviceHost.AddServiceEndpoint(ServiceInterfaceType, binding, PIPE_NAME);

				// Exception details are included in faults sent to clients, whether or not the
				// debug behaviour was already present.
				var debug = serviceHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>();
				if (debug == null)
				{
					serviceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior
					{ IncludeExceptionDetailInFaults = true });
				}
				else
				{
					if (!debug.IncludeExceptionDetailInFaults)
						debug.IncludeExceptionDetailInFaults = true;
				}

				serviceHost.Open();

				int totalTimeout = 0;
				const int INTERNAL_TIMEOUT = 1000;
				// && binds tighter than ||, so the loop waits while no close is pending and the
				// idle time is under WaitTimeout, or while any task runs. With WaitTimeout 5000
				// and no activity, the counter goes from 1000 to 5000 over five one-second sleeps,
				// and then the loop ends.
				while (!BaseInterProcessCommunicationServiceWCF.ClosePending &&
				       totalTimeout < WaitTimeout ||
				       BaseInterProcessCommunicationServiceWCF.RunningTasksCounter > 0)
				{
					// A running task or a reset request restarts the idle count from zero.
					if (BaseInterProcessCommunicationServiceWCF.RunningTasksCounter > 0 ||
					    BaseInterProcessCommunicationServiceWCF.ResetHostWrapperWaitTimer)
					{
						totalTimeout = 0;

						BaseInterProcessCommunicationServiceWCF.ResetHostWrapperWaitTimer = false;
						Tracer.TraceWrite("Reseting current waiting time");
					}

					totalTimeout += INTERNAL_TIMEOUT;
					Tracer.TraceWrite("Current waiting time: " + totalTimeout);
					Tracer.TraceWrite("Current running tasks count: " +
					                  BaseInterProcessCommunicationServiceWCF.RunningTasksCounter);
					Thread.Sleep(INTERNAL_TIMEOUT);
				}

				Tracer.TraceWrite("Aborting service");

				// Abort stops the host without waiting for open calls to finish.
				serviceHost.Abort();

				Tracer.TraceWrite("Disposing service");
				((IDisposable)serviceHost).Dispose();
				mutex.Close();
			}

			// Ends the main dispatcher's message loop from this worker thread, which shuts the
			// application down.
			Application.Current.Dispatcher.InvokeShutdown();
			Tracer.TraceWrite("Releasing autoResetEvent");
		}
	}
}
