/*
 * Exposes application settings stored as name/value text rows in a properties table, with one C#
 * property per setting. Every getter and setter runs its own query through GetProperty or
 * SetProperty, so nothing is cached and each access goes to the database. Values are stored as
 * text and converted when read. The two password settings are encrypted with the key in
 * AuthData.WMIC, which is loaded by calling AuthData.GetWMIC first. The admin confirmation setting
 * converts between an APIType name, its stored text and a numeric index.
 */
using System;
using Microsoft.Data.Sqlite;
using MyLog;
using UtilityUC;

namespace EvriLin.Model
{
    public class Property : BraviBex.Model.DB.DBTableCrypt
    {
        public int CurrentTableVersion
        {
            get
            {
                // Convert.ToInt32 throws on an empty or non-numeric stored value; only ShellPort
                // falls back to 0 instead.
                return Convert.ToInt32(GetProperty("CurrentTableVersion"));
            }
            set
            {
                SetProperty("CurrentTableVersion", value.ToString());
            }
        }

        public int BdVersion
        {
            get
            {
                return Convert.ToInt32(GetProperty("BdVersion"));
            } 
            set
            {
                SetProperty("BdVersion", value.ToString());
            }
        }

        public APIType AdminConfirmType
        {
            get
            {
                return ConvertStringToType(GetProperty("AdminConfirmType"));
            }
            set
            {
                // Stored as the enum member name, for example "api_gizmo".
                SetProperty("AdminConfirmType", value.ToString());
            }
        }

        public string ShellHost
        {
            get
            {
                return GetProperty("ShellHost");
            }
            set
            {
                SetProperty("ShellHost", value);
            }
        }

        public int ShellPort
        {
            get
            {
                int _value;
                // A missing, empty or non-numeric value gives port 0.
                if( int.TryParse(GetProperty("ShellPort"), out _value) )
                {
                    return _value;
                }
                return 0;
            }
            set
            {
                SetProperty("ShellPort", value.ToString());
            }
        }

        public string ShellLogin
        {
            get
            {
                return GetProperty("ShellLogin");
            }
            set
            {
                SetProperty("ShellLogin", value);
            }
        }

        public string ShellPassword
        {
            get
            {
                try
                {
                    // The key is loaded before each decrypt. Any failure, including a missing row,
                    // is logged and returned as an empty password.
                    AuthData.GetWMIC();
                    return StringCipherUtility.Decrypt(GetProperty("ShellPassword"), AuthData.WMIC);
                }
                catch (Exception e)
                {
                    AddLog.Insert("Exeption: ShellPasswordDecrypt " + e.Message, "ShellPassword");
                    return "";
                }
            }
            set
            {
                try
                {
                    AuthData.GetWMIC();
                    // The encrypted text is written, not the plain password. If encryption fails,
                    // the stored value is left unchanged.
                    string _value = StringCipherUtility.Encrypt(value, AuthData.WMIC);
                    SetProperty("ShellPassword", _value);
                }
                catch (Exception e)
                {
                    AddLog.Insert("Exeption: ShellPasswordEncrypt " + e.Message, "ShellPassword");
                }
            }
        }

        public string ShellDBType
        {
            get
            {
                return GetProperty("ShellDBType");
            }
            set
            {
                SetProperty("ShellDBType", value);
            }
        }

        public string ShellDBName
        {
            get
            {
                return GetProperty("ShellDBName");
            }
            set
            {
                SetProperty("ShellDBName", value);
            }
        }

        public bool InvertManualControl
        {
            get
            {
                // Reads the "True"/"False" text that bool.ToString writes; any other text makes
                // Convert.ToBoolean throw.
                return Convert.ToBoolean(GetProperty("InvertManualControl"));
            }
            set
            {
                SetProperty("InvertManualControl", value.ToString());
            }
        }

        public string TariffBaseCryptPassword
        {
            get
            {
                try
                {
                    AuthData.GetWMIC();
                    return StringCipherUtility.Decrypt(GetProperty("TariffBaseCryptPassword"), AuthData.WMIC);
                }
                catch (Exception e)
                {
                    AddLog.Insert("Exeption: TariffBaseCryptPasswordDecrypt " + e.Message, "TariffBaseCryptPassword");
                    return "";
                }
            }
            set
            {
                try
                {
                    AuthData.GetWMIC();
                    string _value = StringCipherUtility.Encrypt(value, AuthData.WMIC);
                    SetProperty("TariffBaseCryptPassword", _value);
                }
                catch (Exception e)
                {
                    AddLog.Insert("Exeption: TariffBaseCryptPasswordEncrypt " + e.Message, "TariffBaseCryptPassword");
                }
            }
        }

        /// <summary>
        /// These numeric values are the indices that GetAdminConfirmIndex returns and
        /// SetAdminConfirmIndex accepts.
        /// </summary>
        public enum APIType
        {
            none = 0,
            api_asta = 1,
            api_gizmo = 2,
            api_smart_shell = 3,
            api_langame = 4
        }

        private string GetProperty(string name)
        {
            string commandText = "SELECT value FROM properties WHERE property = @property;";

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var _command = new SqliteCommand(commandText, connection);
                _command.Parameters.Add(new SqliteParameter("@property", name));

                // ExecuteScalar returns null when no row has this name, so ToString throws; the
                // setting must already exist. A NULL value becomes an empty string.
                return _command.ExecuteScalar().ToString();
            }
        }

        private void SetProperty(string name, string value)
        {
            // Only updates an existing row. A setting with no row is not written, because nothing
            // is inserted.
            string commandText = "UPDATE properties SET value = @value WHERE property = @property;";

            using (var connection = new SqliteConnection(_dataSource))
            {
                connection.Open();
                var _command = new SqliteCommand(commandText, connection);
                _command.Parameters.Add(new SqliteParameter("@property", name));
                _command.Parameters.Add(new SqliteParameter("@value", value));

                _command.ExecuteNonQuery();
            }
        }

        public int GetAdminConfirmIndex()
        {
            // Example: a stored "api_smart_shell" gives 3.
            return (int)AdminConfirmType;
        }

        /// <summary>
        /// Indices 0 to 4 map to the matching APIType; any other index stores none.
        /// </summary>
        public void SetAdminConfirmIndex(int index)
        {
            switch (index)
            {
                case 0:
                    this.AdminConfirmType = APIType.none;
                    break;
                case 1:
                    this.AdminConfirmType = APIType.api_asta;
                    break;
                case 2:
                    this.AdminConfirmType = APIType.api_gizmo;
                    break;
                case 3:
                    this.AdminConfirmType = APIType.api_smart_shell;
                    break;
                case 4:
                    this.AdminConfirmType = APIType.api_langame;
                    break;
                default:
                    this.AdminConfirmType = APIType.none;
                    break;
            }
        }

        private APIType ConvertStringToType(string value)
        {
            APIType type = APIType.none;
            // Accepts either a member name or a number. If parsing fails, type is left as none
            // (0). A number outside the defined members is accepted as it is.
            Enum.TryParse(value, out type);
            return type;
        }
    }
}
