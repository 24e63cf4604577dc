/*
 * Integration tests that host the auth WCF service in the test process on loopback port 38331 and
 * reach it through RgAuthClient, as club PCs do. The ServiceHost is static and opened once, while
 * the constructor of each test sets the server singletons again: the token, access control on, the
 * user and the admin confirm index. Tests watch answers through ServerEvents.RequestServerAccess
 * and poll Store for status changes before answering with SendAccessResult. Port+1, where no host
 * is opened, exercises the client's fallback and error logging.
 */
using BraviBex;
using BraviBex.Model;
using EvriLin.Model;
using INIFile.Files;
using MyLog;
using RestSharpRgAuthWcf;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UtilityUC;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server hosted as RgAuthServer hosts it, on a loopback port; club PCs talk to it through RgAuthClient
    /// </summary>
    public class AuthServerTests : IDisposable
    {
        const int Port = 38331;
        /// <summary>
        /// Static so that the host outlives each test instance, since xUnit creates a new instance
        /// for every test.
        /// </summary>
        static ServiceHost host;
        readonly LocalUpdateManager manager;

        public AuthServerTests()
        {
            manager = Hosted();
            new Property().SetAdminConfirmIndex(0);
        }

        /// <summary>
        /// The server's singletons set as RgAuthServer sets them, and the service hosted once
        /// </summary>
        internal static LocalUpdateManager Hosted()
        {
            Store.Ready();
            LocalUpdateManager manager = LocalUpdateManager.getInstance();
            manager.Token = "SERVER-TOKEN";
            manager.IsAccessControl = true;
            WCF.ConnectSettings.user = new User { Mac = "001122334455", Sn_proc = "CPU-ID" };
            if (host == null)
            {
                host = new ServiceHost(typeof(ServiceRgAuth));
                // Raises the session limit so that the many client channels opened across the
                // tests are not queued.
                host.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 1000 });
                host.AddServiceEndpoint(typeof(IServiceRgAuth), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + Port + "/LocalRgAuthService");
                // Open runs on a pool thread so that the host does not capture the test's
                // synchronization context for dispatching service calls.
                Task.Run(() => host.Open()).Wait();
            }
            return manager;
        }

        public void Dispose()
        {
            // Clears the inversion that the manual-control test switches on, so that it does not
            // carry into later tests.
            new Property().InvertManualControl = false;
        }

        /// <summary>
        /// Each call makes an INI in a new test folder, aimed at the hosted server or, with another
        /// port, at no server.
        /// </summary>
        internal static RentalGamesIni ClubIni(int port = Port)
        {
            var ini = new RentalGamesIni(TestFolder.Create());
            ini.ServerIpAddress = "127.0.0.1";
            ini.ServerPort = port;
            return ini;
        }

        [Fact]
        public async Task ClubPcGetsTokenFromServerAndFallsBackToStoredOne()
        {
            RentalGamesIni ini = ClubIni();
            string wmic = AuthData.GetWMIC();
            TokensServerAuth tokens = await new TokenManager(wmic, Folder(ini)).GetAuthToken();
            Assert.Equal("SERVER-TOKEN", tokens.Token);
            // The subscription token is the MAC, a colon, and the Base64 MD5 of the MAC followed
            // by the processor id, taken from the user set in Hosted.
            string hash = Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("001122334455CPU-ID")));
            Assert.Equal("001122334455:" + hash, tokens.AuthServerPlusToken);
            // The received token is kept encrypted in the INI, with the processor id as
            // passphrase.
            Assert.Equal("SERVER-TOKEN", StringCipherUtility.Decrypt(ini.TokenEncrypt, wmic));

            // the server is not there: the stored token
            ini.ServerPort = Port + 1;
            // The same INI folder is read again, so with no server the encrypted stored token is
            // used and the subscription token is empty.
            tokens = await new TokenManager(wmic, Folder(ini)).GetAuthToken();
            Assert.Equal("SERVER-TOKEN", tokens.Token);
            Assert.Equal("", tokens.AuthServerPlusToken);

            // A fresh INI with neither a stored token nor a server must throw; a plain Token
            // written to the INI is used after that.
            RentalGamesIni none = ClubIni(Port + 1);
            await Assert.ThrowsAsync<TokenServerAndEncryptEmptyException>(() => new TokenManager(wmic, Folder(none)).GetAuthToken());
            none.Token = "INI-TOKEN";
            Assert.Equal("INI-TOKEN", (await new TokenManager(wmic, Folder(none)).GetAuthToken()).Token);
        }

        [Fact]
        public async Task AccessRequestIsAnsweredByTheAdmin()
        {
            string mac = Store.NewMac();
            Task<bool> answer = Ask(mac, "game-1");
            // The request waits for the admin, so the test polls until Store marks the PC as
            // asking.
            await WaitFor(() => Store.Find(mac).Status == ComputerStatus.ask_game_run);
            Assert.Equal("game-1", Store.Find(mac).GameId);
            manager.SendAccessResult(mac, true);
            Assert.True(await answer);
            Assert.Equal(ComputerStatus.game_run, Store.Find(mac).Status);

            string denied = Store.NewMac();
            answer = Ask(denied, "game-1");
            await WaitFor(() => Store.Find(denied).Status == ComputerStatus.ask_game_run);
            manager.SendAccessResult(denied, false);
            Assert.False(await answer);
            Assert.False(Store.Find(denied).IsExists);

            // a request asked twice on one session is answered once
            var answers = new Answers();
            string twice = Store.NewMac();
            // A raw duplex channel with its own callback counts the answers, and both requests go
            // out on one session.
            IServiceRgAuth channel = await Task.Run(() =>
            {
                IServiceRgAuth c = new DuplexChannelFactory<IServiceRgAuth>(new InstanceContext(answers), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + Port + "/LocalRgAuthService").CreateChannel();
                ((ICommunicationObject)c).Open();
                c.AskAccessControl(twice, "PC", "game-1", "Game", "");
                c.AskAccessControl(twice, "PC", "game-1", "Game", "");
                // a two-way call on the session comes back after both one-way requests
                c.GetAuthToken();
                return c;
            });
            await WaitFor(() => Store.Find(twice).Status == ComputerStatus.ask_game_run);
            manager.SendAccessResult(twice, true);
            await WaitFor(() => answers.Count > 0);
            // The extra second gives a duplicate answer time to arrive before the count is
            // checked.
            await Task.Delay(1000);
            Assert.Equal(1, answers.Count);
            ((ICommunicationObject)channel).Abort();

            // the server is not there: the client's failed call is logged
            string log = AddLog.GetLogPath();
            // Only log text written after this offset is searched, so earlier entries cannot
            // match.
            int from = File.ReadAllText(log).Length;
            await new RgAuthClient(ClubIni(Port + 1)).AskAccessControl(Store.NewMac(), "PC", "game-1", "Game", "");
            Assert.Contains("->AskAccessControl Exeption: Connect", File.ReadAllText(log).Substring(from));
        }

        /// <summary>
        /// Interlocked keeps the count exact if callbacks arrive on different threads.
        /// </summary>
        class Answers : IServiceRgAuthCallback
        {
            public int Count;
            public void RequestAccessControl(bool access, string clientHash = "") => Interlocked.Increment(ref Count);
            public void AwaitAccessControl() { }
            public ComputerState GetComputerState() => new ComputerState();
        }

        [Fact]
        public async Task ManualControlTariffAllowsAtOnceAndInvertTurnsItRound()
        {
            // Puts mapped-game under the manual control tariff: with access control off any game
            // is allowed, and with it on a mapped game is allowed without waiting for the admin.
            new TariffAndGame().AddGameToTariff("Ручное управление", "mapped-game");
            manager.IsAccessControl = false;
            Assert.True(await Ask(Store.NewMac(), "any-game"));
            manager.IsAccessControl = true;
            Assert.True(await Ask(Store.NewMac(), "mapped-game"));

            // With the inversion on, an unmapped game is allowed at once and a mapped one waits
            // for the admin.
            new Property().InvertManualControl = true;
            Assert.True(await Ask(Store.NewMac(), "unmapped-game"));
            string mac = Store.NewMac();
            Task<bool> answer = Ask(mac, "mapped-game");
            await WaitFor(() => Store.Find(mac).Status == ComputerStatus.ask_game_run);
            manager.SendAccessResult(mac, false);
            Assert.False(await answer);
        }

        [Fact]
        public async Task UnansweredRequestIsDeniedAfterAMinuteWhileTheTimerKeepsTheLink()
        {
            string kept = Store.NewMac();
            var client = new RgAuthClient(ClubIni());
            Task<bool> allowed = Ask(kept, "game-2", client);
            await WaitFor(() => Store.Find(kept).Status == ComputerStatus.ask_game_run);
            manager.SendAccessResult(kept, true);
            Assert.True(await allowed);
            Store.Find(kept).AddDisconnectTick();
            Store.Find(kept).AddDisconnectTick();

            string unanswered = Store.NewMac();
            // Given 70 s, the unanswered request is expected to be denied after about a minute;
            // meanwhile the kept client's ticks should be cleared.
            Assert.False(await Ask(unanswered, "game-2", milliseconds: 70000));
            // the client's minute timer called Reconnect
            await WaitFor(() => Store.Find(kept).DisconnectTimer == 0);

            // A server disconnect is expected to return the kept PC to status none.
            ServerEvents.getInstance().ServerDisconnect();
            await WaitFor(() => Store.Find(kept).Status == ComputerStatus.none);
        }

        /// <summary>
        /// Subscribes a one-shot handler, sends the request on a pool thread, and returns the
        /// answer or throws TimeoutException; the event carries only the bool, so the first answer
        /// raised after subscribing is taken, whichever PC it belongs to.
        /// </summary>
        internal static Task<bool> Ask(string mac, string gameId, RgAuthClient client = null, int milliseconds = 15000, string description = "")
        {
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            ServerEvents.OnRequestServerAccess handler = null;
            // handler is declared before it is assigned so that the lambda can unsubscribe itself.
            handler = access => { ServerEvents.getInstance().RequestServerAccess -= handler; answer.TrySetResult(access); };
            ServerEvents.getInstance().RequestServerAccess += handler;
            // off the test's synchronization context, as a club PC program calls it
            _ = Task.Run(() => (client ?? new RgAuthClient(ClubIni())).AskAccessControl(mac, "PC-" + mac, gameId, "Game " + gameId, description));
            return Within(answer.Task, milliseconds);
        }

        static async Task<bool> Within(Task<bool> answer, int milliseconds)
        {
            if (await Task.WhenAny(answer, Task.Delay(milliseconds)) != answer) throw new TimeoutException("no answer");
            return answer.Result;
        }

        /// <summary>
        /// Polls every 100 ms for up to 70 s, long enough to cover the server's one-minute denial.
        /// </summary>
        static async Task WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 70000) throw new TimeoutException();
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// TokenManager is given the INI's folder, not the file path.
        /// </summary>
        static string Folder(RentalGamesIni ini) => System.IO.Path.GetDirectoryName(ini.path);


    }
}
