/*
 * Typed getters and setters over the sections of rentalgames.ini, built on the inherited
 * INIManager read and write calls. Each getter reads its key through
 * IniReadValueOrWriteDefaultValue, passing the default as text. It then converts the text and
 * substitutes the default when the text is empty, does not parse or is out of range. Each setter
 * writes the value's text form back. Nothing is cached here, so every property access calls the
 * INIManager methods again. GetAuthType and the admin confirm index methods are built on these
 * properties, and DBCryptPassword stores its value enciphered with AuthData.WMIC as the key.
 */
using MyLog;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityUC;

namespace INIFile.Files
{
    public class RentalGamesIni : INIManager
    {
        /// <summary>
        /// The base constructor receives the path next to the running application, so that file is
        /// used when defaultPath is empty; the body runs after the base constructor and can replace
        /// the inherited path field.
        /// </summary>
        public RentalGamesIni(string defaultPath = "") : base(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rentalgames.ini"))
        {
            if (!string.IsNullOrEmpty(defaultPath))
            {
                // Only the folder comes from the argument and the file name stays fixed, e.g.
                // defaultPath "D:\cfg" gives "D:\cfg\rentalgames.ini".
                path = System.IO.Path.Combine(defaultPath, "rentalgames.ini");
            }            
        }       

        /// <summary>
        /// Таймер пересчета доступных acount
        /// Значение в миллисекундах, по умолчанию 3000
        /// </summary>
        public int TimerAccountSelect
        {
            get
            {
                int default_value = 3000;
                string value = IniReadValueOrWriteDefaultValue("display", "timer_account_select", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // Negative numbers fall back to 3000 while zero passes through, e.g. "-500" reads
                // as 3000 and "0" reads as 0.
                return value_int < 0 ? default_value : value_int;
            }
            set
            {
                // Any int is written, including negatives, which the getter will then read back as
                // 3000.
                IniWriteValue("display", "timer_account_select", value.ToString());
            }
        }

        /// <summary>
        /// Язык
        /// При чтении значения проверяется валидность
        /// </summary>
        public string Language
        {
            get
            {
                string default_value = "ru";
                string value = IniReadValueOrWriteDefaultValue("display", "language", default_value.ToString());
                List<string> list_possible = new List<string> { "ru", "en" };
                // List.Contains compares exactly and case-sensitively, so "RU" or " en" read as
                // "ru"; the getter returns only "ru" or "en".
                return list_possible.Contains(value) ? value : default_value;
            }
            set
            {
                // Any string is written, so e.g. "de" is stored in the file yet reads back as
                // "ru".
                IniWriteValue("display", "language", value.ToString());
            }
        }

        /// <summary>
        /// Браузер при открытии ссылок
        /// </summary>
        public string browser
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("browser", "default", default_value.ToString());
                // An empty stored value and a null read both come back as the empty default, so
                // callers get "" rather than null when no browser is set.
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("browser", "default", value.ToString());
            }
        }

