using System.ServiceModel;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.Interfaces
{
    /// <summary>
    /// The base contract of the services that a helper process hosts on a named pipe; each
    /// service contract derives from it.
    /// </summary>
    [ServiceContract]
    public interface IInterProcessCommunicationServiceWCF
    {
        /// <returns>true when the service answers.</returns>
        [OperationContract]
        bool Ping();

        /// <summary>
        /// The task form of Ping; the name does not end in Async, so WCF keeps it a separate
        /// operation.
        /// </summary>
        [OperationContract]
        Task<bool> PingAsyncZ();
    }
}
