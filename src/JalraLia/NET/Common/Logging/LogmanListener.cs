using System;
using System.Diagnostics;
using System.IO;
using JalraLia.NET.Common.Logging;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.Logging
{
	public class LogmanListener : ILogListener
	{
		/// <summary>
		/// Logman exit codes are HRESULTs, so the negative int forms are needed to compare with
		/// Process.ExitCode.
		/// </summary>
		private enum LogmanExitCode
		{
			/// <summary>
			/// Если запрашиваемый сеанс трассировки не найден, когда ты останавливаешь его.
			/// </summary>
			DataCollectorSetNotFound = unchecked((int)0x80300002),
			/// <summary>
			/// Если сеанс трассировки уже остановлен, когда ей даётся команда остановиться.
			/// </summary>
			DataCollectorSetNotRunning = unchecked((int)0x80300104)
		}

		public string Name { get;}
		/// <summary>
		/// Полный путь до файла .etl.
		/// </summary>
		public string TraceFilePath {
			get	{
				// Throws if TraceFolderPath is still null, which Start then reports as -1.
				return Path.Combine(TraceFolderPath,Name + ".etl");
			}
		}

		/// <summary>
		/// Полный путь к директории, в которой будет файл .etl.
		/// </summary>
		public string TraceFolderPath { get; set; }

		public string ListenerGUID { get; }

		/// <summary>
		/// Когда этот флаг активен, вместо запуска сессии LogMan создает сессию логгирования при старте системы.
		/// </summary>
		public bool IsBootLogging { get; set; }
		
		/// <param name="name">Имя обьекта трассировки. Может быть любым, даже пустым, но следует выбрать что-то
		/// оригинальное, чтобы отличать вас от других обьектов.</param>
		/// <param name="listenerGUID">GUID провайдера ETW, события которого нужно записывать.</param>
		/// <param name="isBootLogging">Если установлено,то сессия трассировки будет запущена при старте
		/// операционной системы.
		/// <see cref="IsBootLogging"/></param>
		/// <param name="traceFolderPath">Папка куда нужно сохранять файл трассировки.
		/// Является необязательным, можно сделать это позже вручную через свойство <see cref="TraceFolderPath"/>.</param>
		public LogmanListener(string name, string listenerGUID, bool isBootLogging = false, string traceFolderPath = null)
		{
			Name = name;
			ListenerGUID = listenerGUID;
			TraceFolderPath = traceFolderPath;
			IsBootLogging = isBootLogging;
		}

		#region Logman commands

		/// <summary>
		/// Запускает логирование.
		/// </summary>
		/// <returns></returns>
		public int Start()
		{
			int exitCode;

			try
			{
				Process processLogman;

				if (IsBootLogging)
				{
					// A boot session is stored as an autosession and starts with the next system
					// boot, not now.
					processLogman = CreateLogmanProcess("create trace " + QuoteArgument("autosession\\" + Name) + 
														" -bs 64 -o " + QuoteArgument(TraceFilePath) + " -p " + 
														QuoteArgument(ListenerGUID) +" 0xFFFFFFFF 5");
					exitCode = RunLogmanProcess(processLogman);
				}
				else
				{
					processLogman = CreateLogmanProcess("start " + QuoteArgument(Name) + " -p " + QuoteArgument(ListenerGUID) + 
					                                    " 0xff 255 -o " + QuoteArgument(TraceFilePath) + " -ets");

					exitCode = RunLogmanProcess(processLogman);
				}
				// Если сеанс уже существует, считаем запуск успешным.
				if (exitCode == unchecked((int)0x803000B7))
					exitCode = 0;
			}
			catch (Exception exc)
			{
				Tracer.TraceException(exc, nameof(Start));
				return -1;
			}
			return exitCode;
		}

		/// <summary>
		/// Останавливает логирование.
		/// </summary>
		/// <returns></returns>
		public int Stop()
		{
			int exitCode;
			try
			{
				var processLogman = CreateLogmanProcess("stop " + QuoteArgument(Name) + " -ets");
				
				exitCode = RunLogmanProcess(processLogman);
				// The autosession is deleted after a clean stop, and also when the session is not
				// found or not running (no boot since Start); after any other failure the
				// autosession remains and will start again at the next boot.
				if (IsBootLogging && (exitCode == 0 ||
					exitCode == (int)LogmanExitCode.DataCollectorSetNotRunning ||
					exitCode == (int)LogmanExitCode.DataCollectorSetNotFound))
				{
					processLogman = CreateLogmanProcess("delete " + QuoteArgument("autosession\\" + Name));
					exitCode = RunLogmanProcess(processLogman);
				}
			}
			catch (Exception exc)
			{
				Tracer.TraceException(exc, nameof(Stop));
				return -1;
			}
			// A session that is already stopped or missing counts as stopped, so stop is
			// idempotent.
			if (exitCode == (int)LogmanExitCode.DataCollectorSetNotRunning ||
				exitCode == (int)LogmanExitCode.DataCollectorSetNotFound)
				exitCode = 0;
			return exitCode;
		}

		/// <summary>
		/// Определяет, осуществляется ли логирование в данный момент.
		/// </summary>
		/// <returns></returns>
		public bool GetIsLogging()
		{
			int exitCode;
			try
			{
				var processLogman= CreateLogmanProcess("query " + QuoteArgument(Name) + " -ets");
				exitCode = RunLogmanProcess(processLogman);
			}
			catch (Exception exc)
			{
				Tracer.TraceException(exc, nameof(GetIsLogging));
				return false;
			}
			// Any non-zero query code, including a missing logman or an unknown session, reads as
			// not logging.
			return exitCode == 0;
		}
		
		#endregion

		#region MyRegion

		/// <summary>
		/// Заключает значение в кавычки, удаляя из него кавычки, чтобы оно было одним аргументом logman.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			// Quotes are removed, not escaped, so a name or path cannot split into extra logman
			// arguments.
			return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
		}

		/// <summary>
		/// Создаёт новый обьект Process для logman.exe
		/// </summary>
		/// <param name="arguments">Аргументы, с которыми нужно запустить новый процесс logman.</param>
		/// <returns></returns>
		private Process CreateLogmanProcess(string arguments=null)
		{
			Process process = new Process();
			var startInfo = new ProcessStartInfo
			{
				FileName = "logman.exe",
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true
			};

			if (arguments != null)
			{
				startInfo.Arguments = arguments;
			}
			process.StartInfo = startInfo;
			return process;
		}

		/// <summary>
		/// Запускает logman.exe и возвращает <code>Process.ExitCode</code>.
		/// </summary>
		/// <param name="p">Обьект Process с <code>StartInfo.Arguments</code> соответсвующими
		/// логгер команде.</param>
		/// <returns></returns>
		private int RunLogmanProcess(Process p)
		{
			using (p)
			{
				p.Start();
				// The output is read to its end first, so logman never blocks on a full pipe. The
				// wait has no timeout, so a hung logman blocks the caller.
				p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		#endregion

	}
}
