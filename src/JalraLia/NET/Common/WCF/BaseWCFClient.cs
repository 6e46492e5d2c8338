using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Interfaces;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.WCF
{
	public abstract class BaseWCFClient<TInterface> where TInterface : IInterProcessCommunicationServiceWCF
	{
		protected ChannelFactory<TInterface> pipeFactory;
		protected TInterface pipeProxy;

		protected abstract string PipeName { get; }
		/// <summary>
		/// pipeProxy has "channel" that knows about the Connection State.
		/// So if Connection is Faulted or Closed we need to recreate it before we continue to use it.
		/// In addition there could be channels that our service passed to us(do not know how to identify them)
		/// so we wrapped into separate property that makes all checks. And all calls to pipeProxy should be replaced with PipeProxy accordingly)
		/// On exception at this points we do not do anything - just return the value that we received from CreateChannel.
		/// </summary>
		public TInterface PipeProxy
		{
			get
			{
				IClientChannel CommunicationChannel = (IClientChannel)pipeProxy;
				// The cast runs before the null test. A null proxy casts to null, and the || stops
				// before State is read.
				if (pipeProxy == null || CommunicationChannel.State == CommunicationState.Faulted || CommunicationChannel.State == CommunicationState.Closed)
				{

					try
					{
						if (pipeProxy != null)
						{
							// Closed channels are disposed; faulted ones are aborted, which releases them.
							if (CommunicationChannel.State == CommunicationState.Closed)
							{
								CommunicationChannel.Dispose();
							}
							else
							{
								CommunicationChannel.Abort();
							}
							pipeProxy = default(TInterface);
						}
					}
					catch (Exception ex)
					{
					}
					// This is outside the try. If RecreateFactory left pipeFactory null, this
					// throws, and Ping turns that into a retry.
					pipeProxy = pipeFactory.CreateChannel();

				}
				return pipeProxy;
			}
			set
			{
				pipeProxy = value;
			}
		}

		public BaseWCFClient()
		{
			RecreateFactory();
		}

		public virtual void RecreateFactory()
		{
			try
			{
				pipeFactory = new ChannelFactory<TInterface>(new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/" + PipeName + "/" + PipeName));
			}
			catch (Exception ex)
			{
				if (Tracer.IsTextFileTraceEnabled == true)
				{
					Tracer.TraceException(ex,nameof(RecreateFactory));
				}
				pipeFactory = null;
			}
		}

		/// <summary>
		/// Pass through call to service.
		/// We try to make call within for cicle that brokes either with timeout or when call to service succeed.
		/// </summary>
		/// <returns></returns>
		public virtual bool Ping()
		{
			int timeout = 5*1000;
			int waitStep = 1000;
			int timePassed = 0;
			while (timePassed < timeout)
			{
				try
				{
					// A false reply is returned at once. Only exceptions lead to retries: up to 5
					// tries 1 s apart, so about 5 s before false.
					return PipeProxy.Ping();
				}
				catch (Exception ex)
				{
					timePassed = timePassed + waitStep;
					Thread.Sleep(waitStep);
				}
			}
			return false;
		}

		public virtual async Task<bool> PingAsyncZ()
		{
			int timeout = 5 * 1000;
			int waitStep = 1000;
			int timePassed = 0;
			while (timePassed < timeout)
			{
				try
				{
					return await PipeProxy.PingAsyncZ();
				}
				catch (Exception ex)
				{
				}
				timePassed = timePassed + waitStep;
				await Task.Delay(waitStep);
			}
			return false;
		}
	}
}
