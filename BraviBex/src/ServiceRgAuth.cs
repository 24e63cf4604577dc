/*
 * Serves one client computer's request to run a game and replies through the client's callback
 * channel with a grant or denial and a session id. `AskAccessControl` records the operation
 * context and the computer, and makes sure the computer's database row exists. It then either
 * grants at once, checks the client's products automatically, or falls back to manual control.
 * Manual control may grant immediately. Otherwise it records the request and waits up to a minute
 * for the shared `LocalUpdateManager` to raise `AccessResult`. The handler for that event,
 * `Disconnect` and `AwaitAdminEnd` act only while `ValidateConnect` still accepts the stored
 * context, computer and MAC.
 */
using MyLog;
using MySqlX.XDevAPI.Common;
using Newtonsoft.Json;
using PHPCryptography;
using BraviBex.API;
using BraviBex.Model;
using BraviBex.SQLite;
using BraviBex.ViewModels;
using EvriLin.Model;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCF;

namespace BraviBex
{
    public class ServiceRgAuth : IServiceRgAuth, IDisposable
    {

        /// <summary>
        /// Key used by `StringCipher.Encrypt` for both tokens this service hands out.
        /// </summary>
        internal const string protectKey = "PROTECT_KEY_PLACEHOLDER";

        /// <summary>
        /// Callback source for the client. Setting it to null makes `ValidateConnect` fail, which
        /// stops later replies.
        /// </summary>
        OperationContext _computerContext;
        Computer _currentComputer;
        /// <summary>
        /// Shared instance whose `AccessResult` event may reach this service for any MAC, so the
        /// handler filters by MAC.
        /// </summary>
        private LocalUpdateManager _localUpdateManager = LocalUpdateManager.getInstance();

        public async Task AskAccessControl(string mac, string compName, string gameId, string gameName, string description)
        {


            // Removing first makes repeated requests leave exactly one subscription. Removing a
            // handler that is not attached does nothing.
            _localUpdateManager.AccessResult -= _localUpdateManager_AccessResult;
            _localUpdateManager.AccessResult += _localUpdateManager_AccessResult;

            _computerContext = OperationContext.Current;

            // An unnamed computer is stored under its MAC as its name.
            if (string.IsNullOrEmpty(compName)) compName = mac;

            // Without an operation context there is no callback channel, so the request is dropped
            // without a reply.
            if (_computerContext != null)
            {
                try
                {
                    if (_localUpdateManager.IsAccessControl)
                    {

                        // The returned computer is used directly, and `IsExists` tells a stored
                        // row from an empty one.
                        _currentComputer = _localUpdateManager.ComputerList.GetComputer(mac);

                        if (_currentComputer.IsExists)
                        {
                            _currentComputer.ClearSession();
                        }
                        else
                        {
                            // Inserted with `new` set, so a later denial deletes it again. The
                            // reload that follows gives it an id, which the guarded updates need.
                            _currentComputer.Add(compName, mac, true);
                            _currentComputer.FindByMacAddress(mac);

                            _localUpdateManager.ComputerList.Add(_currentComputer);
                        }

                        Property p = new Property();

                        // `APIType.none` selects manual confirmation. Any other setting tries the
                        // product check first.
                        if (p.AdminConfirmType == Property.APIType.none)
                        {
                            HandAccessControl(mac,gameId,gameName);
                        }
                        else
                        {
                            await AutoAccessControl(mac,gameId,gameName,description);
                        }
                    }
                    else
                    {
                        // With access control off, every request is granted at once with an empty
                        // session id.
                        _computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(true, "");

                    }
                }
                catch (Exception e)
                {
                    AddLog.Insert(e.Message, "AskAccessControl");
                    // The failed session is cut off, so later admin answers are ignored for it.
                    _computerContext = null;
                }
            }
        }

