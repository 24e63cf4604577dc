using BraviBex.API;
using EvriLin.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Gizmo and LanGame stand-ins on loopback ports, for the tests of one class
    /// </summary>
    public class ClubSystems : IDisposable
    {
        /// <summary>
        /// Fixed loopback ports that Use below also reads, so the stubs and the CommandsAPI
        /// settings point at the same numbers; a change here keeps both in step.
        /// </summary>
        public const int GizmoPort = 38401, LanGamePort = 38402;
        readonly List<Process> servers = new List<Process>();

        public ClubSystems()
        {
            Start(GizmoPort, "gizmo", "admin gizmo-pass");
            Start(LanGamePort, "langame", "lg-key");
        }

        /// <summary>
        /// The access string goes into the argument line unquoted, so its words arrive as separate
        /// script arguments: the Gizmo stub gets a login and a password, the LanGame stub a single
        /// key.
        /// </summary>
        void Start(int port, string name, string access)
        {
            string folder = Path.Combine(ClubUserTests.Root, "stubs", name);
            servers.Add(Process.Start(new ProcessStartInfo("python3", $"{folder}/server.py {port} {access} {folder}/data.json") { UseShellExecute = false }));
            // WaitForPort blocks until the port accepts connections, so the fixture constructor
            // returns only once both stubs listen.
            TestFolder.WaitForPort(port, true);
        }

        public void Dispose()
        {
            // Each server is killed and then waited for, so the stubs have ended by the time the
            // fixture is disposed.
            foreach (Process server in servers) { server.Kill(); server.WaitForExit(); }
        }
    }

    public class ClubSystemTests : IClassFixture<ClubSystems>, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public ClubSystemTests() { AuthServerTests.Hosted(); }

        public void Dispose() { new Property().SetAdminConfirmIndex(0); }

        /// <summary>
        /// Stores settings for the chosen system and returns a CommandsAPI over a fresh Property,
        /// which reads them back from the store, the same round trip StoreTests checks. A non-null
        /// password replaces the default credential so that a test can send a wrong one; for none,
        /// only the type is written.
        /// </summary>
        static CommandsAPI Use(Property.APIType type, string password = null)
        {
            var p = new Property();
            p.AdminConfirmType = type;
            switch (type)
            {
                case Property.APIType.api_gizmo:
                    p.ShellHost = "http://127.0.0.1"; p.ShellPort = ClubSystems.GizmoPort; p.ShellLogin = "admin"; p.ShellPassword = password ?? "gizmo-pass";
                    break;
                case Property.APIType.api_langame:
                    p.ShellHost = "http://127.0.0.1"; p.ShellPort = ClubSystems.LanGamePort; p.ShellPassword = password ?? "lg-key";
                    break;
                case Property.APIType.api_asta:
                    p.ShellHost = "127.0.0.1"; p.ShellPort = 0; p.ShellLogin = "asta"; p.ShellPassword = "asta-pass"; p.ShellDBName = "asta";
                    break;
            }
            return new CommandsAPI(new Property());
        }

        [Fact]
        public async Task TariffCatalogueOfEachSystem()
        {
            var none = await Use(Property.APIType.none).GetProductAll();
            // With no club system, the catalogue is a single manual-control entry.
            Assert.Equal("Ручное управление", Assert.Single(none).Name);

            var gizmo = await Use(Property.APIType.api_gizmo).GetProductAll();
            Assert.Equal(new[] { "Ночь", "Утро", "Чипсы" }, gizmo.Select(t => t.Name));

            var langame = await Use(Property.APIType.api_langame).GetProductAll();
            // LanGame tariffs carry an Id as well as a Name, and the later lookups depend on that
            // Id.
            Assert.Equal(new[] { "Пакет 3 часа:1", "Ночной:2" }, langame.Select(t => t.Name + ":" + t.Id));

            var asta = await Use(Property.APIType.api_asta).GetProductAll();
            // Asta's order is not fixed by this test, so the names are sorted before comparing.
            Assert.Equal(new[] { "Блок 2 часа", "Пакет Ночь", "Свободная игра" }, asta.Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task TariffsRunningOnAPc()
        {
            CommandsAPI gizmo = Use(Property.APIType.api_gizmo);
            // Gizmo and Asta find a PC by its MAC, which is the first argument. LanGame ignores
            // the MAC and reads the second argument as a colon-separated pair.
            Assert.Equal(new[] { "Ночь" }, await gizmo.GetProductListUser("AABBCC001101", ""));
            Assert.Equal(new[] { "Утро" }, await gizmo.GetProductListUser("AABBCC001102", ""));
            Assert.Empty(await gizmo.GetProductListUser("AABBCC001103", ""));
            Assert.Empty(await gizmo.GetProductListUser("AABBCC009999", ""));

            CommandsAPI langame = Use(Property.APIType.api_langame);
            // LanGame answers with tariff Ids, not names. "650:1001" matches no running tariff,
            // and "650" without a colon yields nothing.
            Assert.Equal(new[] { "1" }, await langame.GetProductListUser("", "650:1150"));
            Assert.Equal(new[] { "2" }, await langame.GetProductListUser("", "501:1001"));
            Assert.Empty(await langame.GetProductListUser("", "650:1001"));
            Assert.Empty(await langame.GetProductListUser("", "650"));

            CommandsAPI asta = Use(Property.APIType.api_asta);
            Assert.Equal(new[] { "Пакет Ночь" }, await asta.GetProductListUser("AABBCC002201", ""));
            Assert.Equal(new[] { "Свободная игра" }, await asta.GetProductListUser("AABBCC002202", ""));
            Assert.Equal(new[] { "Блок 2 часа" }, await asta.GetProductListUser("AABBCC002203", ""));
            Assert.Empty(await asta.GetProductListUser("AABBCC002204", ""));
            Assert.Empty(await asta.GetProductListUser("AABBCC009999", ""));
        }

        [Fact]
        public async Task WrongGizmoPasswordOrLanGameKeyThrows()
        {
            // A wrong Gizmo password and a wrong LanGame key are both expected to surface from
            // GetProductListUser as ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => Use(Property.APIType.api_gizmo, "wrong").GetProductListUser("AABBCC001101", ""));
            await Assert.ThrowsAsync<ArgumentNullException>(() => Use(Property.APIType.api_langame, "wrong").GetProductListUser("", "650:1150"));
        }

        [Fact]
        public async Task ServerAnswersByTheClubSystemsTariff()
        {
            // The map is keyed by what GetProductListUser returns: the tariff name for Gizmo and
            // Asta, and the Id "1" for LanGame's package. All three keys lead to the same game.
            new TariffAndGame().AddGameToTariff("Ночь", "night-game");
            new TariffAndGame().AddGameToTariff("1", "night-game");
            new TariffAndGame().AddGameToTariff("Пакет Ночь", "night-game");

            // The returned object is dropped. Only the settings Use writes matter here, and the
            // following Ask answers depend on them.
            Use(Property.APIType.api_gizmo);
            Assert.True(await AuthServerTests.Ask("AABBCC001101", "night-game"));
            Assert.False(await AuthServerTests.Ask("AABBCC001102", "night-game"));

            Use(Property.APIType.api_langame);
            // A new MAC is used because LanGame matches by description, so any MAC works and none
            // collides with other tests' computers.
            Assert.True(await AuthServerTests.Ask(Store.NewMac(), "night-game", description: "650:1150"));
            Assert.False(await AuthServerTests.Ask(Store.NewMac(), "night-game", description: "501:1001"));

            Use(Property.APIType.api_asta);
            Assert.True(await AuthServerTests.Ask("AABBCC002201", "night-game"));
            Assert.False(await AuthServerTests.Ask("AABBCC002202", "night-game"));
        }
    }
}
