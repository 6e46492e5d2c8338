using System.Threading.Tasks;
using JalraLia.NET.Common.Interfaces;

namespace JalraLia.NET.Common.WCF
{
	/// <summary>
	/// Base of the services a WCFBaseApp hosts. The statics are shared with the host loop: it stays
	/// up while RunningTasksCounter is above 0, restarts its idle wait when ResetHostWrapperWaitTimer
	/// is set, and ends once ClosePending is set.
	/// </summary>
	public abstract class BaseInterProcessCommunicationServiceWCF : IInterProcessCommunicationServiceWCF
	{
		/// <summary>Operations in progress; change it with Interlocked.</summary>
		public static int RunningTasksCounter;

		public static volatile bool ClosePending;

		public static volatile bool ResetHostWrapperWaitTimer;

		/// <summary>A client that pings is still connected, so the idle wait starts again.</summary>
		public virtual bool Ping()
		{
			ResetHostWrapperWaitTimer = true;
			return true;
		}

		public virtual Task<bool> PingAsyncZ()
		{
			return Task.FromResult(Ping());
		}
	}
}