        /// <summary>
        /// Re-attaches state only when this instance holds no computer. It then resets the
        /// disconnect counter and always returns an empty string. `clientHash` is only printed.
        /// </summary>
        public string Reconnect(string mac, string clientHash)
        {

            try
            {
                Console.WriteLine("Recconect " + mac + " - " + clientHash);

                if(_currentComputer == null)
                {
                    this._computerContext = OperationContext.Current;
                    this._currentComputer = this._localUpdateManager.ComputerList.GetComputer(mac);
                    Console.WriteLine("New connect"+_computerContext?.ToString());
                }

                this._currentComputer.ClearDisconnectTick();
            }
            catch (Exception e)
            {
                AddLog.Insert(e.Message, "Reconnect");
            }

            return "";
        }

        public void Disconnect(string mac)
        {

            // Acts only for the computer that this session holds.
            if (ValidateConnect(mac))
            {
                try
                {

                    _currentComputer.ClearSession();

                    _computerContext = null;
                    _currentComputer = null;

                    // Reloads the list so the freed computer shows as idle.
                    this._localUpdateManager.ReloadComputersList();

                }
                catch (Exception e)
                {
                    this._computerContext = null;
                }
            }

        }
        /// <summary>
        /// The session's end releases the instance: it no longer listens for the admin's answers
        /// </summary>
        public void Dispose()
        {
            _localUpdateManager.AccessResult -= _localUpdateManager_AccessResult;
        }

        public string GetAuthToken()
        {

            // Encrypts the current token with `protectKey`.
            string enToken = StringCipher.Encrypt(_localUpdateManager.Token,protectKey);

            return enToken;
        }
        public string GetSubscriptionToken()
        {

            // Hashes the ASCII bytes of the MAC joined to `Sn_proc`. The 16-byte digest becomes 24
            // Base64 characters, which are then encrypted as "MAC:hash".
            string hash = CreateMD5(
                    WCF.ConnectSettings.user.Mac
                    +
                    WCF.ConnectSettings.user.Sn_proc
                );


            string enToken = StringCipher.Encrypt(WCF.ConnectSettings.user.Mac + ":" + hash, protectKey);

            return enToken;
        }


        /*
         *
         * PRIVATE METHODS 
         *
         */

        bool ValidateConnect(string mac)
        {

            // All four conditions must hold. Any cleared state, a different MAC or access control
            // being switched off rejects the call.
            if (_computerContext != null && _currentComputer != null && _currentComputer.MacAddress == mac && _localUpdateManager.IsAccessControl)
            {
                return true;
            }
            
            
            return false;
        }

        /// <summary>
        /// Ожидаем минуту ответ от админа
        /// </summary>
        async void AwaitAdminEnd()
        {

            // Runs detached from its caller (`async void`), so `SendHandAccess` returns without
            // waiting for the minute to pass.
            await Task.Delay(60000);

            // A Reconnect after a denial leaves an empty Computer (GetComputer of an unknown MAC)
            if (_currentComputer != null && _currentComputer.IsExists)
            {
                // A fresh copy is read, because `_currentComputer` does not see status changes
                // written by other objects.
                Computer c = new Computer();
                c.FindByMacAddress(_currentComputer.MacAddress);

                // A status still at `ask_game_run` means no admin answer arrived, so the request
                // is answered as a denial through the normal handler.
                if (c.Status == ComputerStatus.ask_game_run)
                {

                    this._localUpdateManager_AccessResult(_currentComputer.MacAddress, false);
                }


            }
        }

