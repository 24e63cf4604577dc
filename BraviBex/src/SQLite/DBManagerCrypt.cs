/*
 * Prepares the local encrypted SQLite store and brings its schema up to date before the server
 * uses it. Check picks or creates the database key from the RentalGamesIni settings, sets
 * DBCryptData.Password, calls CreateDataSource and makes sure the file exists. It then runs, in a
 * fixed order, each Update__v method whose change is not yet present. The Is* probes and RunQuery
 * each open their own connection on _dataSource, so every probe and statement runs separately. Any
 * exception in Check is shown in a message box and turned into a false result.
 */
using BraviBex.Model.DB;
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using INIFile.Files;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;

namespace BraviBex.SQLite
{
    public class DBManagerCrypt : DBTableCrypt
    {

        /// <summary>
        /// Проверка базы данных файла, при отсутствии создание таблицы и ее обновление.
        /// </summary>
        /// <returns>false - при ошибке создания базы</returns>
        public bool Check()
        {

            try
            {
                string _dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _dbFileName);
                // Crypt
                RentalGamesIni _RentalGamesSettings = new RentalGamesIni("");
                string password = _RentalGamesSettings.DBCryptPassword;
                // With no key in the settings a new one is made: 16 random bytes are
                // base64-encoded, put behind a fixed prefix and hashed by GetHash into a
                // 24-character base64 string.
                if (String.IsNullOrEmpty(password))
                {
                    byte[] randomBytes = new byte[16];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(randomBytes);
                    }
                    password = GetHash("rgtrey" + Convert.ToBase64String(randomBytes));
                    _RentalGamesSettings.DBCryptPassword = password;
                }

                // The key is set before CreateDataSource is called and before any connection below
                // is opened.
                DBCryptData.Password = password;


                CreateDataSource();

                if (!File.Exists(_dbPath))
                {
                    // Dispose releases the handle from File.Create at once, so the empty file is
                    // not held open when the probes connect to it.
                    File.Create(_dbPath).Dispose();
                }


                // Each step is guarded by a check for what it adds, so a database that already has
                // it skips it. The properties table must come first, since IsProperty queries it
                // and throws without it.
                if (!this.IsTable("properties"))
                {
                    Update__v0();
                }

                if (!this.IsTable("computers"))
                {
                    Update__v300();
                }


                if (!this.IsProperty("AdminConfirmType"))
                {
                    this.Update__v400();
                }

                if (!this.IsTable("tariff_and_games"))
                {
                    this.Update__v500();
                }

                if (!this.IsProperty("InvertManualControl"))
                {
                    this.Update__v600();
                }

                // need_update is the first of the three columns Update__v700 adds, so its presence
                // stands for the whole step.
                if (!this.IsColumn("computers", "need_update"))
                {
                    this.Update__v700();
                }


            }
            catch(Exception e)
            {
                // Main stops on the false result, so a failed check keeps the service from
                // starting.
                MessageBox.Show("Ошибка создания базы:" + e);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Проверяет есть ли таблица
        /// </summary>
        private bool IsTable(string tableName)
        {

            string sqlExpression = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @table_name;";

            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@table_name", tableName));

                // count(*) comes back as a 64-bit integer; it is turned into text and then into
                // int, and any count above zero means the table exists.
                return Convert.ToInt32(command.ExecuteScalar().ToString()) > 0;

            }
        }

        /// <summary>
        /// Проверяет есть ли колонка в таблице
        /// </summary>
        private bool IsColumn(string tableName, string column)
        {

            // sqlite_master keeps each table's CREATE statement, with added columns written into
            // it, so the column is found by looking for its name as text inside that statement.
            string sqlExpression = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @table_name AND sql LIKE '%' || @column || '%';";

            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@table_name", tableName));
                command.Parameters.Add(new SqliteParameter("@column", column));

                return Convert.ToInt32(command.ExecuteScalar().ToString()) > 0;

            }
        }

        private bool IsProperty(string property)
        {

            string sqlExpression = "SELECT count(*) FROM properties WHERE property = @property;";

            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@property", property));

                return Convert.ToInt32(command.ExecuteScalar().ToString()) > 0;

            }
        }



        /// <summary>
        /// Update v 0 : Create Table (Table Options) and insert options
        /// CurrentTableVersion - Default 0
        /// BdVersion - Default 1
        /// </summary>
        private void Update__v0()
        {
            this.RunQuery("CREATE TABLE properties (property CHAR(30) PRIMARY KEY, value CHAR(50));");
            // property is the primary key, so inserting a name that already exists fails; the
            // numbers go into a CHAR column and are stored as text.
            this.RunQuery("INSERT INTO properties(value, property) VALUES(0, 'CurrentTableVersion'), (1, 'BdVersion');");
        }

        /// <summary>
        /// Update v 300 : Create computers table
        /// </summary>
        private void Update__v300()
        {

            // mac is UNIQUE, so a second row with the same MAC fails to insert; session_start and
            // disconnect_timer start at 0.
            this.RunQuery("CREATE TABLE computers (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, name CHAR (100) NOT NULL, mac CHAR (20) NOT NULL UNIQUE, status CHAR (15) DEFAULT none, game_id TEXT, game_name TEXT, session_id TEXT, session_start INTEGER DEFAULT (0) NOT NULL, disconnect_timer INTEGER DEFAULT (0) NOT NULL, new BOOL DEFAULT (false));");

        }

        /// <summary>
        /// Update v 400 : Insert func admin confirm
        /// </summary>
        private void Update__v400()
        {

            // Seven settings are seeded at once: no backend, empty host and credentials, ShellPort
            // 3833 and database type mysql.
            this.RunQuery("INSERT INTO properties(value, property) VALUES('none', 'AdminConfirmType'), ('', 'ShellHost'), (3833, 'ShellPort'), ('', 'ShellLogin'), ('', 'ShellPassword'), ('mysql', 'ShellDBType'), ('', 'ShellDBName');");

        }

        /// <summary>
        /// Update v 500 : Create a table with tariffs and games
        /// </summary>
        private void Update__v500()
        {

            this.RunQuery("CREATE TABLE tariff_and_games (Id INTEGER PRIMARY KEY, TariffName TEXT NOT NULL, GameRentalId TEXT NOT NULL);");

        }

        private void Update__v600()
        {

            // The flag is stored as the text 'false'.
            this.RunQuery("INSERT INTO properties(value, property) VALUES('false', 'InvertManualControl');");

        }

        /// <summary>
        /// Update v 700 : Flags of computers: need update, connected, downloading
        /// </summary>
        private void Update__v700()
        {

            // Rows already in the table get 0 in each new column from the DEFAULT clause.
            this.RunQuery("ALTER TABLE computers ADD COLUMN need_update BOOL DEFAULT (0);");
            this.RunQuery("ALTER TABLE computers ADD COLUMN is_connect BOOL DEFAULT (0);");
            this.RunQuery("ALTER TABLE computers ADD COLUMN is_download BOOL DEFAULT (0);");

        }

        /// <summary>
        /// Выполнить запрос 
        /// </summary>
        /// <param name="sqlExpression"></param>
        private void RunQuery(String sqlExpression)
        {
            // Each statement runs on its own short-lived connection with no surrounding
            // transaction, so it is committed as soon as it finishes.
            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();
                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.ExecuteNonQuery();

            }

        }

        string GetHash(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                // MD5 gives 16 bytes, and base64 turns them into 24 characters ending in "==".
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                return Convert.ToBase64String(hashBytes);

            }
        }

    }
}
