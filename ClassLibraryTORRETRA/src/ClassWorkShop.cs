/*
 * Models one app's workshop state. WorkShop wraps an Appworkshop, which holds app-level string
 * fields and two string-keyed dictionaries, one for installed items and one for item details, both
 * using the same ItemDetails record.
 */
using System.Collections.Generic;

namespace ClassLibraryTORRETRA
{
    public class WorkShop
    {
        /// <summary>
        /// Null until assigned, unlike the dictionaries inside Appworkshop, which start empty.
        /// </summary>
        public Appworkshop AppWorkshop { get; set; }
    }
    public class Appworkshop
    {
        public string appid { get; set; } = "";
        public string SizeOnDisk { get; set; } = "";
        public string NeedsUpdate { get; set; } = "";
        public string NeedsDownload { get; set; } = "";
        public string TimeLastUpdated { get; set; } = "";
        public string TimeLastAppRan { get; set; } = "";
        public string LastBuildID { get; set; } = "";
        public Dictionary<string,ItemDetails> WorkshopItemsInstalled { get; set; } = new Dictionary<string, ItemDetails>();
        public Dictionary<string, ItemDetails> WorkshopItemDetails { get; set; } = new Dictionary<string, ItemDetails>();
    }
    /// <summary>
    /// Declares no members; the WorkshopItemDetails dictionary above holds ItemDetails values, not
    /// this type.
    /// </summary>
    public class WorkshopItemDetails
    {



    }
    public class ItemDetails
    {
        public string manifest { get; set; } = "";
        public string ugchandle { get; set; } = "";
        public string timeupdated { get; set; } = "";
        public string timetouched { get; set; } = "";
        public string subscribedby { get; set; } = "";
        public string latest_timeupdated { get; set; } = "";
        public string latest_manifest { get; set; } = "";
    }
}
