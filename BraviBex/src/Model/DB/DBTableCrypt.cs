/*
 * Base class that maps a subclass's public properties to the columns of one SQLite table, matched
 * by name through reflection. A subclass sets _tableName. Select loads the row whose Id matches,
 * and Insert and Update write only the property names passed to them. ReadSQLData copies each
 * non-null column into the property with the same name. Column names and property names must
 * agree, because the same string names both.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BraviBex.Model.DB
{
    public class DBTableCrypt : DBCrypt
    {
        /// <summary>
        /// Row key: Select and Update read it to pick the row, and Insert sets it from
        /// last_insert_rowid().
        /// </summary>
        public int Id { get; set; }

        protected List<string> _allFields = new List<string>();

        /// <summary>
        /// Joined unquoted into every statement, so a subclass must set it to a plain table name
        /// before any query runs.
        /// </summary>
        protected string _tableName;

        public void Select()
        {
            // запрос
            string selectSql = "SELECT * FROM " + _tableName + " WHERE `Id` = @Id LIMIT 1;";
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(selectSql, connection);
                command.Parameters.Add(new SqliteParameter("@Id", Id));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        // LIMIT 1 means at most one row is read. If no row matches, the properties
                        // keep their current values.
                        while (reader.Read())
                        {
                            ReadSQLData(reader);
                        }
                    }
                }
            }
        }

        public void Update(List<string> fields)
        {
            string updateSql = CreateUpdateSqlExpression(fields);
            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(updateSql, connection);
                foreach (string field in fields)
                {
                    // GetProperty finds the property by exact name. A field with no public
                    // property of that name gives null, and this line throws before the statement
                    // runs.
                    command.Parameters.Add(new SqliteParameter('@' + field, GetType().GetProperty(field).GetValue(this)));
                }
                command.Parameters.Add(new SqliteParameter("@Id", Id));
                // An UPDATE returns no rows, so Id is left as it is.
                command.ExecuteNonQuery();
            }
        }

        public void Insert(List<string> fields)
        {
            string insertSql = CreateInsertSqlExpression(fields);

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var command = new SqliteCommand(insertSql, connection);
                foreach (string field in fields)
                {
                    command.Parameters.Add(new SqliteParameter('@' + field, GetType().GetProperty(field).GetValue(this)));
                }
                // The SQL ends with SELECT last_insert_rowid(), so Id becomes the new row's id.
                Id = Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void ReadSQLData(SqliteDataReader reader)
        {
            // The column names come from the reader, so SELECT * decides which properties are set.
            // Columns with no matching property are ignored.
            foreach (var name in Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList())
            {
                // NULL columns are skipped, so the property keeps its value.
                if (reader[name] != DBNull.Value)
                {
                    var prop = GetType().GetProperty(name);
                    if (prop != null)
                    {
                        // Convert.ChangeType adapts the stored type to the property type; for
                        // example, a SQLite INTEGER read as a long is converted for an int
                        // property.
                        prop.SetValue(this, Convert.ChangeType(reader[name], prop.PropertyType));
                    }
                }
            }
        }

        private string CreateInsertSqlExpression(List<string> fields)
        {
            string fieldString = "(" + string.Join(",", fields) + ")";
            // For fields [name, mac] this gives (name,mac) and (@name,@mac), matching the
            // parameter names that Insert adds.
            string valueString = "(@" + string.Join(",@", fields) + ")";

            return "INSERT INTO " + _tableName + " " + fieldString + " VALUES " + valueString + "; SELECT last_insert_rowid();";
        }

        private string CreateUpdateSqlExpression(List<string> fields)
        {
            var assignments = new List<String>();
            foreach (string field in fields)
            {
                assignments.Add(field + " = @" + field);
            }
            // For fields [name, status] the result is UPDATE <table> SET name = @name,status =
            // @status WHERE Id = @Id;
            return "UPDATE " + _tableName + " SET " + string.Join(",", assignments) + " WHERE Id = @Id;";
        }
    }
}
