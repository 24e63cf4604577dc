/*
 * Checks RentalGamesIni and ManagerIni against a rentalgames.ini in a new folder for each test.
 * The typed getters write their default when a key is missing and fall back to that default on a
 * value they cannot use, while IniReadValue still returns the raw text.
 */
using INIFile;
using INIFile.Files;
using System.IO;
using UtilityUC;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void GettersOnEmptyFileReturnAndWriteDefaults()
        {
            string folder = TestFolder.Create();
            var ini = new RentalGamesIni(folder);
            // Reading alone writes the defaults into the file under their sections, as the text
            // checks below show.
            Assert.Equal(3000, ini.TimerAccountSelect);
            Assert.Equal("ru", ini.Language);
            Assert.Equal(3833, ini.ServerPort);
            Assert.True(ini.IsEncryptToken);
            string text = File.ReadAllText(Path.Combine(folder, "rentalgames.ini"));
            Assert.Contains("[display]", text);
            Assert.Contains("timer_account_select=3000", text);
            Assert.Contains("auth_server_port=3833", text);
        }

        [Fact]
        public void SetterValueIsReadBackAndOtherKeysStay()
        {
            string folder = TestFolder.Create();
            var ini = new RentalGamesIni(folder);
            // ServerIpAddress is set twice: the later value wins, and keys set in between survive
            // the rewrite.
            ini.ServerIpAddress = "10.1.1.1";
            ini.PathIcafe = @"C:\icafe";
            ini.TimerAccountSelect = 500;
            ini.ServerIpAddress = "127.0.0.1";
            var again = new RentalGamesIni(folder);
            Assert.Equal("127.0.0.1", again.ServerIpAddress);
            Assert.Equal(@"C:\icafe", again.PathIcafe);
            Assert.Equal(500, again.TimerAccountSelect);
        }

        [Fact]
        public void TypedGettersFallBack()
        {
            var ini = new RentalGamesIni(TestFolder.Create());
            ini.IniWriteValue("display", "language", "de");
            ini.IniWriteValue("authorization", "is_encript_token", "yes");
            ini.IniWriteValue("authorization", "auth_server_port", "-5");
            ini.IniWriteValue("display", "timer_account_select", "abc");
            // "de" is not an accepted language, so the getter gives "ru". "yes" is not read as a
            // boolean, so the default true comes back. -5 gives 3833, and "abc" gives 3000.
            Assert.Equal("ru", ini.Language);
            Assert.True(ini.IsEncryptToken);
            Assert.Equal(3833, ini.ServerPort);
            Assert.Equal(3000, ini.TimerAccountSelect);
            Assert.Equal("de", ini.IniReadValue("display", "language"));
        }

        [Fact]
        public void AuthTypeFollowsServerThenToken()
        {
            var ini = new RentalGamesIni(TestFolder.Create());
            // A server address outranks a token, and with neither the type is "none".
            Assert.Equal("none", ini.GetAuthType());
            ini.TokenEncrypt = "x";
            Assert.Equal("token", ini.GetAuthType());
            ini.ServerIpAddress = "127.0.0.1";
            Assert.Equal("auth_server", ini.GetAuthType());
        }

        [Fact]
        public void AdminConfirmIndexRoundTrips()
        {
            var ini = new RentalGamesIni(TestFolder.Create());
            // Index 2 maps to api_gizmo. Index 7 is out of range, so it stores none and reads back
            // as 0.
            ini.SetAdminConfirmIndex(2);
            Assert.Equal("api_gizmo", ini.AdminConfirmType);
            Assert.Equal(2, ini.GetAdminConfirmIndex());
            ini.SetAdminConfirmIndex(7);
            Assert.Equal("none", ini.AdminConfirmType);
            Assert.Equal(0, ini.GetAdminConfirmIndex());
        }

        [Fact]
        public void DBCryptPasswordIsStoredEncrypted()
        {
            string folder = TestFolder.Create();
            var ini = new RentalGamesIni(folder);
            Assert.Equal("", ini.DBCryptPassword);
            ini.DBCryptPassword = "secret-pass";
            string stored = ini.IniReadValue("auth_server", "db_cr");
            Assert.NotEmpty(stored);
            // The stored text differs from the password, and a new instance still decrypts it.
            Assert.DoesNotContain("secret-pass", File.ReadAllText(Path.Combine(folder, "rentalgames.ini")));
            Assert.Equal("secret-pass", new RentalGamesIni(folder).DBCryptPassword);
            // ключ - ProcessorId этой машины из wmic
            Assert.NotEmpty(AuthData.WMIC);
            // Decrypting with a key that differs by one character throws.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => StringCipherUtility.Decrypt(stored, AuthData.WMIC + "x"));
        }

        [Fact]
        public void ManagerIniReadsAndWritesRentalgamesIni()
        {
            string folder = TestFolder.Create();
            Assert.Equal("def", ManagerIni.Read_ini("main", "key", "def", folder));
            // Without write_def, a read returns the default and creates no file.
            Assert.False(File.Exists(Path.Combine(folder, "rentalgames.ini")));
            Assert.Equal("def", ManagerIni.Read_ini("main", "key", "def", folder, write_def: true));
            Assert.Equal("def", new INIManager(Path.Combine(folder, "rentalgames.ini")).IniReadValue("main", "key"));

            // Writing "" reports true, yet the next read still finds "def", so an empty value
            // leaves the stored one in place.
            Assert.True(ManagerIni.Write_ini("main", "key", "", folder));
            Assert.Equal("def", ManagerIni.Read_ini("main", "key", "other", folder));
            Assert.True(ManagerIni.Write_ini("main", "key", "new", folder));
            Assert.Equal("new", ManagerIni.Read_ini("main", "key", "other", folder));
        }
    }
}
