/*
 * Reads and bulk-updates the computers table in SQLite, and keeps an in-memory cache of Computer
 * objects for lookup by MAC address. GetComputerList is the only method here that loads rows, and
 * it replaces the cache. Each update method opens its own connection from the inherited
 * _dataSource, runs one fixed statement over all rows or a status subset, and then closes it. None
 * of the update methods touches the cache.
 */
using Microsoft.Data.Sqlite;
using BraviBex.Model.DB;
using System.Collections.Generic;
using System.Data;

namespace BraviBex.Model
{
    public class ComputerList : DBTableCrypt
    {
        public DataTable ComputersDataTable = new DataTable();
        /// <summary>
        /// Add fills this cache and GetComputerList replaces it entirely. Nothing here writes the
        /// cache back to the database.
        /// </summary>
        private List<Computer> _comutersList = new List<Computer>();

        public void Add(Computer computer)
        {
            _comutersList.Add(computer);
        }

        /// <summary>
        /// Matches MacAddress against the cache by exact, case-sensitive string comparison. A miss
        /// returns a fresh Computer, so callers never get null.
        /// </summary>
        public Computer GetComputer(string mac)
        {
            var comp = _comutersList.Find(i => i.MacAddress == mac);
            if (comp == null)
                return new Computer();
            else
                return comp;
        }

        public void AddFlagNeedUpdateAllComputers()
        {
            string updateSql = "UPDATE computers SET need_update = 1;";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(updateSql, connection);
                command.ExecuteNonQuery();
            }
        }

        public void AddStatusDisconnectAllComputers()
        {
            string updateSql = "UPDATE computers SET is_connect = 0, is_download = 0;";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(updateSql, connection);
                command.ExecuteNonQuery();
            }
        }

        public List<Computer> GetComputerList()
        {
            var computers = new List<Computer>();
            // Rows are sorted by the status text, which sets the order of both the returned list
            // and the cache.
            string selectSql = "SELECT * FROM computers ORDER BY status;";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(selectSql, connection);
                using (var reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var comp = new Computer();
                            comp.ReadSQLData(reader);

                            computers.Add(comp);
                        }
                    }
                }
            }
            // The cache is replaced, not merged, so computers passed to Add since the last load
            // are dropped here.
            _comutersList = computers;
            return computers;
        }

        public void ClearTimer()
        {
            // Only rows in game_run are reset. LocalUpdateManager clears a session once its
            // DisconnectTimer exceeds 5.
            string updateSql = "UPDATE computers SET disconnect_timer = 3 WHERE status = 'game_run';";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(updateSql, connection);
                command.ExecuteNonQuery();
            }
        }

        public void ClearStatus()
        {
            string updateSql = "UPDATE computers SET status = 'none' WHERE status = 'ask_game_run';";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(updateSql, connection);
                command.ExecuteNonQuery();
            }
        }
    }
}
