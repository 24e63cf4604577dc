/*
 * Keeps the links between tariffs and rental games in the tariff_and_games table. TariffAndGame
 * represents one link row and adds lookup by tariff and game, add-if-missing and delete on top of
 * the inherited table operations. Its Id stays 0 until a row is found or inserted, and IsExist
 * tests exactly that. TariffAndGameList reads all the game ids linked to one tariff.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace EvriLin.Model
{
    public class TariffAndGame : BraviBex.Model.DB.DBTableCrypt
    {
        public string TariffName { get; set; }
        public string GameRentalId { get; set; }

        public TariffAndGame() : base()
        {
            // These column names must match the property names, because rows are read into and
            // inserted from properties by name.
            _tableName = "tariff_and_games";
            _allFields = new List<string>() { "TariffName", "GameRentalId" };
        }

        public bool IsExist()
        {
            // Meaningful only after SelectGameByTariff or an insert has set Id.
            return Id > 0;
        }

        public void AddGameToTariff(string tariff, string gameId)
        {
            // Looking the pair up before inserting stops this method from linking the same tariff
            // and game twice.
            SelectGameByTariff(tariff, gameId);
            if (!this.IsExist())
            {
                this.TariffName = tariff;
                this.GameRentalId = gameId;
                // When the link already exists, nothing is written and this object holds the row
                // that was found.
                Insert(new List<string>() { "TariffName", "GameRentalId" });
            }
        }

        public void RemoveGameFromTariff(string tariff, string gameId)
        {
            // Deletes every row with this tariff and game, so duplicates added by other means are
            // removed as well.
            string commandText = "DELETE FROM " + _tableName + " WHERE `TariffName` = @TariffName AND `GameRentalId` = @GameRentalId;";

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(commandText, connection);
                command.Parameters.Add(new SqliteParameter("@TariffName", tariff));
                command.Parameters.Add(new SqliteParameter("@GameRentalId", gameId));

                command.ExecuteNonQuery();
            }
        }

        public void SelectGameByTariff(string tariff, string gameId)
        {
            string commandText = "SELECT * FROM " + _tableName + " WHERE `TariffName` = @TariffName AND `GameRentalId` = @GameRentalId LIMIT 1;";
            // Reset first, so that a lookup with no match leaves Id at 0 instead of a value from
            // an earlier lookup.
            Id = 0;

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(commandText, connection);
                command.Parameters.Add(new SqliteParameter("@TariffName", tariff));
                command.Parameters.Add(new SqliteParameter("@GameRentalId", gameId));

                using (var reader = command.ExecuteReader())
                {
                    if (reader.HasRows) // если есть данные
                    {
                        while (reader.Read())   // построчно считываем данные
                        {
                            ReadSQLData(reader);
                        }
                    }
                }
            }
        }
    }

    public class TariffAndGameList : BraviBex.Model.DB.DBTableCrypt
    {
        /// <summary>
        /// Cleared and refilled on each SelectAllGamesByTariff call.
        /// </summary>
        public List<TariffAndGame> tariffAndGameList { get; set; } = new List<TariffAndGame> { };
        public List<string> SelectAllGamesByTariff(string tariff)
        {
            List<string> _result = new List<string>();
            tariffAndGameList.Clear();
            // With no data source, the list stays empty and an empty result is returned.
            if (_dataSource != null)
            {
                using (var connection = new SqliteConnection(_dataSource))
                {
                    // Only the GameRentalId column is selected, so each TariffAndGame filled from
                    // the reader carries only that value, and TariffName and Id stay at their
                    // defaults.
                    string commandText = "SELECT GameRentalId FROM `tariff_and_games` WHERE `TariffName` = @TariffName;";
                    connection.Open();
                    var command = new SqliteCommand(commandText, connection);
                    command.Parameters.Add(new SqliteParameter("@TariffName", tariff));

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.HasRows) // если есть данные
                        {
                            while (reader.Read())   // построчно считываем данные
                            {
                                var _tariffAndGame = new TariffAndGame();
                                _tariffAndGame.ReadSQLData(reader);
                                tariffAndGameList.Add(_tariffAndGame);
                            }
                        }
                    }
                };
            }
            // Game ids come back in the order the rows were read; a tariff with no links gives an
            // empty list.
            foreach (var _tariffAndGame in tariffAndGameList)
            {
                _result.Add(_tariffAndGame.GameRentalId);
            }
            return _result;
        }
    }
}