        /// <summary>
        /// Токен авторизации
        /// </summary>
        public string Token
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("authorization", "token", default_value.ToString());
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("authorization", "token", value.ToString());
            }
        }

        /// <summary>
        /// Зашифрованный токен
        /// </summary>
        public string TokenEncrypt
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("authorization", "tokenEncrypt", default_value.ToString());
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("authorization", "tokenEncrypt", value.ToString());
            }
        }

        /// <summary>
        /// Номер выбранного адреса (для развернутого варианта)
        /// </summary>
        public int NumAdress
        {
            get
            {
                int default_value = 0;
                string value = IniReadValueOrWriteDefaultValue("authorization", "adress", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // Only an empty stored value falls back to 0. Unlike the timers there is no sign
                // check, so a negative number is returned as stored, and non-numeric text gives
                // whatever StrToIntDef returns for the default 0.
                return string.IsNullOrEmpty(value) ? default_value : value_int;
            }
            set
            {
                IniWriteValue("authorization", "adress", value.ToString());
            }
        }

        /// <summary>
        /// IP хоста авторизации
        /// </summary>
        public string ServerIpAddress
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("authorization", "auth_server_ip", default_value.ToString());
                return String.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("authorization", "auth_server_ip", value.ToString());
            }
        }

        /// <summary>
        /// Порт хоста авторизации
        /// </summary>
        public int ServerPort
        {
            get
            {
                int default_value = 3833;
                string value = IniReadValueOrWriteDefaultValue("authorization", "auth_server_port", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // Negative values fall back to 3833 but 0 is kept, and GetAuthType then treats the
                // server as not configured.
                return value_int < 0 ? default_value : value_int;
            }
            set
            {
                IniWriteValue("authorization", "auth_server_port", value.ToString());
            }
        }

        /// <summary>
        /// Шифровать ли токен при сохранении
        /// </summary>
        public bool IsEncryptToken
        {
            get
            {
                bool default_value = true;
                string value = IniReadValueOrWriteDefaultValue("authorization", "is_encript_token", default_value.ToString());
                bool value_bool = true;
                // Text that does not parse as a bool, such as "yes" or "1", reads as the default.
                return bool.TryParse(value, out value_bool) ? value_bool : default_value;
            }
            set
            {
                // Writes "True" or "False", which bool.TryParse reads back because it ignores
                // case.
                IniWriteValue("authorization", "is_encript_token", value.ToString());
            }
        }

        /// <summary>
        /// Использовать ли доп авторизацию спомощи данных AirConsole для ключа
        /// </summary>
        public bool IsAccessControl
        {
            get
            {
                bool default_value = false;
                string value = IniReadValueOrWriteDefaultValue("authorization", "is_access_control", default_value.ToString());
                bool value_bool = true;
                // When the text does not parse, the literal false is returned, which equals
                // default_value here; TryParse overwrites the initial true in value_bool in every
                // case.
                return bool.TryParse(value, out value_bool) ? value_bool : false;
            }
            set
            {
                IniWriteValue("authorization", "is_access_control", value.ToString());
            }
        }

        /// <summary>
        /// Версия для поставки клиентам
        /// </summary>
        public int ClientVersion
        {
            get
            {
                int default_value = 2;
                string value = IniReadValueOrWriteDefaultValue("launcher", "client_version", default_value.ToString());
                // There is no range check: any integer the file holds, including zero or a
                // negative, is returned.
                return StrToIntDef(value, default_value);
            }
            set
            {
                IniWriteValue("launcher", "client_version", value.ToString());
            }
        }

        /// <summary>
        /// Показывать в панели задач
        /// </summary>
        public bool ShowInTaskbar
        {
            get
            {
                bool default_value = true;
                string value = IniReadValueOrWriteDefaultValue("tournament", "show_in_taskbar", default_value.ToString());
                bool value_bool = false;
                // Text that does not parse reads as the default.
                return bool.TryParse(value, out value_bool) ? value_bool : default_value;
            }
            set
            {
                IniWriteValue("tournament", "show_in_taskbar", value.ToString());
            }
        }

        /// <summary>
        /// Показывать в левом верхнем угле кнопку для запуска интернет кафе
        /// </summary>
        public bool ShowStart
        {
            get
            {
                bool default_value = true;
                string value = IniReadValueOrWriteDefaultValue("tournament", "show_start", default_value.ToString());
                bool value_bool = false;
                // Text that does not parse reads as the default.
                return bool.TryParse(value, out value_bool) ? value_bool : default_value;
            }
            set
            {
                IniWriteValue("tournament", "show_start", value.ToString());
            }
        }

        /// <summary>
        /// Путь для запуска Icafe
        /// </summary>
        public string PathIcafe
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("tournament", "path_icafe", default_value.ToString());
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("tournament", "path_icafe", value.ToString());
            }
        }

        /// <summary>
        /// Метод для определения типа авторизации (token или auth_server)
        /// </summary>
        /// <returns>Возвращает "auth_server", если задан IP и порт сервера авторизации, иначе "token", если задан Token, иначе "none"</returns>
        public string GetAuthType()
        {
            // Each property read here calls the ini methods again. Server settings take
            // precedence: a non-empty IP with a positive port returns "auth_server" even when a
            // token is also stored, while a non-empty IP with port 0 falls through to the token
            // check.
            if (!string.IsNullOrEmpty(ServerIpAddress) && ServerPort > 0)
            {
                return "auth_server";
            }
            else if (!string.IsNullOrEmpty(Token) || !string.IsNullOrEmpty(TokenEncrypt))
            {
                // Either the plain or the encrypted token is enough, and the contents of neither
                // are checked.
                return "token";
            }
            else
            {
                return "none";
            }
        }



        /// <summary>
        /// Тип подтверждения
        /// </summary>
        public string AdminConfirmType
        {
            get
            {
                string default_value = "none";
                string value = IniReadValueOrWriteDefaultValue("auth_server", "admin_confirm_type", default_value.ToString());
                // An empty entry reads as "none". Any other text is returned unchecked, and
                // GetAdminConfirmIndex maps unknown text to 0.
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("auth_server", "admin_confirm_type", value.ToString());
            }
        }

        /// <summary>
        /// IP на котором запущен шелл
        /// </summary>
        public string ShellIpAddress
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("auth_server", "shell_server_ip", default_value.ToString());
                return String.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("auth_server", "shell_server_ip", value.ToString());
            }
        }

        /// <summary>
        /// Порт на котором запущен шелл
        /// </summary>
        public int ShellPort
        {
            get
            {
                int default_value = 3833;
                string value = IniReadValueOrWriteDefaultValue("auth_server", "shell_server_port", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // Same rule as ServerPort: "-1" reads as 3833 and 0 is kept.
                return value_int < 0 ? default_value : value_int;
            }
            set
            {
                IniWriteValue("auth_server", "shell_server_port", value.ToString());
            }
        }

        /// <summary>
        /// Логин 
        /// </summary>
        public string ShellLogin
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("auth_server", "shell_login", default_value.ToString());
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("auth_server", "shell_login", value.ToString());
            }
        }

        /// <summary>
        /// Пароль
        /// </summary>
        public string ShellPassword
        {
            get
            {
                string default_value = "";
                string value = IniReadValueOrWriteDefaultValue("auth_server", "shell_password", default_value.ToString());
                return string.IsNullOrEmpty(value) ? default_value : value;
            }
            set
            {
                IniWriteValue("auth_server", "shell_password", value.ToString());
            }
        }

        /// <summary>
        /// Пароль для доступа к БД, но выведенный в ini
        /// </summary>
        public string DBCryptPassword
        {
            get
            {
                //Обычный пароль
                string default_value = "";

                //Зашифрованный пароль доступа к бд
                string value = IniReadValueOrWriteDefaultValue("auth_server", "db_cr", default_value.ToString());

                // An empty entry returns "" without calling the cipher, so an unset password never
                // reaches Decrypt.
                if (!String.IsNullOrEmpty(value))
                {
                    //Декрипт пароля к БД
                    AuthData.GetWMIC();
                    // GetWMIC is called before every use of AuthData.WMIC, in the getter and the
                    // setter alike, so each uses the key as it stands at call time. Stored text
                    // comes back only if Decrypt succeeds with the key current at read time. A
                    // null or empty result from Decrypt reads as "".
                    string decr = StringCipherUtility.Decrypt(value, AuthData.WMIC);
                    return string.IsNullOrEmpty(decr) ? default_value : decr;
                }
                else { return default_value; }
            }
            set
            {
                //Шифруем пароль к БД
                AuthData.GetWMIC();
                // The text written under db_cr is Encrypt's output, not value itself.
                string encr = StringCipherUtility.Encrypt(value.ToString(), AuthData.WMIC);

                IniWriteValue("auth_server", "db_cr", encr);
            }
        }

        /// <summary>
        /// Ширина окна advertising
        /// </summary>
        public int AdvertisingWindowsWidth
        {
            get
            {
                int default_value = 1075;
                string value = IniReadValueOrWriteDefaultValue("advertising", "windows_width", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // As with NumAdress, only an empty entry falls back to 1075; zero or negative
                // widths are returned as stored.
                return string.IsNullOrEmpty(value) ? default_value : value_int;
            }
            set
            {
                IniWriteValue("advertising", "windows_width", value.ToString());
            }
        }

        /// <summary>
        /// Высота окна advertising
        /// </summary>
        public int AdvertisingWindowsHeight
        {
            get
            {
                int default_value = 308;
                string value = IniReadValueOrWriteDefaultValue("advertising", "windows_height", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // Same rule as the width, with 308 as the fallback for an empty entry.
                return string.IsNullOrEmpty(value) ? default_value : value_int;
            }
            set
            {
                IniWriteValue("advertising", "windows_height", value.ToString());
            }
        }

        /// <summary>
        /// Таймер пересчета новой рекламы
        /// Значение в секундах, по умолчанию 30
        /// </summary>
        public int TimerAdvertisingChange
        {
            get
            {
                int default_value = 30;
                string value = IniReadValueOrWriteDefaultValue("advertising", "timer_advertising_change", default_value.ToString());
                int value_int = StrToIntDef(value, default_value);
                // "-1" reads as 30 and 0 is kept.
                return value_int < 0 ? default_value : value_int;
            }
            set
            {
                IniWriteValue("advertising", "timer_advertising_change", value.ToString());
            }
        }       

        /// <summary>
        /// Maps the stored confirm type to 0 to 3 in the same order SetAdminConfirmIndex uses, so
        /// Set(2) followed by Get returns 2. Unknown or misspelled text gives 0, the same as
        /// "none".
        /// </summary>
        public int GetAdminConfirmIndex()
        {
            switch (AdminConfirmType)
            {
                case "none": return 0;
                case "api_asta": return 1;
                case "api_gizmo": return 2;
                case "api_smart_shell": return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// Inverse of GetAdminConfirmIndex. Any index outside 0 to 3, including -1, stores "none",
        /// and each call writes the file through the AdminConfirmType setter.
        /// </summary>
        public void SetAdminConfirmIndex(int index)
        {
            switch (index)
            {
                case 0: AdminConfirmType = "none"; break;
                case 1: AdminConfirmType = "api_asta"; break;
                case 2: AdminConfirmType = "api_gizmo"; break;
                case 3: AdminConfirmType = "api_smart_shell"; break;
                default: AdminConfirmType = "none"; break;
            }
        }
    }
}
