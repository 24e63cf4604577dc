/*
 * Holds two settings records. ManifestGame describes one game by id, platform, numeric version and
 * four string lists, and ManifestSettingClass holds paths, update switches, notification flags and
 * a time limit.
 */
using System.Collections.Generic;

namespace ClassLibraryTORRETRA
{
    public class ManifestGame
    {
        public string id_game { get; set; }
        public string platform { get; set; }
        public long version { get; set; }
        public List<string> registry = new List<string>();
        public List<string> service = new List<string>();
        public List<string> path = new List<string>();
        public List<string> pathPortable = new List<string>();
    }

    public class ManifestSettingClass
    {
        public string pathBat { get; set; }

        public string pathLink { get; set; }
        public string pathPortable { get; set; }
        public bool steam_update { get; set; }
        public bool no_workshop_update { get; set; }
        public bool updatePrefill { get; set; }

        /// <summary>
        /// Both notification flags default to true and max_time to 0. These are public fields,
        /// unlike the surrounding properties.
        /// </summary>
        public bool Notification_complict = true;
        public bool Notification_error = true;
        public string userName { get; set; }
        public int max_time = 0;
    }

}
