/*
 * Builds the SQLite connection string that table classes use, from a shared file name and
 * password. The string is built once, in the constructor. Later changes to DBCryptData therefore
 * apply only to objects created afterwards, or after CreateDataSource is called again.
 */
using Microsoft.Data.Sqlite;

namespace BraviBex.Model.DB
{
    static class DBCryptData
    {
        public static string BaseName = "rg_as_base.db";
        public static string Password = "";
    }
    public class DBCrypt
    {
        protected string _dbFileName = DBCryptData.BaseName;
        protected string _dataSource = "";

        public DBCrypt()
        {
            CreateDataSource();
        }

        public void CreateDataSource()
        {
            var csb = new SqliteConnectionStringBuilder
            {
                DataSource = _dbFileName,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Password = DBCryptData.Password
            };
            _dataSource = csb.ToString();
        }
    }
}
