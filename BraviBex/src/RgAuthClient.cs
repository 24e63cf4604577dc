/*
 * Talks to a local authorization service over a WCF duplex net.tcp channel to fetch tokens and to
 * ask for access control for a game. Every public call first runs Init, which discards any
 * previous channel and opens a new one with a fresh MyCallback, then makes the service call on a
 * task-pool thread. After the first Init, a timer calls Reconnect every 60 seconds once a MAC is
 * known, and rebuilds the channel when that call fails. The server answers access requests through
 * MyCallback, which passes the result on to ServerEvents.
 */
using System;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Threading;
using MyLog;
using BraviBex.Model;
using INIFile.Files;
using PHPCryptography;

namespace BraviBex
{
    public class RgAuthClient : IDisposable
    {
        private const int TIMER_DELAY_CHECK_CONNECT = 60000; // проверять раз в 60  секунд

        const string ServiceName = "LocalRgAuthService";
        private string ServiceIpAddress = "127.0.0.1:9929";
        private IServiceRgAuth _service;
        private Timer _checkConnectTimer;
        /// <summary>
        /// Set by AskAccessControl; while it is null, the timer and Disconnect do nothing.
        /// </summary>
        private string _mac;
        public RgAuthClient(RentalGamesIni _rentalGamesIni = null)
        {
            var _loc_rentalGamesIni = _rentalGamesIni ?? new RentalGamesIni("");
            ServiceIpAddress = _loc_rentalGamesIni.ServerIpAddress + ":" + _loc_rentalGamesIni.ServerPort.ToString();
        }

        public async Task<string> GetToken()
        {
            string result = "";
            try
            {
                Init();
                string _retVal = await Task.Factory.StartNew(() => _service.GetAuthToken()).ConfigureAwait(false);
                // The service returns the token encrypted with ServiceRgAuth.protectKey. Any
                // connection or decryption failure is logged and gives an empty string.
                result = PHPCryptography.StringCipher.Decrypt(_retVal, ServiceRgAuth.protectKey);
            }
            catch(Exception e)
            {
                AddLog.Insert("Exeption: Connect - " + e.Message, "GetToken");
            }

            return result;
        }

        public async Task<string> GetSubscriptionToken()
        {
            string result = "";
            try
            {
                Init();
                string _retVal = await Task.Factory.StartNew(() => _service.GetSubscriptionToken()).ConfigureAwait(false);
                result = PHPCryptography.StringCipher.Decrypt(_retVal, ServiceRgAuth.protectKey);
            }
            catch(Exception e)
            {
                AddLog.Insert("Exeption: Connect - " + e.Message, "GetSubscriptionToken");
            }

            return result;
        }

        public async Task AskAccessControl(string mac, string compName, string gameId, string gameName, string description)
        {
            _mac = mac;
            // Removing the handler before adding it keeps a single subscription, however many
            // times access is asked for.
            ServerEvents.getInstance().DisconnectServer -= Disconnect;
            ServerEvents.getInstance().DisconnectServer += Disconnect;
            try
            {
                Init();
                // Unwrap waits for the call itself; Mono's proxy returns no task once a one-way call is sent
                await Task.Factory.StartNew(async () => await (_service.AskAccessControl(mac, compName, gameId, gameName, description) ?? Task.CompletedTask)).Unwrap().ConfigureAwait(false);

            }
            catch(Exception e)
            {
                AddLog.Insert("Exeption: Connect - " + e.Message, "AskAccessControl");
            }            
        }

        private void Init()
        {
            try
            {
                (_service as ICommunicationObject)?.Abort();
                // Each call builds a new factory, binding and callback instance, so any state held
                // by the old MyCallback is lost. Security is turned off on this binding.
                EndpointAddress _serviceAddress = new EndpointAddress("net.tcp://" + ServiceIpAddress + "/" + ServiceName);
                NetTcpBinding _clientBinding = new NetTcpBinding(SecurityMode.None);
                var _channelFactory = new DuplexChannelFactory<IServiceRgAuth>(
                    new InstanceContext(new MyCallback()),
                    _clientBinding,
                    _serviceAddress
                );
                _service = _channelFactory.CreateChannel();
                // Opened here, before the timer's Reconnect and the caller's call can both try to open it
                ((ICommunicationObject)_service).Open();
                // The timer is created only once. Its first tick runs immediately and then repeats
                // every TIMER_DELAY_CHECK_CONNECT milliseconds.
                if(_checkConnectTimer == null)
                {
                    _checkConnectTimer = new Timer(this.CheckConnectServer, null, 0, TIMER_DELAY_CHECK_CONNECT);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller's next service call uses whatever
                // _service now holds and lands in the caller's own catch if it fails.
                AddLog.Insert(e.Message, "Init");
            }
        }

        /// <summary>
        /// Declared async void because it is a timer callback, so exceptions must be caught here;
        /// none can reach a caller.
        /// </summary>
        private async void CheckConnectServer(object state)
        {
            try
            {
                if( _mac == null) { return; }
                await Task.Factory.StartNew(() => _service.Reconnect(_mac, "")).ConfigureAwait(false);
            }
            catch(Exception e)
            {
                await AddLog.InsertAsync(e.Message, "CheckConnectServer");
                Console.WriteLine("Reconnect INIT");
                // A failed Reconnect rebuilds the channel, and the next tick tries again on the
                // new one.
                Init();
            }
        }

        private async void Disconnect()
        {
            try
            {
                if(_mac == null) { return; }
                // Tells the service that this MAC is leaving when ServerEvents raises
                // DisconnectServer. Failures are ignored apart from a console line.
                await Task.Factory.StartNew(() => _service.Disconnect(_mac)).ConfigureAwait(false);
            }
            catch(Exception)
            {
                Console.WriteLine("Disconnect");
            }
        }

        public void Dispose()
        {
            // Unsubscribes before tearing down, so DisconnectServer can no longer call into an
            // aborted channel.
            ServerEvents.getInstance().DisconnectServer -= Disconnect;
            _checkConnectTimer?.Dispose();
            (_service as ICommunicationObject)?.Abort();
        }
    }

    /// <summary>
    /// Receives the calls the server makes back over the duplex channel.
    /// </summary>
    class MyCallback : IServiceRgAuthCallback
    {
        /// <summary>
        /// Holds the hash from the last access answer. Because Init creates a new MyCallback each
        /// time, it starts empty after every reconnect.
        /// </summary>
        private string _clientHash = "";

        public void AwaitAccessControl()
        {
            Console.WriteLine("AwaitToken");
        }

        public ComputerState GetComputerState()
        {
            ComputerState _computerState = new ComputerState();
            // Reports the hash from the server's last access answer as the session token.
            _computerState.SessionToken = _clientHash;
            return _computerState;
        }

        public void RequestAccessControl(bool access, string clientHash = "")
        {
            _clientHash = clientHash;
            AddLog.Insert("AccessControl: Server Return - " + access.ToString(), "RequestAccessControl");
            // Passes the server's decision on to ServerEvents listeners.
            ServerEvents.getInstance().ServerAccess(access);
        }

    }
}
