using BraviBex.Model;
using BraviBex.SQLite;
using INIFile.Files;
using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// The server's store, rg_as_base.db beside the tests, made anew once per run by DBManagerCrypt.Check
    /// </summary>
    static class Store
    {
        static Store()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rg_as_base.db"));
            if (!new DBManagerCrypt().Check()) throw new InvalidOperationException("Check failed");
        }

        public static void Ready() { }

        public static Computer Find(string mac)
        {
            var c = new Computer();
            c.FindByMacAddress(mac);
            return c;
        }

        /// <summary>
        /// A MAC address no other test uses
        /// </summary>
        public static string NewMac() => "DD" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();

        /// <summary>
        /// First value of a query; password null is the store's own, "" opens the file as plain SQLite
        /// </summary>
        public static object Scalar(string sql, string file = "rg_as_base.db", string password = null)
        {
            var csb = new SqliteConnectionStringBuilder { DataSource = file, Password = password ?? new RentalGamesIni("").DBCryptPassword };
            using (var connection = new SqliteConnection(csb.ToString()))
            {
                connection.Open();
                return new SqliteCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}
