/*
 * Runs service operations either in-process, on a TImplementation instance made by reflection, or
 * out of process through the inherited named-pipe PipeProxy, as IsExecuteInternally decides. Out
 * of process, the helper executable beside this assembly counts as running when its named mutex
 * opens, and is started otherwise. Callers then Ping, which retries for about five seconds, before
 * invoking. Each DecideAndExecute method invokes the TInterface method whose name matches its
 * caller's name, supplied by CallerMemberName. Failures are logged and returned as -1 or false,
 * and the int variants return 740 when the helper cannot be started.
 */
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.WCF
{
	public abstract class BaseWCFOperationDecider<TInterface, TImplementation> : BaseWCFClient<TInterface>
		where TInterface : IInterProcessCommunicationServiceWCF
	{
		/// <summary>
		/// In-process implementation, created lazily by CreateOperationsService and used only when
		/// IsExecuteInternally is true; TInterface methods are invoked on it, so TImplementation
		/// must implement TInterface or Invoke throws TargetException (caught, giving -1 or false).
		/// </summary>
		protected TImplementation operationsService;
		protected abstract string HelperApplicationName { get; }
		/// <summary>
		/// Existence of a named mutex with this name is the only test used for whether the helper
		/// is running.
		/// </summary>
		protected abstract string HelperApplicationMutex { get; }
		protected abstract string RunVerb { get; }
		/// <summary>
		/// Starts as IsExecuteInternally; StartWCFService sets it to Process.Start's result, or
		/// false if starting throws, and leaves it untouched when the mutex already exists.
		/// </summary>
		public bool IsServiceLaunched { get; set; }
		protected abstract bool IsExecuteInternally { get; }
		/// <summary>
		/// Builds a new, unstarted Process on every read, so the caller owns and must dispose it;
		/// the path is the executing assembly's directory plus a backslash plus
		/// HelperApplicationName.
		/// </summary>
		protected Process process
		{
			get
			{
				return new Process
				{
					StartInfo = new ProcessStartInfo
					{
						FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + HelperApplicationName,
						Verb = RunVerb
					}
				};
			}
		}
		/// <summary>
		/// Reads the abstract IsExecuteInternally during construction, before a derived constructor
		/// body runs, so overrides must not depend on state set there.
		/// </summary>
		public BaseWCFOperationDecider()
		{
			IsServiceLaunched = IsExecuteInternally;
			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
			}
		}

		/// <summary>
		/// Needs a public parameterless constructor on TImplementation; calling it again once the
		/// instance exists does nothing.
		/// </summary>
		protected void CreateOperationsService()
		{
			if (operationsService == null)
			{
				operationsService = (TImplementation)Activator.CreateInstance(typeof(TImplementation));
			}
		}

		/// <summary>
		/// Returns true when the mutex opens, or when Process.Start did not throw even if it
		/// returned false; it does not wait for the helper to be ready, which is why callers Ping
		/// afterwards.
		/// </summary>
		protected bool StartWCFService()
		{
			Tracer.TraceWrite("StartWCFService Here we check that WCF service is running or we should run it");
			Tracer.TraceWrite("HelperMutex: " + HelperApplicationMutex);
			try
			{
				using Mutex OurHelperMutex = Mutex.OpenExisting(HelperApplicationMutex);
				Tracer.TraceWrite("Mutex is opened so we consider our Helper is running");
				return true;
			}
			catch (WaitHandleCannotBeOpenedException ex)
			{
				try
				{
					Tracer.TraceWrite("WaitHandleCannotBeOpenedException is expected and considered that our application is not running");
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex,nameof(StartWCFService));
					}
					using Process helperProcess = process;
					// A false result from Start is kept only in IsServiceLaunched; the method
					// still returns true.
					IsServiceLaunched = helperProcess.Start();
					return true;
				}
				catch (Exception exInside)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(exInside,nameof(StartWCFService));
					}
					IsServiceLaunched = false;
					return false;
				}
			}
			catch (Exception ex)
			{
				// Reached when the mutex exists but cannot be opened, for example
				// UnauthorizedAccessException; no start is attempted and false is returned, which
				// the int callers turn into 740.
				if (Tracer.IsTextFileTraceEnabled == true)
				{
					Tracer.TraceException(ex,nameof(StartWCFService));
				}
				return false;
			}
		}

		/// <summary>
		/// Same mutex test as StartWCFService, but never starts the helper.
		/// </summary>
		protected bool IsWCFServiceRuning()
		{
			Tracer.TraceWrite("IsWCFServiceRuning Here we check that WCF service is running");
			Tracer.TraceWrite("HelperMutex: " + HelperApplicationMutex);
			try
			{
				using Mutex OurHelperMutex = Mutex.OpenExisting(HelperApplicationMutex);
				Tracer.TraceWrite("Mutex is opened so we consider our Helper is running");
				return true;
			}
			catch (WaitHandleCannotBeOpenedException ex)
			{
				Tracer.TraceWrite("WaitHandleCannotBeOpenedException is expected and considered that our application is not running");
				if (Tracer.IsTextFileTraceEnabled == true)
				{
					Tracer.TraceException(ex,nameof(IsWCFServiceRuning));
				}
			}
			catch (Exception ex)
			{
				if (Tracer.IsTextFileTraceEnabled == true)
				{
					Tracer.TraceException(ex, nameof(IsWCFServiceRuning));
				}
			}
			// Reached after either catch, so any failure to open the mutex reads as not running.
			return false;
		}

		

		/// <summary>
		/// For a derived method GetCount() calling this with no argument, methodNameToExecute is
		/// "GetCount". The interface method must take no parameters and return Task&lt;int&gt;, and
		/// a second overload of that name makes GetMethod throw AmbiguousMatchException outside any
		/// try. The Ping path blocks the calling thread with Thread.Sleep.
		/// </summary>
		protected async Task<int> DecideAndExecuteIntServiceOperationAsync([CallerMemberName]string methodNameToExecute = "NotDefined")
		{
			Int32 Result = -1;
			MethodInfo WCFMethodInfo = typeof(TInterface).GetMethod(methodNameToExecute);
			if (WCFMethodInfo == null)
			{
				Tracer.TraceWrite("" + methodNameToExecute + " not found in TInterface");
				return -1;
			}

			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
						CreateOperationsService();
				}
				try
				{
					// A synchronous throw arrives as TargetInvocationException and a faulted task
					// as its own exception; both are caught and give -1.
					Result = await (Task<Int32>)WCFMethodInfo.Invoke(operationsService, null);
				}
				catch (Exception ex)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex,nameof(DecideAndExecuteIntServiceOperationAsync));
					}
					Result = -1;
				}
			}
			else
			{
				if (StartWCFService() == true)
				{
					if (this.Ping() == true)
					{
						try
						{
							Result = await (Task<Int32>)WCFMethodInfo.Invoke(this.PipeProxy, null);
						}
						catch (Exception ex)
						{
							if (Tracer.IsTextFileTraceEnabled == true)
							{
								Tracer.TraceException(ex,nameof(DecideAndExecuteIntServiceOperationAsync));
							}
							Result = -1;
						}
					}
					else
					{
						// Result stays -1 here, so a Ping failure is told apart from a start
						// failure (740) only by the trace.
						Tracer.TraceWrite("WCF Service started but Ping failed");
					}
				}
				else
				{
					Result = 740;
				}
			}
			return Result;
		}

		/// <summary>
		/// Synchronous twin of the async int variant; the unboxing cast needs the interface method
		/// to return int itself, not Task&lt;int&gt;.
		/// </summary>
		protected int DecideAndExecuteIntServiceOperation([CallerMemberName] string methodNameToExecute = "NotDefined")
		{
			Int32 Result = -1;
			MethodInfo WCFMethodInfo = typeof(TInterface).GetMethod(methodNameToExecute);
			if (WCFMethodInfo == null)
			{
				Tracer.TraceWrite("" + methodNameToExecute + " not found in TInterface");
				return -1;
			}

			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
				try
				{
					Result = (Int32)WCFMethodInfo.Invoke(operationsService, null);
				}
				catch (Exception ex)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex,nameof(DecideAndExecuteIntServiceOperation));
					}
					Result = -1;
				}
			}
			else
			{
				if (StartWCFService() == true)
				{
					if (this.Ping() == true)
					{
						try
						{
							Result = (Int32)WCFMethodInfo.Invoke(this.PipeProxy, null);
						}
						catch (Exception ex)
						{
							if (Tracer.IsTextFileTraceEnabled == true)
							{
								Tracer.TraceException(ex,nameof(DecideAndExecuteIntServiceOperation));
							}
							Result = -1;
						}
					}
					else
					{
						Tracer.TraceWrite("WCF Service started but Ping failed");
					}
				}
				else
				{
					Result = 740;
				}
			}
			return Result;
		}

		/// <summary>
		/// False covers both a failed call and a genuine false result; unlike the int variants
		/// there is no distinct code for a helper that could not start.
		/// </summary>
		protected bool DecideAndExecuteBoolServiceOperation([CallerMemberName] string methodNameToExecute = "NotDefined")
		{
			bool Result = false;
			MethodInfo WCFMethodInfo = typeof(TInterface).GetMethod(methodNameToExecute);
			if (WCFMethodInfo == null)
			{
				Tracer.TraceWrite("" + methodNameToExecute + " not found in TInterface");
				return false;
			}

			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
				try
				{
					Result = (bool)WCFMethodInfo.Invoke(operationsService, null);
				}
				catch (Exception ex)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex,nameof(DecideAndExecuteBoolServiceOperation));
					}
					Result = false;
				}
			}
			else
			{
				if (StartWCFService() == true)
				{
					if (this.Ping() == true)
					{
						try
						{
							Result = (bool)WCFMethodInfo.Invoke(this.PipeProxy, null);
						}
						catch (Exception ex)
						{
							if (Tracer.IsTextFileTraceEnabled == true)
							{
								Tracer.TraceException(ex,nameof(DecideAndExecuteBoolServiceOperation));
							}
							Result = false;
						}
					}
					else
					{
						Tracer.TraceWrite("WCF Service started but Ping failed");
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Starts the helper on a separate thread but Joins at once, so the caller still blocks for
		/// the start and then for up to about five seconds of Ping retries.
		/// </summary>
		public bool RunWCFIfNeeded()
		{
			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
				return true;
			}
			else
			{
				bool isRun = false;
				Thread thread = new Thread(() =>
				 {
					 isRun = StartWCFService();
				 });
				thread.Start();
				thread.Join();
				if (isRun == true)
				{
					if (this.Ping() == true)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Arguments go to Invoke only when the interface method declares parameters, so a nonempty
		/// parametersArray is dropped for a parameterless method. A count or type mismatch makes
		/// Invoke throw, which is caught and returns false.
		/// </summary>
		protected async Task<bool> DecideAndExecuteBoolServiceOperationAsync(object[] parametersArray, [CallerMemberName]string methodNameToExecute = "NotDefined")
		{
			bool Result = false;
			MethodInfo WCFMethodInfo = typeof(TInterface).GetMethod(methodNameToExecute);
			if (WCFMethodInfo == null)
			{
				Tracer.TraceWrite("" + methodNameToExecute + " not found in TInterface");
				return false;
			}
			ParameterInfo[] Parameters = WCFMethodInfo.GetParameters();

			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
				try
				{
					Result = await (Task<bool>)WCFMethodInfo.Invoke(operationsService, Parameters.Length == 0 ? null : parametersArray);
				}
				catch (Exception ex)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex, nameof(DecideAndExecuteBoolServiceOperationAsync));
					}
					Result = false;
				}
			}
			else
			{
				// isRun is written by the lambda; Join makes that write visible before it is read.
				bool isRun = false;
				Thread thread = new Thread(() =>
				{
					isRun = StartWCFService();
				});
				thread.Start();
				thread.Join();
				if (isRun == true)
				{
					if (this.Ping() == true)
					{
						try
						{
							Result = await (Task<bool>)WCFMethodInfo.Invoke(this.PipeProxy, Parameters.Length == 0 ? null : parametersArray);
						}
						catch (Exception ex)
						{
							if (Tracer.IsTextFileTraceEnabled == true)
							{
								Tracer.TraceException(ex,nameof(DecideAndExecuteBoolServiceOperationAsync));
							}
							Result = false;
						}
					}
					else
					{
						Tracer.TraceWrite("WCF Service started but Ping failed");
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Synchronous form of the parameterised bool call; the method must return bool, not
		/// Task&lt;bool&gt;, or the cast throws inside the try and gives false.
		/// </summary>
		protected bool DecideAndExecuteBoolServiceOperationWithParams(object[] parametersArray, [CallerMemberName] string methodNameToExecute = "NotDefined")
		{
			bool Result = false;
			MethodInfo WCFMethodInfo = typeof(TInterface).GetMethod(methodNameToExecute);
			if (WCFMethodInfo == null)
			{
				Tracer.TraceWrite("" + methodNameToExecute + " not found in TInterface");
				return false;
			}
			ParameterInfo[] Parameters = WCFMethodInfo.GetParameters();

			if (IsExecuteInternally)
			{
				if (operationsService == null)
				{
					CreateOperationsService();
				}
				try
				{
					Result = (bool)WCFMethodInfo.Invoke(operationsService, Parameters.Length == 0 ? null : parametersArray);
				}
				catch (Exception ex)
				{
					if (Tracer.IsTextFileTraceEnabled == true)
					{
						Tracer.TraceException(ex,nameof(DecideAndExecuteBoolServiceOperationWithParams));
					}
					Result = false;
				}
			}
			else
			{
				if (StartWCFService() == true)
				{
					if (this.Ping() == true)
					{
						try
						{
							Result = (bool)WCFMethodInfo.Invoke(this.PipeProxy, Parameters.Length == 0 ? null : parametersArray);
						}
						catch (Exception ex)
						{
							if (Tracer.IsTextFileTraceEnabled == true)
							{
								Tracer.TraceException(ex,nameof(DecideAndExecuteBoolServiceOperationWithParams));
							}
							Result = false;
						}
					}
					else
					{
						Tracer.TraceWrite("WCF Service started but Ping failed");
					}
				}
			}
			return Result;
		}

		
	}
}
