/*
 * Runs one access cycle of a club PC as a console program. It prints the current user, then gets
 * the auth tokens keyed by the processor id and prints them, or prints the exception type and
 * message. It then subscribes to the server's access answer, sends the access request and waits up
 * to 70 seconds for the answer.
 */
using BraviBex.Model;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using UtilityUC;

namespace BraviBex
{
    /// <summary>
    /// Пример клубного ПК: пользователь, токен и ответ сервера на запрос доступа к игре.
    /// ClubPC.exe GAME_ID GAME_NAME [MAC] [-user NAME]
    /// </summary>
    class Program
    {
        static async Task Main(string[] args)
        {
            // Drops "-user" and the word after it, leaving only positional words: 7 Doom -user Ann
            // gives 7 and Doom.
            string[] words = args.Where((a, i) => a != "-user" && (i == 0 || args[i - 1] != "-user")).ToArray();
            string gameId = words.ElementAtOrDefault(0) ?? "1";
            string gameName = words.ElementAtOrDefault(1) ?? "";
            // Without a MAC argument, the first non-loopback interface with a non-empty address is
            // used, as the hex digits that PhysicalAddress.ToString gives; if there is none, mac
            // stays null.
            string mac = words.ElementAtOrDefault(2) ?? NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault(m => m.Length > 0);

            ClientClub club = new ClientClub();
            Console.WriteLine("Пользователь: " + await club.GetCurrentUser());

            try
            {
                TokensServerAuth tokens = await new TokenManager(AuthData.GetWMIC()).GetAuthToken();
                Console.WriteLine("Токен: " + tokens.Token);
                Console.WriteLine("Токен подписки: " + tokens.AuthServerPlusToken);
            }
            catch (Exception e)
            {
                Console.WriteLine("Токен: " + e.GetType().Name + ": " + e.Message);
            }

            // The handler is attached before the request is sent so that an early answer is not
            // missed; RunContinuationsAsynchronously keeps the thread that raises the event from
            // running the rest of Main.
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            ServerEvents.getInstance().RequestServerAccess += access => answer.TrySetResult(access);
            await new RgAuthClient().AskAccessControl(mac, Environment.MachineName, gameId, gameName, await club.GetCurrentUser(true));
            // Whichever task finishes first decides the output; Result is read only when the
            // answer task has completed.
            bool answered = await Task.WhenAny(answer.Task, Task.Delay(70000)) == answer.Task;
            Console.WriteLine("Ответ сервера: " + (answered ? (answer.Task.Result ? "allow" : "deny") : "нет ответа"));
        }
    }
}
