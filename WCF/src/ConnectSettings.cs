/*
 * Keeps process-wide state in static members shared by all callers: launch addresses, the
 * signed-in user, launch and account objects, connection flags and a command-line helper.
 */
using RestSharpRgAuthWcf;
using System.Collections.Generic;

namespace WCF
{
    public static class ConnectSettings
    {
        /// <summary>
        /// Адреса запуска
        /// </summary>
        public static List<string> adressList { get; set; }
        /// <summary>
        /// Номер аккаунта
        /// </summary>
        public static int adress_nomber { get; set; }
        /// <summary>
        /// Класс пользователя который вошел
        /// </summary>
        public static User user { get; set; }
        /// <summary>
        /// These properties have no initializer, so they start as null until assigned.
        /// </summary>
        public static WCF.GameLaunch gameLaunch { get; set; }
        public static WCF.Account account_secondary { get; set; }
        public static bool rentalgames_ClossConnect = false;
        public static bool rentalgames_connect = true;
        /// <summary>
        /// Created once, when the class is first used.
        /// </summary>
        public static UtilityUC.CommandLine commandLine = new UtilityUC.CommandLine();
        public static WCF.Account accaunt = new Account();
    }
}
