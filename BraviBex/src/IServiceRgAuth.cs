/*
 * Defines a WCF duplex contract between the service and client machines. Clients call the service
 * contract, and the service calls back through IServiceRgAuthCallback on the same session. One-way
 * operations return to the caller without waiting for any reply.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using BraviBex.Model;


namespace BraviBex
{
    /// <summary>
    /// Duplex contract: the service reaches clients through IServiceRgAuthCallback.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IServiceRgAuthCallback))]
    public interface IServiceRgAuth
    {
        [OperationContract]
        string Reconnect(string mac, string clientHash);

        [OperationContract(IsOneWay = true)]
        void Disconnect(string mac);

        [OperationContract]
        string GetAuthToken();

        [OperationContract]
        string GetSubscriptionToken();

        /// <summary>
        /// Being one-way, the caller gets no result or fault back from this call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        Task AskAccessControl(string mac, string compName, string gameId, string gameName, string description);
    }

    /// <summary>
    /// Интерфейс обратного вызова
    /// </summary>
    public interface IServiceRgAuthCallback
    {
        /// <summary>
        /// clientHash defaults to an empty string when omitted.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RequestAccessControl(bool access, string clientHash = "");

        [OperationContract(IsOneWay = true)]
        void AwaitAccessControl();

        /// <summary>
        /// Two-way, so the service blocks until the client returns its state.
        /// </summary>
        [OperationContract]
        ComputerState GetComputerState();
    }
}
