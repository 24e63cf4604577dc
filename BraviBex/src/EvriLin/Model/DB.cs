/*
 * Maps C# objects to rows of a local SQLite database using reflection. DB holds the connection
 * string. DBTable turns a subclass's public properties into column values: Select and ReadSQLData
 * copy columns into properties with the same names, while Insert and Update build SQL from a list
 * of property names and bind each value by reflection. Subclasses set _tableName before any call,
 * and every operation opens and closes its own connection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace EvriLin.Model
{
    public class DB
    {
        /// <summary>
        /// This is a relative file name, so the database is looked up in the process's current
        /// working directory.
        /// </summary>
        protected string _dataSource = "Data Source=evrilin_base.db";
        public DB() { }
    }

    public class DBTable : DB
    {
        /// <summary>
        /// Concatenated into the SQL text rather than bound as a parameter, so it must be a table
        /// name that the subclass sets.
        /// </summary>
        protected string _tableName;
        protected List<string> _allFields = new List<string>();
        public int Id { get; set; }

        public DBTable():base() { }

        /// <summary>
        /// Loads the row whose Id equals the Id property into this object. When no row matches, the
        /// properties keep their current values.
        /// </summary>
        public void Select()
        {
            string commandText = "SELECT * FROM "+ _tableName +" WHERE `Id` = @Id LIMIT 1;";

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(commandText, connection);
                command.Parameters.Add(new SqliteParameter("@Id", Id));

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

        public void Update(List<string> fields)
        {
            string _expression = CreateUpdateSqlExpression(fields);

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var _command = new SqliteCommand(_expression, connection);
                foreach (var _field in fields)
                {
                    // Each name in fields must be a public property of the runtime type. Otherwise
                    // GetProperty returns null and the call throws before any SQL runs.
                    _command.Parameters.Add(new SqliteParameter("@" + _field, GetType().GetProperty(_field).GetValue(this)));
                }
                _command.Parameters.Add(new SqliteParameter("@Id", Id));
                _command.ExecuteNonQuery();
            }
        }

        public void Insert(List<string> fields)
        {
            string _expression = CreateInsertSqlExpression(fields); // функция вернет sql выражение для вставки данных

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var _command = new SqliteCommand(_expression, connection);
                foreach (var _field in fields)
                {
                    _command.Parameters.Add(new SqliteParameter("@" + _field, GetType().GetProperty(_field).GetValue(this)));
                }
                // The statement ends with SELECT last_insert_rowid(), so ExecuteScalar returns the
                // new row's rowid, and that becomes Id.
                Id = Convert.ToInt32(_command.ExecuteScalar());
            }
        }

        public void ReadSQLData(SqliteDataReader reader)
        {
            // Works from the columns the query actually returned, so a query that selects fewer
            // columns fills only those properties.
            foreach (var fieldName in new List<string>(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)))
            {
                // NULL columns and columns with no property of the same name are skipped. The rest
                // go through Convert.ChangeType, which throws if the stored value cannot be
                // converted to the property's type.
                if (reader[fieldName] != DBNull.Value)
                {
                    var pInfo = GetType().GetProperty(fieldName);
                    if (pInfo != null)
                    {
                        pInfo.SetValue(this, Convert.ChangeType(reader[fieldName], pInfo.PropertyType));
                    }
                }
            }
        }

        private string CreateInsertSqlExpression(List<string> fields)
        {
            // Example: fields [A, B] give (A,B) VALUES (@A,@B). An empty list would give () and
            // (@), so callers must pass at least one field.
            string _fieldList = "(" + String.Join(",", fields) + ")";
            string _valueField = "(@" + String.Join(",@", fields) + ")";
            return "INSERT INTO " + _tableName + " " + _fieldList + " VALUES " + _valueField + "; SELECT last_insert_rowid();";
        }

        private string CreateUpdateSqlExpression(List<string> fields)
        {
            List<string> _combineExpression = new List<string>();

            foreach (var _field in fields)
            {
                // Example: fields [A, B] give UPDATE t SET A = @A,B = @B WHERE Id = @Id;. These
                // parameter names match the ones Update binds.
                _combineExpression.Add(_field + " = @" + _field);
            }

            return  "UPDATE " + _tableName + 
                    " SET " + String.Join(",", _combineExpression) +
                    " WHERE Id = @Id;";
        }
    }
}
