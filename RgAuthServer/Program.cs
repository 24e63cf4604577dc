/*
 * Starts the local authorization server. It checks the database, fills LocalUpdateManager with an
 * auth token and the access-control setting, publishes ServiceRgAuth over net.tcp, and then turns
 * console lines into the administrator's answers. Changes to the computer list reprint the pending
 * requests, and each PlaySound event beeps.
 */
using BraviBex.Model;
using BraviBex.SQLite;
using INIFile.Files;
using RestSharpRgAuthWcf;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.ServiceModel.Description;
using UtilityUC;

namespace BraviBex
{
    /// <summary>
    /// Запуск локального сервера авторизации: хранилище, токен, WCF служба и ответы администратора
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Check runs first, since it sets the database key and schema; on failure the process
            // ends before anything else starts.
            if (!new DBManagerCrypt().Check()) return;

            RentalGamesIni ini = new RentalGamesIni("");
            AuthData.GetWMIC();
            LocalUpdateManager manager = LocalUpdateManager.getInstance();
            // Result blocks Main until the token request completes; GetWMIC must have filled
            // AuthData.WMIC beforehand.
            manager.Token = new TokenManager(AuthData.WMIC).GetAuthToken().Result.Token;
            manager.IsAccessControl = ini.IsAccessControl;
            WCF.ConnectSettings.user = new User { Mac = GetMac(), Sn_proc = AuthData.WMIC };

            string address = "net.tcp://" + ini.ServerIpAddress + ":" + ini.ServerPort + "/LocalRgAuthService";
            ServiceHost host = new ServiceHost(typeof(ServiceRgAuth));
            // a session for each club PC; Mono's default allows only 10 at once
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000 });
            // The binding has security mode None, so clients need a binding with the same mode to
            // connect.
            host.AddServiceEndpoint(typeof(IServiceRgAuth), new NetTcpBinding(SecurityMode.None), address);
            host.Open();

            manager.ChangeComputersList += () => PrintRequests(manager);
            manager.PlaySound += () => Console.Beep();
            Console.WriteLine("Сервер авторизации: " + address + " (ответ: allow MAC | deny MAC)");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Only two-word lines starting exactly with allow or deny are acted on; extra
                // spaces are ignored, and anything else is dropped without a message.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && (words[0] == "allow" || words[0] == "deny"))
                    manager.SendAccessResult(words[1], words[0] == "allow");
            }
            // ReadLine returns null when standard input ends, which is the only way out of the
            // loop.
            host.Close();
        }

        /// <summary>
        /// Компьютеры, ожидающие ответа администратора
        /// </summary>
        static void PrintRequests(LocalUpdateManager manager)
        {
            foreach (Computer computer in manager.ComputerList.GetComputerList().Where(c => c.Status == ComputerStatus.ask_game_run))
                Console.WriteLine("Запрос: " + computer.Name + " " + computer.MacAddress + " " + computer.GameId + " " + computer.GameName);
        }

        static string GetMac()
        {
            // Takes the first non-loopback interface with a non-empty address, in the order the
            // system lists them, written as hex digits without separators; the result is an empty
            // string if there is none.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(m => m.Length > 0) ?? "";
        }
    }
}
