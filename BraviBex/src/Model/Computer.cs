/*
 * Keeps one row of the SQLite `computers` table, found by MAC address, together with the state of
 * that computer's game session. `FindByMacAddress` and `ReadSQLData` load a row into the fields,
 * and `IsExists` reports whether a row was loaded. The other methods change the row directly in
 * the database, and most of them first require a loaded row with a MAC. Those updates leave the
 * in-memory fields as they are, so the caller reloads to see the new values. The status strings
 * written by `ClearSession`, `AskAccess` and `AccessComplite` are the same ones that `ReadSQLData`
 * maps back to `ComputerStatus`.
 */
using Microsoft.Data.Sqlite;
using BraviBex.Model.DB;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BraviBex.Model
{
    public class Computer : DBTableCrypt
    {
        /// <summary>
        /// Row id. It stays 0 until `ReadSQLData` loads a row, and every guarded update matches on
        /// this id.
        /// </summary>
        int _id = 0;
        string _name = null;
        string _macAddress = null;

        ComputerStatus _status = ComputerStatus.none;
        string _gameId = null;
        string _gameName = null;
        string _sessionId = null;
        int _sessionStart = 0;
        int _disconnectTimer = 0;

        /// <summary>
        /// Mirrors the `new` column. `ReadSQLData` sets it only when that column holds 1.
        /// </summary>
        bool _new = false;

        public Computer()
        {

        }


        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }
        public bool IsExists
        {
            // A fresh instance, or one whose `FindByMacAddress` matched nothing, keeps `_id` at 0
            // and so reports false.
            get { return _id > 0; }
        }
        public ComputerStatus Status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        public string GameId
        {
            get { return this._gameId; }
            set { this._gameId = value; }
        }
        public string GameName
        {
            get { return this._gameName; }
            set { this._gameName = value; }
        }
        public string SessionId
        {
            get { return this._sessionId; }
            set { this._sessionId = value; }
        }
        public int SessionStart
        {
            get { return this._sessionStart; }
            set { this._sessionStart = value; }
        }

        public int DisconnectTimer
        {
            get { return this._disconnectTimer; }
            set { this._disconnectTimer = value; }
        }

        public bool New
        {
            get { return this._new; }
            set { this._new = value; }
        }

        /// <summary>
        /// Ищем компьютер по Mac и инициализируем его
        /// </summary>
        /// <param name="mac"></param>
        public void FindByMacAddress(string mac)
        {

            // `LIMIT 1` makes the loop below run at most once. When no row matches, the fields
            // keep their earlier values.
            string sqlExpression = "SELECT * FROM computers WHERE mac = @mac LIMIT 1;";

            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@mac", mac));

                using (var reader = command.ExecuteReader())
                {
                    // An empty result leaves the object unloaded, so `IsExists` still returns
                    // false for a new instance.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            this.ReadSQLData(reader);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Добавить компьютер
        /// </summary>
        /// <param name="name"></param>
        /// <param name="macAddress"></param>
        /// <param name="newFlag"></param>
        public string Add(string name, string macAddress, bool newFlag = false)
        {

            // Problems are returned as message strings rather than thrown. Null or empty values
            // are rejected before any database work.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(macAddress))
            {
                return "Не введены имя или Ip адресс";

            }

            else if (CheckMacAddress(macAddress))
            {
                // The duplicate check runs on its own connection before the insert, so two racing
                // callers could both pass it.
                return "Компьютер с IP (" + macAddress + ") уже существует.";

            }

            // The insert does not set `_id` on this object, so the caller must call
            // `FindByMacAddress` afterwards to load the new id.
            string sqlExpression = "INSERT INTO computers (name, mac, new) VALUES (@name, @mac, @new);";


            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@name", name));
                command.Parameters.Add(new SqliteParameter("@mac", macAddress));
                command.Parameters.Add(new SqliteParameter("@new", newFlag));

                command.ExecuteNonQuery();

            }


            return "Компьютер добавлен.";
        }

        /// <summary>
        /// Редактировать компьютер
        /// </summary>
        /// <param name="newName"></param>
        public string Edit(string newName)
        {

            // Requires a loaded row. Only the name changes in the database, and `_name` in memory
            // keeps the old value.
            if (_id <= 0 || string.IsNullOrEmpty(_macAddress))
            {
                return "Не выбран редактируемый компьютер";

            }

            string sqlExpression = "UPDATE computers SET name = @name WHERE id = @id";


            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();
                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@name", newName));
                command.Parameters.Add(new SqliteParameter("@id", _id));

                command.ExecuteNonQuery();

            }

            return "Данные компьютера изменены.";
        }

        /// <summary>
        /// Удалить компьютер
        /// </summary>
        /// <param name="macAddress"></param>
        public string Delete(string macAddress)
        {

            // Matches on the MAC parameter, not on `_id`, so it deletes every row with that MAC
            // and works even on an unloaded instance. `_id` is not reset afterwards.
            string sqlExpression = "DELETE FROM computers WHERE mac = @mac;";

            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@mac", macAddress));

                command.ExecuteNonQuery();

            }


            return "Компьютер удален";
        }

        /// <summary>
        /// Проверить есть ли компьютер с таким адресом
        /// </summary>
        /// <param name="macAddress"></param>
        bool CheckMacAddress(string macAddress)
        {
            bool is_exists = false;

            string sqlExpression = "SELECT count(*) FROM computers WHERE mac = @mac;";

            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();
                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@mac", macAddress));

                // `count(*)` becomes true for any non-zero count. For example, 0 gives false,
                // while 1 or 2 gives true.
                is_exists = Convert.ToBoolean(command.ExecuteScalar());
            }

            return is_exists;
        }

        /// <summary>
        /// Очищаем данные о сессии
        /// </summary>
        public string ClearSession()
        {

            if (this._id <= 0 || string.IsNullOrEmpty(this._macAddress))
            {
                return "Не найден компьютер";
            }

            // Returns the row to the idle state that `ReadSQLData` reads as `ComputerStatus.none`.
            // It writes `session_id` as 0 but `game_id` and `game_name` as NULL.
            string sqlExpression = "UPDATE computers SET status = 'none',game_id = null,game_name = null,session_id = 0,session_start = 0,disconnect_timer = 0 WHERE id = @id";


            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();
                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@id", this._id));

                command.ExecuteNonQuery();

            }

            return "Данные обновлены.";
        }
        /// <summary>
        /// Marks the row as waiting for an admin decision (`ask_game_run`) and stores the session
        /// hash and the requested game. `session_start` is not changed here.
        /// </summary>
        public string AskAccess(string sessionHash,string gameId,string gameName )
        {

            if (this._id <= 0 || string.IsNullOrEmpty(this._macAddress))
            {
                return "Не найден компьютер";
            }

            string sqlExpression = "UPDATE computers SET status = 'ask_game_run',game_id = @game_id,game_name = @game_name,session_id = @session_id" +
                                    " WHERE id = @id";


            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();
                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@id", this._id));
                command.Parameters.Add(new SqliteParameter("@game_id", gameId));
                command.Parameters.Add(new SqliteParameter("@game_name", gameName));
                command.Parameters.Add(new SqliteParameter("@session_id", sessionHash));

                command.ExecuteNonQuery();

            }

            return "Данные обновлены.";
        }

        /// <summary>
        /// Moves the row to `game_run` and clears the `new` flag, so a computer that has once been
        /// granted access is no longer treated as new.
        /// </summary>
        public string AccessComplite()
        {

            if (this._id <= 0 || string.IsNullOrEmpty(this._macAddress))
            {
                return "Не найден компьютер";
            }

            // `strftime('%s','now')` is SQLite's current Unix time in seconds, which matches the
            // `int` type of `SessionStart`.
            string sqlExpression = "UPDATE computers SET status = 'game_run',session_start = strftime('%s', 'now'),new = 0 WHERE id = @id;";


            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@id", this._id));

                command.ExecuteNonQuery();

            }

            return "Данные обновлены.";

        }

        /// <summary>
        /// Increments the counter inside SQL, so the value in memory is neither read nor updated.
        /// </summary>
        public string AddDisconnectTick()
        {

            if (this._id <= 0 || string.IsNullOrEmpty(this._macAddress))
            {
                return "Не найден компьютер";
            }

            string sqlExpression = "UPDATE computers SET disconnect_timer = disconnect_timer + 1 WHERE id = @id;";


            using (var connection = new SqliteConnection(this._dataSource))
            {
                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@id", this._id));

                command.ExecuteNonQuery();

            }

            return "Данные обновлены.";

        }


        /// <summary>
        /// Resets only the disconnect counter and leaves the session columns as they are.
        /// </summary>
        public string ClearDisconnectTick()
        {

            if (this._id <= 0 || string.IsNullOrEmpty(this._macAddress))
            {
                return "Не найден компьютер";
            }

            string sqlExpression = "UPDATE computers SET disconnect_timer = 0 WHERE id = @id;";


            using (var connection = new SqliteConnection(this._dataSource))
            {

                connection.Open();

                SqliteCommand command = new SqliteCommand(sqlExpression, connection);

                command.Parameters.Add(new SqliteParameter("@id", this._id));

                command.ExecuteNonQuery();

            }

            return "Данные обновлены.";

        }

        /// <summary>
        /// Copies one reader row into the fields. The reader must include every column named here,
        /// because each one is read through the indexer.
        /// </summary>
        public void ReadSQLData(SqliteDataReader reader)
        {

            // A SQL NULL arrives as `DBNull`, not null, so these checks pass. For text columns,
            // `ToString` then yields an empty string.
            if (reader["id"] != null)
                this._id = Convert.ToInt32(reader["id"]);

            if (reader["name"] != null)
                this._name = reader["name"].ToString();

            if (reader["mac"] != null)
                this._macAddress = reader["mac"].ToString();

            // `as string` turns `DBNull` or a non-text value into null, which falls to the default
            // case. Any unknown status also maps to `none`.
            if (reader["status"] != null)
                switch (reader["status"] as string)
                {
                    case "none":
                        this.Status = ComputerStatus.none;
                        break;
                    case "ask_game_run":
                        this.Status = ComputerStatus.ask_game_run;
                        break;
                    case "game_run":
                        this.Status = ComputerStatus.game_run;
                        break;
                    default:
                        this.Status = ComputerStatus.none;
                        break;
                }

            if (reader["game_id"] != null)
                this.GameId = reader["game_id"].ToString();

            if (reader["game_name"] != null)
                this.GameName = reader["game_name"].ToString();

            if (reader["session_id"] != null)
                this.SessionId = reader["session_id"].ToString();

            if (reader["session_start"] != null)
            {
                // When parsing fails, for example on an empty string from NULL, `TryParse` outputs
                // 0, so `SessionStart` becomes 0.
                int.TryParse(reader["session_start"].ToString(), out int ss);
                this.SessionStart = ss;
            }

            if (reader["disconnect_timer"] != null)
            {
                int.TryParse(reader["disconnect_timer"].ToString(), out int disconnect_timer);
                this.DisconnectTimer = disconnect_timer;
            }

            if (reader["new"] != null)
            {
                int.TryParse(reader["new"].ToString(), out int is_new);
                // Only the value 1 counts as new. A value of 0, 2 or NULL gives false.
                this.New = is_new == 1 ? true : false;
            }
        }

        public string CreateClientHash(string input)
        {
            // Use input string to calculate MD5 hash
            string hashString;
            // Hashes the UTF-8 bytes of the input. The 16-byte MD5 digest becomes 32 lowercase hex
            // characters, two per byte.
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);


                hashString = String.Join("", hashBytes.Select(ba => ba.ToString("x2")));

            }
            return hashString;

        }

    }
}