        async Task AutoAccessControl(string mac, string gameId, string gameName, string description)
        {

            // An empty MAC gets no reply at all.
            if (!string.IsNullOrEmpty(mac))
            {

                try
                {
                    // Stores a new client in the static `CommandsAPI.command`, which replaces any
                    // client already there.
                    CommandsAPI.command = new CommandsAPI(new Property());

                    List<string> productsList = await CommandsAPI.command.GetProductListUser(mac, description);

                    if (productsList.Count > 0)
                    {

                        foreach (string productName in productsList)
                        {

                            TariffAndGame game = new TariffAndGame();

                            game.SelectGameByTariff(productName, gameId);

                            // The first product whose tariff includes `gameId` grants access and
                            // ends the method.
                            if (game.IsExist())
                            {
                                this._computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(true, "");
                                return;
                            }
                        }

                        // Products were found but none of them covers the game, so access is
                        // denied with no manual fallback.
                        this._computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(false, "");
                    }
                    else
                    {
                        // An empty product list, like a failed request below, shows an admin
                        // message box and falls back to manual control.
                        MessageBox.Show("Ошибка. Не найден ни один тариф на компьютере клиента. Сделайте подтверждение доступа в ручную.");
                        AddLog.InsertAsync("Ошибка. Не найден ни один тариф на компьютере клиента. Сделайте подтверждение доступа в ручную.", "AutoAccessControl");
                        this.HandAccessControl(mac, gameId, gameName);
                    }

                }
                catch (Exception e)
                {
                    MessageBox.Show("Ошибка запроса тарифов на компьютере клиента. Сделайте подтверждение доступа в ручную.");
                    AddLog.InsertAsync("Ошибка запроса тарифов на компьютере клиента. Сделайте подтверждение доступа в ручную.", "AutoAccessControl");
                    AddLog.InsertAsync(e.Message, "AutoAccessControl");

                    HandAccessControl(mac, gameId, gameName);
                }
            }


        }

        /// <summary>
        /// Checks whether `gameId` is in the tariff named "Ручное управление".
        /// `InvertManualControl` decides whether that membership grants at once or its absence
        /// does.
        /// </summary>
        void HandAccessControl(string mac, string gameId, string gameName)
        {

            TariffAndGame game = new TariffAndGame();

            game.SelectGameByTariff("Ручное управление", gameId);

            Property property = new Property();


            bool handControlInvert = property.InvertManualControl;

            // Invert Manual
            if (game.IsExist() && !handControlInvert)
            {

                // Not inverted and the game is listed, so access is granted without asking.
                this._computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(true, "");

            }
            else if (!game.IsExist() && handControlInvert)
            {

                // Inverted and the game is not listed, so access is granted without asking.
                this._computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(true, "");
            }
            else
            {

                // The other two cases are sent to the admin.
                SendHandAccess(mac, gameId, gameName);
            }
        }

        void SendHandAccess(string mac,string gameId, string gameName)
        {
            DateTime utcTime = DateTime.UtcNow;


            // Example: the MAC followed by the current Unix seconds, hashed by `CreateClientHash`
            // into 32 hex characters.
            string unixTime = ((DateTimeOffset)utcTime).ToUnixTimeSeconds().ToString();
            string hashData = mac + unixTime;
            string sessionHash = _currentComputer.CreateClientHash(hashData);

            // The `ask_game_run` status must be written before the timer starts, because
            // `AwaitAdminEnd` checks for it.
            _currentComputer.AskAccess(sessionHash,gameId,gameName);

            _localUpdateManager.SoundABeep();

            this.AwaitAdminEnd();

            // Reloads the list so the pending request reaches the admin's view.
            this._localUpdateManager.ReloadComputersList();
        }
        private void _localUpdateManager_AccessResult(string mac, bool access)
        {

            // Events meant for other computers, and those arriving after this session was cleared,
            // fail this check.
            if (ValidateConnect(mac))
            {
                try
                {
                    string sessionId = "";
                    if (access)
                    {
                        sessionId = _currentComputer.SessionId;
                    }

                    // The client gets the stored session id only on a grant. A denial sends an
                    // empty string.
                    _computerContext.GetCallbackChannel<IServiceRgAuthCallback>().RequestAccessControl(access, sessionId);

                    if (access)
                    {
                        _currentComputer.AccessComplite();

                        _localUpdateManager.ReloadComputersList();
                    }
                    else
                    {

                        // A computer added by this request is removed on denial, so a refused
                        // computer leaves no row.
                        if (_currentComputer.New)
                        {
                            _currentComputer.Delete(mac);
                        }

                        // Also clears the session in the database and drops this instance's state.
                        Disconnect(mac);
                    }

                }
                catch (Exception e)
                {
                    // A failed callback cuts off the session, so no further replies are attempted.
                    _computerContext = null;
                }
            }



        }
        /// <summary>
        /// Unlike `Computer.CreateClientHash`, this hashes ASCII bytes and returns Base64 instead
        /// of hex.
        /// </summary>
        private string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                return Convert.ToBase64String(hashBytes);

            }
        }
    }
}
