/*
 * Models a string-keyed collection of library folders, each with path, label, size and tally
 * strings plus a string-to-string apps map.
 */
using System.Collections.Generic;
namespace ClassLibraryTORRETRA
{
   
    public class SteamLibraryFolders
    {
        /// <summary>
        /// Has no initializer, so libraryfolders, like each folder's apps, stays null until
        /// assigned and must be checked before iterating.
        /// </summary>
        public Dictionary<string,libraryfolders> libraryfolders { get; set; }
    }
    public class libraryfolders
    {
        public string path { get; set; }=string.Empty;
        public string label { get; set; } = string.Empty;
        public string contentid { get; set; } = string.Empty;
        public string totalsize { get; set; } = string.Empty;
        public string update_clean_bytes_tally { get; set; } = string.Empty;
        public string time_last_update_corruption { get; set; } = string.Empty;
        public Dictionary<string, string> apps { get; set; }

    }
}
