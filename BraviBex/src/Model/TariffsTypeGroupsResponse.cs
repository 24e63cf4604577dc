/*
 * Shape of one tariff group record. Yes/no fields such as refund_enabled, is_deleted and
 * mobile_only are ints rather than bools. duration and subs_duration are nullable, and stop_time
 * and guests_groups are stored as text.
 */
namespace BraviBex.Model
{
    public class TariffsTypeGroupsResponse
    {
        public int id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string comment { get; set; }
        public int? duration { get; set; }
        public int? subs_duration { get; set; }
        public string stop_time { get; set; }
        public int refund_enabled { get; set; }
        public int credit_line { get; set; }
        public int refund_min_time { get; set; }
        public int sort { get; set; }
        public int is_deleted { get; set; }
        public string guests_groups { get; set; }
        public int use_bonuses { get; set; }
        public int fill_bonuses { get; set; }
        public int cashback_prc { get; set; }
        public int mobile_only { get; set; }
    }
}
