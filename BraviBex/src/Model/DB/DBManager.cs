/*
 * Brings the SQLite schema up to date by checking for marker tables and property rows and running
 * the matching creation step when one is missing. Check tests four markers in a fixed order: the
 * properties table, the computers table, the AdminConfirmType row and the TariffBaseCryptPassword
 * row. Each step records a version through UpdateComplite, which calls Check again. After every
 * step the checks restart from the top, and they stop once all four markers exist. Every query
 * opens its own connection to DbFileName without a password.
 */
using Microsoft.Data.Sqlite;
using System;

namespace BraviBex.Model.DB
{
    public class DBManager
    {
        private const int DbVersion = 301;
        private const string DbFileName = "evrilin_base.db";
        private int _currentVersion = 0;
        
        public void Check()
        {
            // The properties table must exist first, because IsProperty and the later steps read
            // it and insert into it.
            if(!IsTable("properties"))
            {
                Update__v0();
            }

            if (!IsTable("computers"))
            {
                Update__v300();
            }

            if (!IsProperty("AdminConfirmType"))
            {
                Update__v400();
            }

            if(!IsProperty("TariffBaseCryptPassword"))
            {
                Update__v500();
            }
        }

        private void Update()
        {
            if(_currentVersion == 0)
            {
                Update__v0();
            }else if(_currentVersion > 0 && _currentVersion <= 300)
            {
                Update__v300();
            }
        }

        private int GetLastUpdateVersion()
        {
            return _property.BdVersion;
        }

        /// <summary>
        /// Stores the version in _property.BdVersion, then re-enters Check so the remaining markers
        /// are tested again. The recursion ends when Check finds nothing missing.
        /// </summary>
        private void UpdateComplite(int version)
        {
            _property.BdVersion = version;
            Check();
        }

        private bool IsTable(string tableName)
        {
            string selectSql = "SELECT count(*) FROM Sqlite_master WHERE type = 'table' AND name = @table_name;";
            using (var connection = new SqliteConnection("Data Source=" + DbFileName))
            {
                connection.Open();
                var command = new SqliteCommand(selectSql, connection);
                command.Parameters.Add(new SqliteParameter("@table_name", tableName));
                // ExecuteScalar returns the count as an object, which is converted to an int
                // through its string form. Any count above zero means the table exists.
                return Convert.ToInt32(command.ExecuteScalar().ToString()) > 0;
            }
        }

        private void RunQuery(string sqlExpression)
        {
            using (var connection = new SqliteConnection("Data Source=" + DbFileName))
            {
                connection.Open();
                var command = new SqliteCommand(sqlExpression, connection);
                command.ExecuteNonQuery();
            }
        }

        private void Update__v0()
        {
            string sqlExpression = "CREATE TABLE properties (property CHAR(30) PRIMARY KEY, value CHAR(50));";
            RunQuery(sqlExpression);

            // The value column is listed first, so CurrentTableVersion gets 0 and BdVersion gets
            // 1.
            sqlExpression = "INSERT INTO properties(value, property) VALUES(0, 'CurrentTableVersion'), (1, 'BdVersion');";
            RunQuery(sqlExpression);

            UpdateComplite(300);
        }

        private void Update__v300()
        {
            // mac is UNIQUE, so inserting a second row with the same MAC fails. status defaults to
            // none, and session_start and disconnect_timer default to 0.
            string sqlExpression = "CREATE TABLE computers (id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, name CHAR (100) NOT NULL, mac CHAR (20) NOT NULL UNIQUE, status CHAR (15) DEFAULT none, game_id TEXT, game_name TEXT, session_id TEXT, session_start INTEGER DEFAULT (0) NOT NULL, disconnect_timer INTEGER DEFAULT (0) NOT NULL, new BOOL DEFAULT (false));";
            RunQuery(sqlExpression);

            UpdateComplite(DbVersion);
        }

        private bool IsProperty(string property)
        {
            string selectSql = "SELECT count(*) FROM properties WHERE property = @property;";
            using (var connection = new SqliteConnection("Data Source=" + DbFileName))
            {
                connection.Open();
                var command = new SqliteCommand(selectSql, connection);
                command.Parameters.Add(new SqliteParameter("@property", property));
                return Convert.ToInt32(command.ExecuteScalar().ToString()) > 0;
            }
        }

        private void Update__v400()
        {
            // property is the primary key, so this insert fails if any of these names already
            // exists. Check calls it only while AdminConfirmType is absent.
            string sqlExpression = "INSERT INTO properties(value, property) VALUES('none', 'AdminConfirmType'), ('', 'ShellHost'), (3833, 'ShellPort'), ('', 'ShellLogin'), ('', 'ShellPassword'), ('mysql', 'ShellDBType'), ('', 'ShellDBName');";
            RunQuery(sqlExpression);

            UpdateComplite(401);
        }

        private void Update__v500()
        {
            string sqlExpression = "INSERT INTO properties(value, property) VALUES('', 'TariffBaseCryptPassword');";
            RunQuery(sqlExpression);

            UpdateComplite(501);
        }

        EvriLin.Model.Property _property = new EvriLin.Model.Property();
    }
}
