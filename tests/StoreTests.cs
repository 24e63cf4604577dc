/*
 * Exercises the SQLCipher store rg_as_base.db and the plain evrilin_base.db through the model
 * classes. Store.Ready in the constructor triggers Store's static constructor, so the shared store
 * is rebuilt once per run before the first test here touches it. Tests share that store: the
 * computer tests use MACs from Store.NewMac and delete their rows at the end, and settings changed
 * for one check are set back.
 */
using BraviBex.Model;
using BraviBex.Model.DB;
using BraviBex.SQLite;
using EvriLin.Model;
using Microsoft.Data.Sqlite;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Setting the protected _dbFileName makes Check build a store in a temporary file instead
        /// of the shared one.
        /// </summary>
        class StoreInFile : DBManagerCrypt
        {
            public StoreInFile(string file) { _dbFileName = file; }
        }

        public StoreTests() { Store.Ready(); }

        [Fact]
        public void CheckCreatesEncryptedStoreOnceWithSeededSettings()
        {
            string file = Path.Combine(TestFolder.Create(), "rg_as_base.db");
            Assert.True(new StoreInFile(file).Check());

            // cipher_version only answers when SQLCipher opened the file, which the default store
            // password in Store.Scalar does here.
            Assert.Equal("4.5.5 community", Store.Scalar("PRAGMA cipher_version;", file));
            string schema = (string)Store.Scalar("SELECT group_concat(sql, ';') FROM sqlite_master;", file);
            Assert.Contains("CREATE TABLE properties", schema);
            Assert.Contains("CREATE TABLE tariff_and_games", schema);
            Assert.Contains("need_update", schema);
            Assert.Contains("is_download", schema);
            Assert.Equal("none", Store.Scalar("SELECT value FROM properties WHERE property = 'AdminConfirmType';", file));
            Assert.Equal("false", Store.Scalar("SELECT value FROM properties WHERE property = 'InvertManualControl';", file));
            long rows = (long)Store.Scalar("SELECT count(*) FROM properties;", file);

            // A second Check on the same file leaves the schema text and the properties row count
            // unchanged.
            Assert.True(new StoreInFile(file).Check());
            Assert.Equal(schema, Store.Scalar("SELECT group_concat(sql, ';') FROM sqlite_master;", file));
            Assert.Equal(rows, Store.Scalar("SELECT count(*) FROM properties;", file));

            // An empty password opens the file as plain SQLite, which fails on the encrypted file.
            Assert.Throws<SqliteException>(() => Store.Scalar("SELECT count(*) FROM sqlite_master;", file, ""));
        }

        [Fact]
        public void PlainDatabaseIsMadeOnceWithItsVersionInTheStore()
        {
            // The path is relative, so the file lives in the working directory.
            File.Delete("evrilin_base.db");
            new DBManager().Check();
            object Plain(string sql) => Store.Scalar(sql, "evrilin_base.db", "");
            string schema = (string)Plain("SELECT group_concat(sql, ';') FROM sqlite_master;");
            Assert.Contains("CREATE TABLE computers", schema);
            Assert.Equal("none", Plain("SELECT value FROM properties WHERE property = 'AdminConfirmType';"));
            Assert.Equal("", Plain("SELECT value FROM properties WHERE property = 'TariffBaseCryptPassword';"));
            // After Check, Property reports store version 501.
            Assert.Equal(501, new EvriLin.Model.Property().BdVersion);
            long rows = (long)Plain("SELECT count(*) FROM properties;");

            new DBManager().Check();
            Assert.Equal(rows, Plain("SELECT count(*) FROM properties;"));
            Assert.Equal(schema, Plain("SELECT group_concat(sql, ';') FROM sqlite_master;"));
        }

        [Fact]
        public void ServerSettingsAreReadAndWritten()
        {
            var p = new Property();
            p.ShellHost = "http://127.0.0.1";
            p.ShellPort = 8080;
            p.ShellLogin = "admin";
            p.ShellDBName = "asta";
            p.InvertManualControl = true;
            p.ShellPassword = "pass-word";
            var q = new Property();
            Assert.Equal("http://127.0.0.1", q.ShellHost);
            Assert.Equal(8080, q.ShellPort);
            Assert.Equal("admin", q.ShellLogin);
            Assert.Equal("asta", q.ShellDBName);
            // ShellDBType was never set, yet it reads "mysql", its default.
            Assert.Equal("mysql", q.ShellDBType);
            Assert.True(q.InvertManualControl);
            Assert.Equal("pass-word", q.ShellPassword);
            // The raw stored password differs from the value Property returns.
            Assert.NotEqual("pass-word", Store.Scalar("SELECT value FROM properties WHERE property = 'ShellPassword';"));

            // Index 4 maps to api_langame, and an out-of-range 9 falls back to none.
            q.SetAdminConfirmIndex(4);
            Assert.Equal(Property.APIType.api_langame, new Property().AdminConfirmType);
            Assert.Equal(4, q.GetAdminConfirmIndex());
            q.SetAdminConfirmIndex(9);
            Assert.Equal(Property.APIType.none, new Property().AdminConfirmType);
            // Set back because other tests read the same store.
            q.InvertManualControl = false;
        }

        [Fact]
        public void TariffToGameMap()
        {
            var map = new TariffAndGame();
            map.AddGameToTariff("Тариф-map", "g1");
            Assert.True(map.IsExist());
            // Adding g1 again leaves one entry, as the list of g1 and g2 shows.
            new TariffAndGame().AddGameToTariff("Тариф-map", "g1");
            new TariffAndGame().AddGameToTariff("Тариф-map", "g2");
            var list = new TariffAndGameList();
            Assert.Equal(new[] { "g1", "g2" }, list.SelectAllGamesByTariff("Тариф-map"));

            var found = new TariffAndGame();
            found.SelectGameByTariff("Тариф-map", "g2");
            Assert.True(found.IsExist());
            Assert.Equal("g2", found.GameRentalId);

            map.RemoveGameFromTariff("Тариф-map", "g1");
            var gone = new TariffAndGame();
            gone.SelectGameByTariff("Тариф-map", "g1");
            Assert.False(gone.IsExist());
            Assert.Equal(new[] { "g2" }, list.SelectAllGamesByTariff("Тариф-map"));
        }

        [Fact]
        public void ComputerLifecycle()
        {
            string mac = Store.NewMac();
            var c = new Computer();
            // An empty name is refused. A second computer with the same MAC is refused with a
            // message that quotes the MAC as an IP.
            Assert.Equal("Не введены имя или Ip адресс", c.Add("", mac));
            Assert.Equal("Компьютер добавлен.", c.Add("PC-1", mac, true));
            Assert.Equal("Компьютер с IP (" + mac + ") уже существует.", c.Add("PC-2", mac));
            // c is not loaded by Add, so AskAccess finds no computer until FindByMacAddress loads
            // the row.
            Assert.Equal("Не найден компьютер", c.AskAccess("h", "g", "n"));

            c.FindByMacAddress(mac);
            Assert.True(c.IsExists);
            Assert.True(c.New);
            c.Edit("PC-renamed");
            // The arguments are a session id, a game id and a name. The call moves the computer to
            // ask_game_run and stores the session id.
            c.AskAccess("hash", "42", "Game");
            Computer read = Store.Find(mac);
            Assert.Equal("PC-renamed", read.Name);
            Assert.Equal(ComputerStatus.ask_game_run, read.Status);
            Assert.Equal("hash", read.SessionId);

            // AccessComplite moves the computer to game_run, clears New and sets SessionStart.
            // Each tick adds one, giving 2.
            c.AccessComplite();
            c.AddDisconnectTick();
            c.AddDisconnectTick();
            read = Store.Find(mac);
            Assert.Equal(ComputerStatus.game_run, read.Status);
            Assert.False(read.New);
            Assert.True(read.SessionStart > 0);
            Assert.Equal(2, read.DisconnectTimer);
            c.ClearDisconnectTick();
            Assert.Equal(0, Store.Find(mac).DisconnectTimer);

            // ClearSession returns the status to none and empties GameId.
            c.ClearSession();
            read = Store.Find(mac);
            Assert.Equal(ComputerStatus.none, read.Status);
            Assert.Equal("", read.GameId);

            c.Delete(mac);
            Assert.False(Store.Find(mac).IsExists);
        }

        [Fact]
        public void ComputerListUpdatesAllComputers()
        {
            string running = Store.NewMac();
            string asking = Store.NewMac();
            new Computer().Add("run", running);
            new Computer().Add("ask", asking);
            Store.Find(running).AccessComplite();
            Store.Find(asking).AskAccess("h", "1", "g");

            var list = new ComputerList();
            Assert.Contains(list.GetComputerList(), x => x.MacAddress == running);
            Assert.Equal("run", list.GetComputer(running).Name);
            Assert.False(list.GetComputer("unknown").IsExists);

            // Afterwards the running computer reads a timer of 3 and stays game_run, while the
            // asking one drops to none.
            list.ClearTimer();
            list.ClearStatus();
            Assert.Equal(3, Store.Find(running).DisconnectTimer);
            Assert.Equal(ComputerStatus.game_run, Store.Find(running).Status);
            Assert.Equal(ComputerStatus.none, Store.Find(asking).Status);

            list.AddFlagNeedUpdateAllComputers();
            list.AddStatusDisconnectAllComputers();
            // A minimum of 1 means every row is flagged. A zero sum of the two maxima means both
            // columns are zero on every row, assuming the flags are 0 or 1.
            Assert.Equal(1L, Store.Scalar("SELECT min(need_update) FROM computers;"));
            Assert.Equal(0L, Store.Scalar("SELECT max(is_connect) + max(is_download) FROM computers;"));
            Store.Find(running).Delete(running);
            Store.Find(asking).Delete(asking);
        }

        [Fact]
        public void MinuteCheckTicksRunningComputersAndClearsLostSessions()
        {
            string fresh = Store.NewMac();
            string lost = Store.NewMac();
            new Computer().Add("fresh", fresh);
            new Computer().Add("lost", lost);
            Store.Find(fresh).AccessComplite();
            Computer l = Store.Find(lost);
            l.AccessComplite();
            // Six ticks are enough for the check below to treat this session as lost.
            for (int i = 0; i < 6; i++) l.AddDisconnectTick();

            // Constructing the manager starts its periodic check; the object itself is not kept.
            new LocalUpdateManager();

            var watch = Stopwatch.StartNew();
            // the first tick runs on a pool thread, which earlier tests may keep busy for a while
            while (Store.Find(lost).Status != ComputerStatus.none && watch.ElapsedMilliseconds < 60000) Thread.Sleep(100);
            Assert.Equal(ComputerStatus.none, Store.Find(lost).Status);
            // The fresh computer got at least one tick and stays running.
            Assert.True(Store.Find(fresh).DisconnectTimer >= 1);
            Assert.Equal(ComputerStatus.game_run, Store.Find(fresh).Status);
            Store.Find(fresh).Delete(fresh);
            Store.Find(lost).Delete(lost);
        }

    }
}
